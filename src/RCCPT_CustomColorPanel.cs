/*
 * Lets the player compose a custom paint color from hue, saturation and brightness sliders and
 * pass it to the tuner session as a Paint cart entry. Bind wires the sliders and the apply button,
 * and subscribes to checkout, equip and cart changes so the apply label stays current. Show seeds
 * the sliders and sets the visible flag, which gates every slider and apply handler. Each slider
 * move previews the composed color and sends it to session.Hover, and Apply sends the same kind of
 * entry to session.Click. Hide calls Unhover only if the panel had been shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// The Paint category's CUSTOM mode: three sliders that compose an HSV color. Priced at the
    /// paint catalog's customColorPrice under its CustomColorOwnershipKey. Dragging composes
    /// a candidate that is hovered like a stock swatch; the color travels as entry.colorPayload.
    /// </summary>
    [AddComponentMenu("BoneCracker Games/RCCP Tuner/RCCPT Custom Color Panel")]
    public class RCCPT_CustomColorPanel : RCCPT_UIComponent
    {
        [Header("Wired by the canvas builder")]
        [Tooltip("Panel root (shown only in the Paint category's CUSTOM mode).")]
        public GameObject panelRoot;

        [Tooltip("Hue slider (0-1).")]
        public Slider hueSlider;

        [Tooltip("Saturation slider (0-1).")]
        public Slider satSlider;

        [Tooltip("Brightness slider (0-1).")]
        public Slider valSlider;

        [Tooltip("Live preview of the composed color.")]
        public Image previewSwatch;

        [Tooltip("Applies / stages the picked color.")]
        public Button applyButton;

        [Tooltip("Apply button label (shows the unlock price while unowned).")]
        public TMP_Text applyLabel;

        [Tooltip("One-line unlock hint.")]
        public TMP_Text hintText;

        private RCCPT_TunerSession session;
        /// <summary>
        /// Gates slider and apply handling; it is true only between Show and Hide.
        /// </summary>
        private bool visible;

        public void Bind(RCCPT_TunerSession target)
        {
            // Detach from any previous session before wiring, so events are never subscribed
            // twice.
            Unbind();
            session = target;
            if (session == null) return;

            WireSlider(hueSlider);
            WireSlider(satSlider);
            WireSlider(valSlider);

            if (applyButton != null)
            {
                // Clearing first keeps a rebind from stacking a second Apply listener on the
                // button.
                applyButton.onClick.RemoveAllListeners();
                applyButton.onClick.AddListener(Apply);
            }
            if (hintText != null) hintText.text = RCCPT_Strings.CustomColorHint;

            session.OnCheckoutCompleted += HandleCheckoutCompleted;
            session.OnEquippedOwned += RefreshApplyLabel;
            // The label depends on ownership and cart contents, so all three sources trigger a
            // refresh.
            session.Cart.OnChanged += RefreshApplyLabel;
        }

        private void OnDestroy() { Unbind(); }

        private void Unbind()
        {
            if (session != null)
            {
                session.OnCheckoutCompleted -= HandleCheckoutCompleted;
                session.OnEquippedOwned -= RefreshApplyLabel;
                session.Cart.OnChanged -= RefreshApplyLabel;
            }
            session = null;
        }

        public void Show()
        {
            if (session == null || panelRoot == null) return;
            visible = true;
            panelRoot.SetActive(true);

            // Seed the sliders from the staged custom color or the car's current paint.
            Color.RGBToHSV(ResolveSeedColor(), out float h, out float s, out float v);
            // SetValueWithoutNotify keeps seeding from firing HandleSliderChanged, so opening the
            // panel sends no hover to the session.
            if (hueSlider != null) hueSlider.SetValueWithoutNotify(h);
            if (satSlider != null) satSlider.SetValueWithoutNotify(s);
            if (valSlider != null) valSlider.SetValueWithoutNotify(v);

            RefreshPreviewSwatch();
            RefreshApplyLabel();
        }

        public void Hide()
        {
            if (panelRoot != null) panelRoot.SetActive(false);
            // Unhover is sent only if this panel had been shown, so calling Hide on a never-shown
            // panel sends nothing to the session.
            if (visible && session != null) session.Unhover();
            visible = false;
        }

        /// <summary>
        /// Dragging a slider composes a candidate and hands it to the session exactly like a
        /// card hover — the swatch color rides entry.colorPayload.
        /// </summary>
        private void WireSlider(Slider slider)
        {
            if (slider == null) return;
            // Forcing the 0-1 range matches what Color.HSVToRGB expects for all three channels.
            slider.minValue = 0f;
            slider.maxValue = 1f;
            slider.onValueChanged.RemoveAllListeners();
            // The new value is ignored, because the handler rereads all three sliders through
            // ComposedColor.
            slider.onValueChanged.AddListener(_ => HandleSliderChanged());
        }

        private void HandleSliderChanged()
        {
            if (!visible || session == null) return;
            RefreshPreviewSwatch();
            // Fires on every slider step, so the session gets a fresh candidate entry for each
            // change.
            session.Hover(BuildEntry(ComposedColor));
        }

        private void Apply()
        {
            if (!visible || session == null) return;
            // Click() commits the composed candidate.
            session.Click(BuildEntry(ComposedColor));
            // Refresh the label straight after the click rather than waiting only for the
            // subscribed events.
            RefreshApplyLabel();
        }

        private Color ComposedColor
        {
            get
            {
                // Missing sliders fall back to hue 0 with full saturation and brightness, which
                // gives pure red (1, 0, 0).
                float h = hueSlider != null ? hueSlider.value : 0f;
                float s = satSlider != null ? satSlider.value : 1f;
                float v = valSlider != null ? valSlider.value : 1f;
                Color color = Color.HSVToRGB(h, s, v);
                // Alpha is forced opaque, so the payload never carries transparency.
                color.a = 1f;
                return color;
            }
        }

        /// <summary>
        /// The color to seed the sliders from: if a custom color is already pending in the cart
        /// use it, else the adapter's current paint, else a vivid default.
        /// </summary>
        private Color ResolveSeedColor()
        {
            RCCPT_CartEntry staged = session.Cart.Get(RCCPT_CartSlot.Paint);
            // Only a staged custom-color entry is reused; a stock swatch staged in the Paint slot
            // falls through to the car's current paint.
            if (staged != null && staged.entryId == RCCPT_PaintCatalog.CustomColorEntryId)
                return staged.colorPayload;

            if (Controller != null && Controller.Adapter != null && Controller.Adapter.HasPaint())
                return Controller.Adapter.GetCurrentPaint();

            // Fallback: HSVToRGB(0, 0.85, 0.9) gives about (0.9, 0.135, 0.135).
            return Color.HSVToRGB(0f, 0.85f, 0.9f);
        }

        private RCCPT_CartEntry BuildEntry(Color color)
        {
            // Without a paint catalog, the entry is built with price 0 and the fixed ownership key
            // below.
            RCCPT_PaintCatalog paint = Controller != null && Controller.Catalogs != null ? Controller.Catalogs.paint : null;
            return new RCCPT_CartEntry
            {
                slot = RCCPT_CartSlot.Paint,
                category = RCCPT_Category.Paint,
                entryId = RCCPT_PaintCatalog.CustomColorEntryId,
                displayName = RCCPT_Strings.CustomColorName,
                price = paint != null ? paint.customColorPrice : 0,
                ownershipKey = paint != null ? paint.CustomColorOwnershipKey : "paint:custom",
                colorPayload = color
            };
        }

        private void RefreshPreviewSwatch()
        {
            if (previewSwatch != null) previewSwatch.color = ComposedColor;
        }

        private void HandleCheckoutCompleted(RCCPT_PurchaseResult result)
        {
            RefreshApplyLabel();
        }

        private void RefreshApplyLabel()
        {
            if (applyLabel == null || Controller == null) return;
            RCCPT_PaintCatalog paint = Controller.Catalogs != null ? Controller.Catalogs.paint : null;
            int price = paint != null ? paint.customColorPrice : 0;
            // The plain label is used when the color is free or already owned; a price of 0 or an
            // owned CustomColorOwnershipKey both skip the price.
            if (price <= 0 || (Controller.Checkout != null && paint != null && Controller.Checkout.IsEffectivelyOwnedGlobal(paint.CustomColorOwnershipKey)))
            {
                applyLabel.text = RCCPT_Strings.ApplyCustomColor;
            }
            else
            {
                // Otherwise the price goes through the economy's effective price when an economy
                // exists; for example, a catalog price of 500 shows
                // FormatMoney(GetEffectivePrice(500)).
                applyLabel.text = string.Format(RCCPT_Strings.ApplyCustomColorFormat, FormatMoney(Economy != null ? Economy.GetEffectivePrice(price) : price));
            }
        }
    }
}
