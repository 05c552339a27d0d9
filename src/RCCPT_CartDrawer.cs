/*
 * Shows a tuner session's cart as a panel that slides in from the right. Bind subscribes Refresh
 * to cart, projection and wallet-balance changes and to checkout completion, so Bind must run
 * first: Refresh returns at once without a session. Refresh reuses pooled row copies for each
 * entry and hides the extra ones. It also rewrites the total, the remaining/missing balance line,
 * and whether checkout and clear can be clicked. Update moves the body toward its shown or hidden
 * position each frame. One confirm overlay serves both exit-discard and clear-cart, and
 * OpenConfirm rewires its confirm button for whichever mode it shows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using QualeVo.RCCP;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// In-scene cart drawer: the slide-in panel on the garage's right edge listing staged
    /// purchases with effective totals, remove buttons, clear, and checkout.
    ///
    /// Slides on Time.unscaledDeltaTime (keeps moving while paused). The confirm overlays for
    /// discard-on-exit and clear-cart reuse the same overlay element, with the mode stashed
    /// behind the click.
    /// </summary>
    [AddComponentMenu("BoneCracker Games/RCCP Tuner/RCCPT Cart Drawer")]
    public class RCCPT_CartDrawer : RCCPT_UIComponent
    {
        /// <summary>
        /// The drawer's anchored position at the first Bind is taken as its shown position; the
        /// hidden position is derived from it.
        /// </summary>
        [Header("Wired by the canvas builder")]
        [Tooltip("Sliding drawer body.")] public RectTransform drawerRect;
        [Header("Slide")]
        [Tooltip("Exponential slide speed (unscaled time; higher = snappier).")] public float slideSpeed = 8f;
        /// <summary>
        /// Added to the shown X, so a positive value pushes the drawer right: shown at (-20, 0)
        /// with 380 gives hidden at (360, 0).
        /// </summary>
        [Tooltip("Anchored X offset of the drawer when fully hidden.")] public float hiddenX = 380f;

        /// <summary>
        /// Refresh instantiates copies of this under rowContainer, and each copy must carry an
        /// RCCPT_CartRow component to be bound.
        /// </summary>
        [Tooltip("Disabled cart-row clone source.")] public GameObject rowTemplate;
        [Tooltip("Parent for pooled cart rows.")] public Transform rowContainer;
        [Tooltip("Shown while the cart is empty.")] public TMP_Text emptyLabel;

        [Tooltip("Effective cart total readout.")] public TMP_Text totalText;
        [Tooltip("Checkout CTA.")] public Button checkoutButton;
        [Tooltip("Checkout CTA label (shows the total).")] public TMP_Text checkoutLabel;

        [Tooltip("Clears the whole cart (asks for confirmation).")] public Button clearButton;

        [Tooltip("Post-checkout balance line label (REMAINING / MISSING). Hidden while the cart is empty or the economy is off.")] public TMP_Text remainingLabel;
        [Tooltip("Post-checkout balance line value.")] public TMP_Text remainingText;

        [Tooltip("Confirm overlay used for exit-discard and clear-cart.")] public GameObject discardConfirmGroup;
        [Tooltip("Confirm overlay body text.")] public TMP_Text discardBodyText;
        [Tooltip("Confirm overlay title.")] public TMP_Text discardTitleText;
        [Tooltip("Confirm button label.")] public TMP_Text discardConfirmLabel;
        [Tooltip("Cancel button label.")] public TMP_Text discardCancelLabel;
        [Tooltip("Confirms the discard / clear.")] public Button discardConfirmButton;
        [Tooltip("Backs out of the confirm overlay.")] public Button discardCancelButton;

        /// <summary>
        /// Records which dialog the shared overlay is showing; OpenConfirm sets it and CloseConfirm
        /// resets it to None.
        /// </summary>
        private enum ConfirmMode { None, ExitDiscard, ClearCart }

        private RCCPT_TunerSession session;
        private bool open;
        /// <summary>
        /// Grows to the largest cart size seen and never shrinks; rows beyond the current entry
        /// count are deactivated, not destroyed.
        /// </summary>
        private readonly System.Collections.Generic.List<RCCPT_CartRow> pool
            = new System.Collections.Generic.List<RCCPT_CartRow>();
        /// <summary>
        /// Captured only once, because after the first Bind the rect sits at the hidden offset and
        /// a later capture would store that instead.
        /// </summary>
        private Vector2 shownPos;
        private bool shownPosCaptured;
        private ConfirmMode confirmMode = ConfirmMode.None;

        public bool IsOpen => open;

        // ------------------------------------------------------------------
        // Binding
        // ------------------------------------------------------------------
        public void Bind(RCCPT_TunerSession target)
        {
            // Dropping the old subscriptions first keeps a rebind from attaching Refresh twice or
            // leaving handlers on a previous session.
            Unbind();
            session = target;
            if (session == null) return;
            session.Cart.OnChanged += Refresh;
            session.OnCheckoutCompleted += HandleCheckoutCompleted;
            session.OnProjectionChanged += Refresh;
            // Balance changes affect the remaining/missing line and checkout affordability, so
            // they trigger Refresh too.
            if (Controller != null && Controller.Wallet != null) Controller.Wallet.OnBalanceChanged += Refresh;
            if (drawerRect != null)
            {
                if (!shownPosCaptured) { shownPos = drawerRect.anchoredPosition; shownPosCaptured = true; }
                // Snaps straight to hidden instead of sliding in from wherever the rect was
                // authored.
                drawerRect.anchoredPosition = shownPos + Vector2.right * hiddenX;
            }
            if (checkoutButton != null)
            {
                // Clearing before adding keeps repeated Binds from stacking handlers; the lambda
                // reads the session field at click time.
                checkoutButton.onClick.RemoveAllListeners();
                checkoutButton.onClick.AddListener(() => session.Checkout());
            }
            if (clearButton != null)
            {
                clearButton.onClick.RemoveAllListeners();
                clearButton.onClick.AddListener(OpenClearConfirm);
            }
            if (discardCancelButton != null)
            {
                discardCancelButton.onClick.RemoveAllListeners();
                discardCancelButton.onClick.AddListener(CloseConfirm);
            }
            // Resets the overlay and open flag directly rather than through SetOpen, so binding
            // makes no LeaveCheckoutReview call on the session.
            CloseConfirm();
            open = false;
            Refresh();
        }

        /// <summary>
        /// Unsubscribing here stops the session and wallet from calling Refresh on a destroyed
        /// component.
        /// </summary>
        private void OnDestroy() { Unbind(); }

        private void Unbind()
        {
            if (session != null)
            {
                session.Cart.OnChanged -= Refresh;
                session.OnCheckoutCompleted -= HandleCheckoutCompleted;
                session.OnProjectionChanged -= Refresh;
            }
            // The wallet handler is removed even when no session was bound.
            if (Controller != null && Controller.Wallet != null) Controller.Wallet.OnBalanceChanged -= Refresh;
            session = null;
        }

        // ------------------------------------------------------------------
        // Open / close
        // ------------------------------------------------------------------
        /// <summary>Toggle from the top bar's cart button — open mirrors the cart into a checkout review.</summary>
        public void Toggle() { SetOpen(!open); }

        /// <summary>
        /// Forwards to the session on every call, even when the state does not change.
        /// </summary>
        public void SetOpen(bool state)
        {
            open = state;
            if (!state) CloseConfirm();   // nothing may sit half-drawn with its controls disabled
            if (open && session != null) session.EnterCheckoutReview();
            else if (session != null) session.LeaveCheckoutReview();
        }

        /// <summary>Back-out-with-cart asks to keep or discard the staged changes (exit flow).</summary>
        public void OpenDiscardConfirm()
        {
            // Opens the drawer first so the overlay appears over a visible drawer.
            SetOpen(true);
            OpenConfirm(ConfirmMode.ExitDiscard);
        }

        public void OpenClearConfirm()
        {
            // Nothing to clear in an empty cart, so the overlay never opens for one.
            if (session == null || session.Cart.Count == 0) return;
            OpenConfirm(ConfirmMode.ClearCart);
        }

        private void OpenConfirm(ConfirmMode mode)
        {
            // The mode is stored even when the overlay or session is missing, in which case
            // nothing is shown.
            confirmMode = mode;
            if (discardConfirmGroup == null || session == null) return;
            bool isClear = mode == ConfirmMode.ClearCart;
            if (discardTitleText != null)
                discardTitleText.text = isClear ? RCCPT_Strings.ClearCartTitle : RCCPT_Strings.DiscardCartTitle;
            if (discardBodyText != null)
                discardBodyText.text = string.Format(isClear
                        ? RCCPT_Strings.ClearCartBody
                        : RCCPT_Strings.DiscardCartBody,
                    session.Cart.Count, FormatMoney(session.CartTotalEffective));
            if (discardConfirmLabel != null)
                discardConfirmLabel.text = isClear ? RCCPT_Strings.ClearCartConfirm : RCCPT_Strings.DiscardConfirm;
            if (discardCancelLabel != null)
                discardCancelLabel.text = isClear ? RCCPT_Strings.ClearCartCancel : RCCPT_Strings.DiscardCancel;
            if (discardConfirmButton != null)
            {
                // Rewired on every open so confirm runs only the action for the current mode.
                discardConfirmButton.onClick.RemoveAllListeners();
                if (isClear) discardConfirmButton.onClick.AddListener(ConfirmClear);
                else discardConfirmButton.onClick.AddListener(ConfirmExit);
            }
            discardConfirmGroup.SetActive(true);
        }

        private void CloseConfirm()
        {
            confirmMode = ConfirmMode.None;
            if (discardConfirmGroup != null) discardConfirmGroup.SetActive(false);
        }

        private void ConfirmClear()
        {
            if (session != null) session.ClearCart();
            CloseConfirm();
            // Refresh runs directly so the rows and totals match the emptied cart as soon as the
            // overlay closes.
            Refresh();
        }

        private void ConfirmExit()
        {
            CloseConfirm();
            // Does not clear the cart itself; it closes the overlay and hands the exit to the
            // controller.
            if (Controller != null) Controller.CloseGarage();
        }

        private void HandleCheckoutCompleted(RCCPT_PurchaseResult result)
        {
            // Success / Free dismiss the drawer (back to customization); failures keep it open.
            if (result == RCCPT_PurchaseResult.Success || result == RCCPT_PurchaseResult.Free) SetOpen(false);
            // The overlay closes for every result, including failures that leave the drawer open.
            CloseConfirm();
            Refresh();
        }

        // ------------------------------------------------------------------
        // Refresh
        // ------------------------------------------------------------------
        private void Refresh()
        {
            if (session == null) return;
            System.Collections.Generic.IReadOnlyList<RCCPT_CartEntry> entries = session.Cart.Entries;
            // Example: 2 pooled rows and 5 entries instantiate three copies, named CartRow_2 to
            // CartRow_4.
            while (pool.Count < entries.Count)
            {
                GameObject instance = Instantiate(rowTemplate, rowContainer);
                instance.name = "CartRow_" + pool.Count;
                pool.Add(instance.GetComponent<RCCPT_CartRow>());
            }
            for (int i = 0; i < pool.Count; ++i)
            {
                // Skips slots whose copy had no RCCPT_CartRow or was destroyed.
                if (pool[i] == null) continue;
                if (i < entries.Count)
                {
                    pool[i].gameObject.SetActive(true);
                    pool[i].Bind(session, entries[i]);
                }
                else
                {
                    // A hidden row loses its remove listener and session, so it cannot remove an
                    // entry.
                    pool[i].ClearEvents();
                    pool[i].gameObject.SetActive(false);
                }
            }
            if (emptyLabel != null)
            {
                emptyLabel.gameObject.SetActive(entries.Count == 0);
                emptyLabel.text = RCCPT_Strings.CartEmpty;
            }
            if (totalText != null)
                totalText.text = FormatMoney(session.CartTotalEffective);
            // False whenever Controller or its Checkout is missing, as well as when the economy is
            // off.
            bool econOn = Controller != null && Controller.Checkout != null && Controller.Checkout.EconomyEnabled;
            // Post-"purchase" balance readout (REMAINING / MISSING) — shows where the player stands
            // against the wallet once this cart settles. Only meaningful with a non-empty cart and
            // the economy on; otherwise both fields hide.
            if (remainingLabel != null && remainingText != null)
            {
                bool showRemaining = econOn && entries.Count > 0 && Controller.Wallet != null;
                remainingLabel.gameObject.SetActive(showRemaining);
                remainingText.gameObject.SetActive(showRemaining);
                if (showRemaining)
                {
                    // Example: balance 1000 and total 1250 give net -250, so the label reads
                    // missing and the value shows 250 in the error color.
                    int net = Controller.Wallet.Balance - session.CartTotalEffective;
                    bool afford = net >= 0;
                    remainingLabel.text = afford ? RCCPT_Strings.CartRemaining : RCCPT_Strings.CartMissing;
                    remainingText.text = FormatMoney(Mathf.Abs(net));
                    if (Theme != null)
                    {
                        remainingText.color = afford ? Theme.success : Theme.error;
                        remainingLabel.color = afford ? Theme.textDim : Theme.error;
                    }
                }
            }
            if (checkoutButton != null)
            {
                // Checkout needs entries, the economy on and an affordable total; CanAfford
                // accepts totals of zero or less, so a free cart can check out.
                bool hasEntries = entries.Count > 0;
                // econOn is false when Controller is null, so the Controller access after it is
                // not reached; a null Wallet leaves the checkout disabled.
                checkoutButton.interactable = hasEntries && econOn && Controller.Wallet != null
                                              && Controller.Wallet.CanAfford(session.CartTotalEffective);
                if (checkoutLabel != null) checkoutLabel.text = RCCPT_Strings.Checkout;
            }
            // Clear is only clickable while the cart has entries, matching the guard in
            // OpenClearConfirm.
            if (clearButton != null) clearButton.interactable = session.Cart.Count > 0;
        }

        /// <summary>
        /// Runs every frame, so the drawer keeps easing toward its target after each Toggle or
        /// SetOpen.
        /// </summary>
        private void Update()
        {
            if (drawerRect == null) return;
            Vector2 target = open ? shownPos : shownPos + Vector2.right * hiddenX;
            // Moves 1 - e^(-speed·dt) of the remaining gap each frame, which is independent of
            // frame rate; at speed 8 and dt 1/60 that is about 12.5% per frame, and unscaled time
            // keeps it moving while timeScale is 0.
            drawerRect.anchoredPosition = Vector2.Lerp(
                drawerRect.anchoredPosition, target, 1f - Mathf.Exp(-slideSpeed * Time.unscaledDeltaTime));
        }
    }
}
