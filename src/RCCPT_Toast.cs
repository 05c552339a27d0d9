/*
 * Bind subscribes three handlers to session events, and each of them builds a message and calls
 * Show. Show sets the text and colour, raises the root and sets a hide time. Update hides the
 * toast once unscaled time reaches that time. Show is public, so other code can post a message
 * directly.
 */
using QualeVo.RCCP.Tuner;
using TMPro;
using UnityEngine;

namespace QualeVo.RCCP.Garage
{
    /// <summary>
    /// One-line notifier: checkout results, equips and staged items show a message for
    /// displaySeconds of unscaled time, coloured with the theme's success or error colour.
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Toast")]
    public class RCCPT_Toast : RCCPT_UIComponent
    {
        [Header("Wired by the canvas builder")]
        [Tooltip("Toast root — active only while a message shows.")]
        public GameObject toastRoot;
        [Tooltip("Message text.")]
        public TMP_Text messageText;
        [Tooltip("Seconds (unscaled) a message stays up.")]
        public float displaySeconds = 2f;

        private RCCPT_TunerSession session;
        /// <summary>
        /// A negative value means nothing is timed to hide, so Update does nothing.
        /// </summary>
        private float hideAt = -1f;

        public void Bind(RCCPT_TunerSession target)
        {
            Unbind();
            session = target;
            // Hiding on every bind clears any message left over from the previous session.
            Hide();
            if (session == null) return;
            session.OnCheckoutCompleted += HandleCheckoutCompleted;
            session.OnEquippedOwned += HandleEquipped;
            session.OnItemStaged += HandleItemStaged;
        }

        private void OnDestroy() { Unbind(); }

        private void Unbind()
        {
            if (session != null)
            {
                session.OnCheckoutCompleted -= HandleCheckoutCompleted;
                session.OnEquippedOwned -= HandleEquipped;
                session.OnItemStaged -= HandleItemStaged;
            }
            session = null;
        }

        /// <summary>
        /// Result values not listed here show no toast and leave the current one alone.
        /// </summary>
        private void HandleCheckoutCompleted(RCCPT_PurchaseResult result)
        {
            switch (result)
            {
                case RCCPT_PurchaseResult.Success:
                case RCCPT_PurchaseResult.Free:
                    Show(RCCPT_Strings.ToastCheckoutComplete, true);
                    break;
                case RCCPT_PurchaseResult.InsufficientFunds:
                    Show(RCCPT_Strings.ToastInsufficientFunds, false);
                    break;
                case RCCPT_PurchaseResult.Invalid:
                case RCCPT_PurchaseResult.AlreadyOwned:
                    Show(RCCPT_Strings.ToastCheckoutInvalid, false);
                    break;
            }
        }

        private void HandleEquipped()
        {
            Show(RCCPT_Strings.ToastEquipped, true);
        }

        private void HandleItemStaged(RCCPT_CartEntry entry)
        {
            // The price shown goes through the economy's effective price when an economy exists,
            // else it is the entry's list price.
            int price = Economy != null ? Economy.GetEffectivePrice(entry.price) : entry.price;
            Show(string.Format(RCCPT_Strings.ToastAddedToCartFormat, entry.displayName, FormatMoney(price)), true);
        }

        /// <summary>
        /// Each call replaces the current message and restarts the timer.
        /// </summary>
        public void Show(string message, bool positive)
        {
            if (messageText != null)
            {
                messageText.text = message;
                // With no theme, the text keeps its current colour.
                if (Theme != null) messageText.color = positive ? Theme.success : Theme.error;
            }
            if (toastRoot != null)
            {
                toastRoot.SetActive(true);
                // Moving to the last sibling draws the toast above the other children of its
                // parent.
                toastRoot.transform.SetAsLastSibling();
            }
            // Unscaled time keeps the timer running while the game is paused. For example, a
            // message shown at unscaled time 10 with displaySeconds 2 hides at 12.
            hideAt = Time.unscaledTime + displaySeconds;
        }

        private void Hide()
        {
            hideAt = -1f;
            if (toastRoot != null) toastRoot.SetActive(false);
        }

        private void Update()
        {
            if (hideAt >= 0f && Time.unscaledTime >= hideAt) Hide();
        }
    }
}
