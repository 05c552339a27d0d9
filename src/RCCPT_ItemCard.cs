/*
 * Drives one reusable grid card: its look for a given entry and state, its pointer input, and its
 * per-frame hover timing and animation. Bind and ClearEvents reset all per-card state and set
 * snapVisual, so the background color jumps to its target instead of tweening from the previous
 * entry. Pointer enter starts a short delay measured in unscaled time, and Update sends
 * session.Hover once that delay expires; a click goes straight to session.Click. Pointer input is
 * acted on only while the session is Browsing. Update eases scale and background color toward
 * targets set by RefreshBackground and by the hover and press flags.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// The card hover/click wiring for one grid entry: hover previews shortly after entry,
    /// a click hands the entry to the session.
    /// </summary>
    [AddComponentMenu("BoneCracker Games/RCCP Tuner/RCCPT Item Card")]
    public class RCCPT_ItemCard : RCCPT_UIComponent, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        [Header("Wired by the canvas builder (template)")]
        [Tooltip("Card background — the state tint target.")]
        public Image background;

        [Tooltip("Item icon (hidden when the entry has none).")]
        public Image iconImage;

        [Tooltip("Flat color swatch (paint entries without an icon).")]
        public Image swatchImage;

        [Tooltip("Item display name.")]
        public TMP_Text nameText;

        [Tooltip("Price / ownership state line.")]
        public TMP_Text priceText;

        [Tooltip("'Owned' badge root.")]
        public GameObject ownedBadge;

        [Tooltip("'In cart' badge root.")]
        public GameObject inCartBadge;

        [Tooltip("Outline shown while this card's item is previewed on the car.")]
        public Image previewOutline;

        /// <summary>Pointer entered the card — show the info panel, if the category has one.</summary>
        public Action<RCCPT_CartEntry> OnHoverTextRequested;

        /// <summary>Hover ended / card unbound — hide the info panel.</summary>
        public Action OnHoverTextCleared;

        /// <summary>
        /// Seconds of unscaled time the pointer must stay on the card before the preview hover is
        /// sent.
        /// </summary>
        private const float HoverDelay = 0.12f;

        public enum ItemVisualState
        {
            Unowned,
            Owned,
            Equipped,
            InCart,
            Unaffordable
        }

        private RCCPT_TunerSession session;
        private RCCPT_CartEntry candidate;
        private ItemVisualState state;

        private bool hovering;
        /// <summary>
        /// -1 means no hover is pending; Update only fires when the value is positive.
        /// </summary>
        private float hoverAt = -1f;
        private bool previewing;
        private bool pressed;

        /// <summary>
        /// Targets that RefreshBackground computes and that Update tweens the background toward.
        /// </summary>
        private Color colorTarget;
        private Sprite spriteTarget;
        private CanvasGroup cardGroup;
        /// <summary>
        /// True only inside Bind and ClearEvents, which makes RefreshBackground apply colorTarget
        /// at once.
        /// </summary>
        private bool snapVisual;

        public RCCPT_CartEntry Candidate { get { return candidate; } }

        /// <summary>
        /// Called by RCCPT_ItemStrip for each bound entry. The card never guesses state on its
        /// own — the grid always hands in the resolved state.
        /// </summary>
        public void Bind(RCCPT_TunerSession target, RCCPT_CartEntry entry, ItemVisualState visualState)
        {
            session = target;
            candidate = entry;
            state = visualState;
            hovering = false;
            hoverAt = -1f;
            pressed = false;
            snapVisual = true;

            if (nameText != null) nameText.text = entry.displayName;

            if (priceText != null)
            {
                // Entries still to be bought, entries in the cart and entries out of reach all
                // count as priced states.
                bool showPrice = state == ItemVisualState.Unowned || state == ItemVisualState.InCart || state == ItemVisualState.Unaffordable;
                priceText.gameObject.SetActive(showPrice || state == ItemVisualState.Owned || state == ItemVisualState.Equipped);

                // Owned, Equipped and InCart show a status word. The rest show the price, or the
                // free label when the price is zero or below; for example, price 250 with an
                // economy shows FormatMoney(GetEffectivePrice(250)).
                if (state == ItemVisualState.Owned) priceText.text = RCCPT_Strings.Owned;
                else if (state == ItemVisualState.Equipped) priceText.text = RCCPT_Strings.Equipped;
                else if (state == ItemVisualState.InCart) priceText.text = RCCPT_Strings.InCart;
                else priceText.text = entry.price <= 0 ? RCCPT_Strings.Free : FormatMoney(Economy != null ? Economy.GetEffectivePrice(entry.price) : entry.price);

                if (Theme != null)
                {
                    if (state == ItemVisualState.InCart) priceText.color = Theme.textOnAccent;
                    else if (state == ItemVisualState.Owned || state == ItemVisualState.Equipped) priceText.color = Theme.success;
                    else if (state == ItemVisualState.Unaffordable) priceText.color = Theme.error;
                    else priceText.color = Theme.price;
                }
            }

            if (nameText != null && Theme != null)
                nameText.color = state == ItemVisualState.InCart ? Theme.textOnAccent : Theme.text;

            if (swatchImage != null)
            {
                // Paint and paint-finish entries without an icon show a flat swatch instead.
                bool showSwatch = (entry.slot == RCCPT_CartSlot.Paint || entry.slot == RCCPT_CartSlot.PaintFinish) && entry.icon == null;
                swatchImage.gameObject.SetActive(showSwatch);
                if (showSwatch)
                {
                    if (entry.slot == RCCPT_CartSlot.PaintFinish)
                    {
                        // Finish swatch: a gray ramp brightened by smoothness and tinted metallic.
                        float gray = Mathf.Lerp(0.28f, 0.85f, entry.smoothnessPayload);
                        // For example, smoothness 0.5 gives gray 0.565, and metallic 1 then yields
                        // about (0.441, 0.492, 0.565), a cooler tone than the plain gray at
                        // metallic 0.
                        swatchImage.color = Color.Lerp(new Color(gray, gray, gray, 1f), new Color(gray * 0.78f, gray * 0.87f, gray, 1f), entry.metallicPayload);
                    }
                    else
                    {
                        Color color = entry.colorPayload;
                        color.a = 1f;
                        swatchImage.color = color;
                    }
                }
            }

            if (iconImage != null)
            {
                bool showIcon = entry.icon != null;
                iconImage.gameObject.SetActive(showIcon);
                if (showIcon) iconImage.sprite = entry.icon;
            }

            if (ownedBadge != null)
            {
                ownedBadge.SetActive(state == ItemVisualState.Owned || state == ItemVisualState.Equipped);
                Image badge = ownedBadge.GetComponent<Image>();
                // Equipped shows the badge at full strength and Owned at 40% alpha.
                if (badge != null) badge.color = state == ItemVisualState.Equipped ? Color.white : new Color(1f, 1f, 1f, 0.4f);
            }
            if (inCartBadge != null) inCartBadge.SetActive(state == ItemVisualState.InCart);

            // The CanvasGroup is found or added once and then reused on later binds.
            if (cardGroup == null) cardGroup = GetComponent<CanvasGroup>() != null ? GetComponent<CanvasGroup>() : gameObject.AddComponent<CanvasGroup>();
            // Unaffordable cards are dimmed to 55% opacity; ClearEvents restores 1.
            cardGroup.alpha = state == ItemVisualState.Unaffordable ? 0.55f : 1f;

            // SetPreviewing returns early when the flag is already false, so RefreshBackground is
            // called explicitly after it to apply the new state.
            SetPreviewing(false);
            RefreshBackground();
            transform.localScale = Vector3.one;
            snapVisual = false;
        }

        private void RefreshBackground()
        {
            if (background == null || Theme == null) return;

            // In-cart cards use the accent, Equipped moves 25% from the card color toward success,
            // and every other state keeps the card color.
            Color baseColor = state == ItemVisualState.InCart ? Theme.accent
                : state == ItemVisualState.Equipped ? Color.Lerp(Theme.cardBg, Theme.success, 0.25f)
                : Theme.cardBg;
            // A previewed card blends halfway toward the accent on top of that base.
            colorTarget = previewing ? Color.Lerp(baseColor, Theme.accent, 0.5f) : baseColor;

            // The button sprite is used only for in-cart cards, and only if the theme has one.
            Sprite sprite = state == ItemVisualState.InCart && Theme.buttonSprite != null ? Theme.buttonSprite : Theme.cardSprite;
            if (sprite != null)
            {
                spriteTarget = sprite;
                if (background.sprite != spriteTarget) background.sprite = spriteTarget;
            }

            // Outside a rebind, Update tweens the color toward colorTarget instead.
            if (snapVisual) background.color = colorTarget;
        }

        public void SetPreviewing(bool on)
        {
            // No-op when the state is unchanged, so the outline and background are left alone.
            if (previewing == on) return;
            previewing = on;
            if (previewOutline != null) previewOutline.gameObject.SetActive(on);
            RefreshBackground();
        }

        /// <summary>Category switch / grid exit — no lingering events or hover-text.</summary>
        public void ClearEvents()
        {
            if (cardGroup != null) cardGroup.alpha = 1f;
            // Hover cleanup runs before the session and callbacks are nulled below, because it
            // needs both.
            if (hovering)
            {
                hovering = false;
                if (OnHoverTextCleared != null) OnHoverTextCleared();
                if (session != null) session.Unhover();
            }
            session = null;
            candidate = null;
            hovering = false;
            hoverAt = -1f;
            pressed = false;
            snapVisual = true;
            state = ItemVisualState.Unowned;
            OnHoverTextRequested = null;
            OnHoverTextCleared = null;
            SetPreviewing(false);
            RefreshBackground();
            transform.localScale = Vector3.one;
            snapVisual = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Input is ignored while a session exists but is not Browsing; with no session, the
            // hover flag is still set.
            if (session != null && session.CurrentState != RCCPT_TunerSession.State.Browsing) return;
            hovering = true;
            // For example, entering at unscaled time 10.00 schedules the hover for 10.12.
            hoverAt = Time.unscaledTime + HoverDelay;
            // The hover text is requested immediately; only the session hover waits for the delay.
            if (OnHoverTextRequested != null) OnHoverTextRequested(candidate);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Exit always clears the pending hover and press and calls Unhover, even if the delay
            // never elapsed.
            hovering = false;
            hoverAt = -1f;
            pressed = false;
            if (OnHoverTextCleared != null) OnHoverTextCleared();
            if (session != null) session.Unhover();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (session == null || candidate == null || session.CurrentState != RCCPT_TunerSession.State.Browsing) return;
            // Cancel a pending delayed hover so it cannot fire after the click.
            hoverAt = -1f;
            session.Click(candidate);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (session != null && session.CurrentState != RCCPT_TunerSession.State.Browsing) return;
            pressed = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            pressed = false;
        }

        private void Update()
        {
            // One-shot: resetting hoverAt keeps the hover from being resent every frame.
            if (hovering && hoverAt > 0f && Time.unscaledTime >= hoverAt)
            {
                hoverAt = -1f;
                if (session != null && candidate != null && session.CurrentState == RCCPT_TunerSession.State.Browsing)
                    session.Hover(candidate);
            }

            RCCPT_Theme theme = Theme;
            // With no theme, animations stay on and the fallback speed and scales below are used.
            bool animations = theme == null || theme.enableAnimations;
            float speed = theme != null ? theme.cardScaleSpeed : 14f;
            float hoverScale = theme != null ? theme.cardHoverScale : 1.04f;
            float pressScale = theme != null ? theme.cardPressScale : 0.97f;

            bool canHover = session != null && session.CurrentState == RCCPT_TunerSession.State.Browsing;
            // Press beats hover, and both apply only while browsing; for example, a pressed and
            // hovered card targets 0.97 with the default scales.
            float target = pressed && canHover ? pressScale : (hovering && canHover ? hoverScale : 1f);
            if (animations)
            {
                float scale = RCCPT_UITween.Smooth(transform.localScale.x, target, speed);
                // Scale is uniform on x and y, taken from the current x, and z stays 1.
                transform.localScale = new Vector3(scale, scale, 1f);

                if (background != null && theme != null)
                {
                    background.color = RCCPT_UITween.Smooth(background.color, colorTarget, speed);
                    if (spriteTarget != null && background.sprite != spriteTarget) background.sprite = spriteTarget;
                }
            }
            else
            {
                // With animations off, scale and color snap to their targets every frame.
                transform.localScale = Vector3.one;
                if (background != null && theme != null) background.color = colorTarget;
            }
        }
    }
}
