/*
 * Builds the whole garage overlay in code and returns the RCCPT_TunerUI that owns it. Build
 * creates a disabled root canvas with a Content node, then calls one Build* helper per panel. Each
 * helper adds that panel's component, fills its public fields and hands CanvasGroups and intro
 * animators back through out parameters for Build to store on the UI. Every element comes from the
 * small helpers Node, Img, Text, Btn, Sld and SliderRow, which attach a RCCPT_ThemeBinder whenever
 * a theme role is given. Disabled templates stay under their panels for the panel components to
 * clone.
 */
using System;
using QualeVo.RCCP.Garage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// The canvas builder the overlay's tooltips name: builds the garage overlay in code, in its
    /// plainest working form, under one RCCPT_TunerUI, and wires every panel field, template, lock
    /// group, intro animator, theme binder, the viewport drag and the UI audio (blank placeholder
    /// clips). The hierarchy is built inactive and switched on at the end, so every component wakes
    /// with its fields already wired. Static labels come from RCCPT_Strings.
    /// </summary>
    public static class RCCPT_CanvasBuilder
    {
        /// <summary>
        /// With a null parent the canvas stays at the scene root; otherwise it is parented without
        /// changing its local layout values.
        /// </summary>
        public static RCCPT_TunerUI Build(Transform parent = null)
        {
            // Canvas, CanvasScaler and GraphicRaycaster are added but not configured here, so they
            // keep their component defaults.
            GameObject root = new GameObject("RCCPT_GarageCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            // This must come before the first AddComponent below. Disabling the root any later
            // would let RCCPT_TunerUI wake while its fields are still null.
            root.SetActive(false);
            if (parent != null) root.transform.SetParent(parent, false);
            RCCPT_TunerUI ui = root.AddComponent<RCCPT_TunerUI>();

            GameObject content = Node("Content", root.transform, typeof(CanvasGroup));
            ui.contentRoot = content;
            // The backdrop never catches pointer events, so the Viewport image created after it,
            // and drawn above it, receives them for RCCPT_ViewportDrag.
            Img("Backdrop", content.transform, RCCPT_ThemeRole.Background).raycastTarget = false;
            // No theme role here, so no binder is added and the image keeps its default colour.
            Img("Viewport", content.transform, null).gameObject.AddComponent<RCCPT_ViewportDrag>();

            // Call order sets sibling order, so later panels draw above earlier ones. The info
            // panel is built before the strip because BuildStrip takes it as an argument.
            ui.topBar = BuildTopBar(content.transform, out RCCPT_PanelAnimator topIntro);
            ui.categoryRail = BuildRail(content.transform, out ui.railGroup, out RCCPT_PanelAnimator railIntro);
            ui.infoPanel = BuildInfoPanel(content.transform);
            ui.itemStrip = BuildStrip(content.transform, ui.infoPanel, out ui.stripGroup, out RCCPT_PanelAnimator stripIntro);
            ui.statPanel = BuildStats(content.transform, out RCCPT_PanelAnimator statIntro);
            // The tuning panel gets a CanvasGroup but no intro animator, so it is not part of
            // introPanels.
            ui.tuningPanel = BuildTuning(content.transform, out ui.tuningGroup);
            ui.cartDrawer = BuildCart(content.transform);
            ui.toast = BuildToast(content.transform);

            // LockHint is created after every panel, which makes it the last child of Content and
            // draws it on top. It starts hidden.
            GameObject hint = Img("LockHint", content.transform, RCCPT_ThemeRole.LockOverlay).gameObject;
            Text("Text", hint.transform, RCCPT_Strings.CartLockHint, RCCPT_ThemeRole.BodyText);
            hint.SetActive(false);
            ui.lockHintRoot = hint;
            // Only four panels have intro animators, stored in this order: top bar, rail, strip,
            // stats.
            ui.introPanels = new[] { topIntro, railIntro, stripIntro, statIntro };

            // The audio node sits directly under the root, beside Content rather than inside it.
            BuildAudio(root.transform);

            // Activating the root wakes every component in the hierarchy at once, after all wiring
            // is done.
            root.SetActive(true);
            return ui;
        }

        // ------------------------------------------------------------------ panels

        static RCCPT_TopBar BuildTopBar(Transform parent, out RCCPT_PanelAnimator intro)
        {
            // Panel supplies the background image, the CanvasGroup and the intro animator.
            GameObject go = Panel("TopBar", parent, out intro);
            RCCPT_TopBar bar = go.AddComponent<RCCPT_TopBar>();
            bar.vehicleNameText = Text("VehicleName", go.transform, "", RCCPT_ThemeRole.HeadingText);
            bar.walletGroup = Node("Wallet", go.transform);
            bar.balanceText = Text("Balance", bar.walletGroup.transform, "", RCCPT_ThemeRole.PriceText);
            // The "+" cash button is a child of the wallet group, so hiding walletGroup hides it
            // too.
            bar.debugCashButton = Btn("AddCash", bar.walletGroup.transform, "+", RCCPT_ThemeRole.AccentButton);
            bar.cartButton = Btn("CartButton", go.transform, RCCPT_Strings.Cart, RCCPT_ThemeRole.AccentButton);
            // The badge is a child of the cart button, so it moves and hides together with that
            // button.
            GameObject badge = Img("CartBadge", bar.cartButton.transform, RCCPT_ThemeRole.Background).gameObject;
            bar.cartBadgeText = Text("Count", badge.transform, "0", RCCPT_ThemeRole.HeadingText);
            bar.exitButton = Btn("ExitButton", go.transform, "EXIT", RCCPT_ThemeRole.CardBg);
            return bar;
        }

        static RCCPT_CategoryRail BuildRail(Transform parent, out CanvasGroup group, out RCCPT_PanelAnimator intro)
        {
            GameObject go = Panel("Rail", parent, out intro);
            // Panel's CanvasGroup is handed out so the UI can lock the rail as a whole.
            group = go.GetComponent<CanvasGroup>();
            RCCPT_CategoryRail rail = go.AddComponent<RCCPT_CategoryRail>();
            rail.buttonContainer = Node("Buttons", go.transform).transform;
            // The template is built from Img plus a separate Button rather than Btn. Its children
            // are therefore Icon and Label, and its background has no theme binder.
            GameObject template = Img("CategoryButtonTemplate", go.transform, null).gameObject;
            template.AddComponent<Button>();
            Img("Icon", template.transform, null);
            Text("Label", template.transform, "", RCCPT_ThemeRole.HeadingText);
            // Disabled so the template itself is never shown and never takes clicks.
            template.SetActive(false);
            rail.buttonTemplate = template;
            return rail;
        }

        static RCCPT_InfoPanel BuildInfoPanel(Transform parent)
        {
            // The component lives on a plain node that stays active. Only panelRoot is toggled, so
            // the component keeps running while the panel is hidden.
            GameObject go = Node("Info", parent);
            RCCPT_InfoPanel info = go.AddComponent<RCCPT_InfoPanel>();
            info.panelRoot = Img("InfoPanel", go.transform, RCCPT_ThemeRole.PanelBg).gameObject;
            info.titleText = Text("Title", info.panelRoot.transform, "", RCCPT_ThemeRole.HeadingText);
            info.bodyText = Text("Body", info.panelRoot.transform, "", RCCPT_ThemeRole.BodyText);
            info.panelRoot.SetActive(false);
            return info;
        }

        static RCCPT_ItemStrip BuildStrip(Transform parent, RCCPT_InfoPanel info, out CanvasGroup group, out RCCPT_PanelAnimator intro)
        {
            GameObject go = Panel("Strip", parent, out intro);
            group = go.GetComponent<CanvasGroup>();
            RCCPT_ItemStrip strip = go.AddComponent<RCCPT_ItemStrip>();
            // The strip receives the info panel so it can forward hover text to it.
            strip.infoPanel = info;

            strip.modeRow = Node("Modes", go.transform);
            // The container and the template are siblings under modeRow, so clones placed in the
            // container never mix with the template.
            strip.modeContainer = Node("ModeButtons", strip.modeRow.transform).transform;
            GameObject modeTemplate = Btn("ModeButtonTemplate", strip.modeRow.transform, "", RCCPT_ThemeRole.CardBg).gameObject;
            modeTemplate.SetActive(false);
            strip.modeButtonTemplate = modeTemplate;

            // This CanvasGroup on Cards is the one the strip fades on a category switch, separate
            // from the strip panel's own group.
            GameObject cards = Node("Cards", go.transform, typeof(CanvasGroup));
            strip.cardContainer = cards.transform;
            strip.cardGroup = cards.GetComponent<CanvasGroup>();

            // The card template sits under the strip root, not under Cards, so it is never among
            // the cloned cards.
            Image cardBg = Img("CardTemplate", go.transform, null);
            RCCPT_ItemCard card = cardBg.gameObject.AddComponent<RCCPT_ItemCard>();
            card.background = cardBg;
            card.swatchImage = Img("Swatch", cardBg.transform, null);
            card.iconImage = Img("Icon", cardBg.transform, null);
            card.nameText = Text("Name", cardBg.transform, "", RCCPT_ThemeRole.HeadingText);
            card.priceText = Text("Price", cardBg.transform, "", RCCPT_ThemeRole.PriceText);
            // The owned badge has no role, so no theme binder is attached to it.
            card.ownedBadge = Img("OwnedBadge", cardBg.transform, null).gameObject;
            card.inCartBadge = Img("InCartBadge", cardBg.transform, RCCPT_ThemeRole.AccentButton).gameObject;
            Text("Label", card.inCartBadge.transform, RCCPT_Strings.InCart, RCCPT_ThemeRole.TextOnAccent);
            card.previewOutline = Img("PreviewOutline", cardBg.transform, RCCPT_ThemeRole.Border);
            // The preview outline starts hidden on the template, so every clone also starts with
            // it hidden.
            card.previewOutline.gameObject.SetActive(false);
            cardBg.gameObject.SetActive(false);
            strip.cardTemplate = cardBg.gameObject;

            GameObject customGo = Img("CustomColor", go.transform, RCCPT_ThemeRole.PanelBg).gameObject;
            // Unlike the info panel, the component sits on panelRoot itself, so hiding the panel
            // also disables the component.
            RCCPT_CustomColorPanel custom = customGo.AddComponent<RCCPT_CustomColorPanel>();
            custom.panelRoot = customGo;
            custom.hueSlider = SliderRow("Hue", customGo.transform, RCCPT_Strings.HueLabel);
            custom.satSlider = SliderRow("Sat", customGo.transform, RCCPT_Strings.SaturationLabel);
            custom.valSlider = SliderRow("Bright", customGo.transform, RCCPT_Strings.BrightnessLabel);
            custom.previewSwatch = Img("PreviewSwatch", customGo.transform, null);
            custom.applyButton = Btn("Apply", customGo.transform, RCCPT_Strings.ApplyCustomColor, RCCPT_ThemeRole.AccentButton);
            // This relies on Btn naming its text child "Label". If that name changed, Find would
            // return null and this line would throw.
            custom.applyLabel = custom.applyButton.transform.Find("Label").GetComponent<TMP_Text>();
            custom.hintText = Text("Hint", customGo.transform, RCCPT_Strings.CustomColorHint, RCCPT_ThemeRole.DimText);
            customGo.SetActive(false);
            strip.customColorPanel = custom;
            return strip;
        }

        static RCCPT_StatPanel BuildStats(Transform parent, out RCCPT_PanelAnimator intro)
        {
            GameObject go = Panel("Stats", parent, out intro);
            RCCPT_StatPanel stats = go.AddComponent<RCCPT_StatPanel>();
            // Builds one row per RCCPT_UpgradeKind value, ordered by the enum's values.
            foreach (RCCPT_UpgradeKind kind in Enum.GetValues(typeof(RCCPT_UpgradeKind)))
            {
                // Row objects are named after the kind, for example "Stat_Engine".
                GameObject row = Node("Stat_" + kind, go.transform);
                RCCPT_StatPanel.StatRow statRow = new RCCPT_StatPanel.StatRow { kind = kind, root = row };
                statRow.labelText = Text("Label", row.transform, "", RCCPT_ThemeRole.DimText);
                statRow.valueText = Text("Value", row.transform, "", RCCPT_ThemeRole.BodyText);
                Image bar = Img("Bar", row.transform, RCCPT_ThemeRole.CardBg);
                statRow.solidFill = Img("Fill", bar.transform, RCCPT_ThemeRole.AccentButton);
                // A Filled image with fillAmount 0 starts the bar empty, ready for the panel to
                // set the fill level.
                statRow.solidFill.type = Image.Type.Filled;
                statRow.solidFill.fillAmount = 0f;
                stats.rows.Add(statRow);
            }
            return stats;
        }

        static RCCPT_TuningPanel BuildTuning(Transform parent, out CanvasGroup group)
        {
            // The tuning panel gets a CanvasGroup for the browsing lock but no background and no
            // animator of its own. Its visible panel is the child built next.
            GameObject go = Node("Tuning", parent, typeof(CanvasGroup));
            group = go.GetComponent<CanvasGroup>();
            RCCPT_TuningPanel tuning = go.AddComponent<RCCPT_TuningPanel>();
            GameObject panel = Img("TuningPanel", go.transform, RCCPT_ThemeRole.PanelBg).gameObject;
            tuning.panelRoot = panel;

            // The locked and unlocked groups are siblings under the panel. Only the locked one
            // starts active.
            tuning.lockedGroup = Node("Locked", panel.transform);
            tuning.lockedHintText = Text("Hint", tuning.lockedGroup.transform, RCCPT_Strings.TuningLockedHint, RCCPT_ThemeRole.DimText);
            // The unlock label is left empty here for the tuning panel to fill in. Its TMP child
            // is cached just below.
            tuning.unlockButton = Btn("Unlock", tuning.lockedGroup.transform, "", RCCPT_ThemeRole.AccentButton);
            tuning.unlockButtonLabel = tuning.unlockButton.transform.Find("Label").GetComponent<TMP_Text>();

            tuning.unlockedGroup = Node("Unlocked", panel.transform);
            tuning.sliderContainer = Node("Sliders", tuning.unlockedGroup.transform).transform;
            // The slider row template has Label, Slider and Value children, built in that order,
            // and sits beside the Sliders container.
            GameObject sliderTemplate = Node("SliderRowTemplate", tuning.unlockedGroup.transform);
            Text("Label", sliderTemplate.transform, "", RCCPT_ThemeRole.BodyText);
            Sld("Slider", sliderTemplate.transform);
            Text("Value", sliderTemplate.transform, "", RCCPT_ThemeRole.PriceText);
            sliderTemplate.SetActive(false);
            tuning.sliderRowTemplate = sliderTemplate;

            tuning.colorContainer = Node("Colors", tuning.unlockedGroup.transform).transform;
            GameObject colorTemplate = Node("ColorRowTemplate", tuning.unlockedGroup.transform);
            Text("Label", colorTemplate.transform, "", RCCPT_ThemeRole.BodyText);
            GameObject swatches = Node("Swatches", colorTemplate.transform);
            // The colour row template holds one clickable swatch inside Swatches.
            Img("Swatch", swatches.transform, null).gameObject.AddComponent<Button>();
            colorTemplate.SetActive(false);
            tuning.colorRowTemplate = colorTemplate;

            tuning.resetButton = Btn("Reset", tuning.unlockedGroup.transform, RCCPT_Strings.TuningReset, RCCPT_ThemeRole.CardBg);
            tuning.unlockedGroup.SetActive(false);
            // The panel is hidden while the Tuning node stays active, so the component keeps
            // running.
            panel.SetActive(false);
            return tuning;
        }

        static RCCPT_CartDrawer BuildCart(Transform parent)
        {
            GameObject go = Node("Cart", parent);
            RCCPT_CartDrawer cart = go.AddComponent<RCCPT_CartDrawer>();
            Image drawer = Img("Drawer", go.transform, RCCPT_ThemeRole.PanelBg);
            // drawerRect is the Drawer image's RectTransform, the rect the cart drawer component
            // is handed.
            cart.drawerRect = drawer.rectTransform;
            Transform drawerBody = drawer.transform;
            Text("Title", drawerBody, RCCPT_Strings.Cart, RCCPT_ThemeRole.HeadingText);
            cart.rowContainer = Node("Rows", drawerBody).transform;

            // The row template sits beside the Rows container rather than inside it, and starts
            // disabled.
            GameObject rowTemplate = Img("RowTemplate", drawerBody, RCCPT_ThemeRole.CardBg).gameObject;
            RCCPT_CartRow row = rowTemplate.AddComponent<RCCPT_CartRow>();
            row.nameText = Text("Name", rowTemplate.transform, "", RCCPT_ThemeRole.BodyText);
            row.priceText = Text("Price", rowTemplate.transform, "", RCCPT_ThemeRole.PriceText);
            row.removeButton = Btn("Remove", rowTemplate.transform, "X", RCCPT_ThemeRole.CardBg);
            rowTemplate.SetActive(false);
            cart.rowTemplate = rowTemplate;

            cart.emptyLabel = Text("Empty", drawerBody, RCCPT_Strings.CartEmpty, RCCPT_ThemeRole.DimText);
            Text("TotalLabel", drawerBody, RCCPT_Strings.Total, RCCPT_ThemeRole.DimText);
            cart.totalText = Text("Total", drawerBody, "", RCCPT_ThemeRole.PriceText);
            cart.remainingLabel = Text("RemainingLabel", drawerBody, RCCPT_Strings.CartRemaining, RCCPT_ThemeRole.DimText);
            cart.remainingText = Text("Remaining", drawerBody, "", RCCPT_ThemeRole.SuccessText);
            cart.clearButton = Btn("Clear", drawerBody, RCCPT_Strings.ClearCart, RCCPT_ThemeRole.CardBg);
            cart.checkoutButton = Btn("Checkout", drawerBody, RCCPT_Strings.Checkout, RCCPT_ThemeRole.AccentButton);
            cart.checkoutLabel = cart.checkoutButton.transform.Find("Label").GetComponent<TMP_Text>();

            // Confirm is a sibling of Drawer created after it, so it draws over the drawer. Its
            // texts start empty.
            GameObject confirm = Img("Confirm", go.transform, RCCPT_ThemeRole.LockOverlay).gameObject;
            cart.discardConfirmGroup = confirm;
            cart.discardTitleText = Text("Title", confirm.transform, "", RCCPT_ThemeRole.HeadingText);
            cart.discardBodyText = Text("Body", confirm.transform, "", RCCPT_ThemeRole.BodyText);
            cart.discardConfirmButton = Btn("ConfirmButton", confirm.transform, "", RCCPT_ThemeRole.AccentButton);
            cart.discardConfirmLabel = cart.discardConfirmButton.transform.Find("Label").GetComponent<TMP_Text>();
            cart.discardCancelButton = Btn("CancelButton", confirm.transform, "", RCCPT_ThemeRole.CardBg);
            cart.discardCancelLabel = cart.discardCancelButton.transform.Find("Label").GetComponent<TMP_Text>();
            confirm.SetActive(false);
            return cart;
        }

        static RCCPT_Toast BuildToast(Transform parent)
        {
            // Uses the same pattern as the info panel: the component stays on an active node while
            // only toastRoot is toggled.
            GameObject go = Node("Toast", parent);
            RCCPT_Toast toast = go.AddComponent<RCCPT_Toast>();
            toast.toastRoot = Img("ToastBox", go.transform, RCCPT_ThemeRole.PanelBg).gameObject;
            toast.messageText = Text("Message", toast.toastRoot.transform, "", RCCPT_ThemeRole.BodyText);
            toast.toastRoot.SetActive(false);
            return toast;
        }

        /// <summary>UI audio with blank placeholder clips (the art is not part of the code).</summary>
        static void BuildAudio(Transform parent)
        {
            // The audio component gets a silent clip in every field, so it has a non-null clip for
            // each sound.
            RCCPT_UIAudio audio = Node("UIAudio", parent).AddComponent<RCCPT_UIAudio>();
            audio.garageTheme = Blank("garage_theme", 8f);
            audio.hoverClip = Blank("ui_hover", 0.05f);
            audio.clickClip = Blank("ui_click", 0.05f);
            audio.backClip = Blank("ui_back", 0.2f);
            audio.tabClip = Blank("ui_tab", 0.2f);
            audio.equipClip = Blank("ui_equip", 0.3f);
            audio.purchaseClip = Blank("ui_purchase", 0.3f);
            audio.deniedClip = Blank("ui_denied", 0.3f);
            audio.checkoutClip = Blank("ui_checkout", 0.8f);
        }

        static AudioClip Blank(string name, float seconds)
        {
            // Creates a mono clip at 22050 Hz with a length of seconds × 22050 samples, and at
            // least 1 sample. For example, 0.2 s gives 4410 samples and 8 s gives 176400.
            return AudioClip.Create(name, Mathf.Max(1, Mathf.RoundToInt(seconds * 22050)), 1, 22050, false);
        }

        // ------------------------------------------------------------------ pieces

        static GameObject Node(string name, Transform parent, params Type[] components)
        {
            // RectTransform is always put first so every node is a UI element. For example,
            // Node("Content", t, typeof(CanvasGroup)) creates [RectTransform, CanvasGroup], and a
            // call with no extra types creates just [RectTransform].
            Type[] all = new Type[components.Length + 1];
            all[0] = typeof(RectTransform);
            Array.Copy(components, 0, all, 1, components.Length);
            GameObject go = new GameObject(name, all);
            // Passing false keeps the new object's local values instead of compensating for the
            // parent's transform.
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A themed region: background Image, CanvasGroup (browsing lock) and intro animator.</summary>
        static GameObject Panel(string name, Transform parent, out RCCPT_PanelAnimator intro)
        {
            // Panels always use the PanelBg role for their background.
            GameObject go = Img(name, parent, RCCPT_ThemeRole.PanelBg).gameObject;
            go.AddComponent<CanvasGroup>();
            intro = go.AddComponent<RCCPT_PanelAnimator>();
            return go;
        }

        static void AddThemeBinder(GameObject go, RCCPT_ThemeRole? role)
        {
            // A null role adds no binder, so the element keeps its own colours.
            if (role.HasValue) go.AddComponent<RCCPT_ThemeBinder>().role = role.Value;
        }

        static Image Img(string name, Transform parent, RCCPT_ThemeRole? role)
        {
            Image image = Node(name, parent).AddComponent<Image>();
            AddThemeBinder(image.gameObject, role);
            return image;
        }

        static TMP_Text Text(string name, Transform parent, string text, RCCPT_ThemeRole role)
        {
            // Adds a canvas TextMeshPro component and returns it through the TMP_Text base type.
            TMP_Text label = Node(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            AddThemeBinder(label.gameObject, role);
            return label;
        }

        static Button Btn(string name, Transform parent, string label, RCCPT_ThemeRole role)
        {
            Button button = Img(name, parent, role).gameObject.AddComponent<Button>();
            // The child is always named "Label", which the Find("Label") calls depend on. Accent
            // buttons get TextOnAccent text and every other role gets HeadingText, so Checkout's
            // label is TextOnAccent while Clear's is HeadingText.
            Text("Label", button.transform, label, role == RCCPT_ThemeRole.AccentButton ? RCCPT_ThemeRole.TextOnAccent : RCCPT_ThemeRole.HeadingText);
            return button;
        }

        static Slider Sld(string name, Transform parent)
        {
            Slider slider = Node(name, parent).AddComponent<Slider>();
            // The slider's only child is a Fill image themed as AccentButton.
            Img("Fill", slider.transform, RCCPT_ThemeRole.AccentButton);
            return slider;
        }

        static Slider SliderRow(string name, Transform parent, string label)
        {
            // SliderRow("Hue", …) creates "HueRow", which holds a Label text and a slider named
            // "Hue". Only the slider is returned.
            GameObject row = Node(name + "Row", parent);
            Text("Label", row.transform, label, RCCPT_ThemeRole.DimText);
            return Sld(name, row.transform);
        }
    }
}
