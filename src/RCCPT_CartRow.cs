/*
 * Shows one cart entry with its name and price, and removes that entry's slot from the session
 * when its button is clicked. The drawer rebinds pooled rows on each refresh and calls ClearEvents
 * on rows it hides.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using QualeVo.RCCP;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Cart-drawer row template (clone source — the physical GameObject sits disabled): a name
    /// plus an effective-price label and a remove button.
    /// </summary>
    [AddComponentMenu("BoneCracker Games/RCCP Tuner/RCCPT Cart Row")]
    public class RCCPT_CartRow : RCCPT_UIComponent
    {
        [Header("Wired by the canvas builder (template)")]
        [Tooltip("Cart entry display name.")] public TMP_Text nameText;
        [Tooltip("Cart entry effective price.")] public TMP_Text priceText;
        [Tooltip("Removes this entry from the cart.")] public Button removeButton;

        /// <summary>
        /// Set by Bind and cleared by ClearEvents; Remove does nothing without it.
        /// </summary>
        private RCCPT_TunerSession session;
        /// <summary>
        /// Removal goes by slot, so the row needs no index into the cart.
        /// </summary>
        private RCCPT_CartSlot slot;

        public void Bind(RCCPT_TunerSession target, RCCPT_CartEntry entry)
        {
            session = target;
            slot = entry.slot;
            if (nameText != null)
            {
                // For the four leveled upgrade slots, the name becomes the range format fed the
                // uppercased kind plus the from and target levels, for example ENGINE, 1, 3.
                bool leveled = entry.slot == RCCPT_CartSlot.UpgradeEngine
                    || entry.slot == RCCPT_CartSlot.UpgradeBrake
                    || entry.slot == RCCPT_CartSlot.UpgradeHandling
                    || entry.slot == RCCPT_CartSlot.UpgradeSpeed;
                nameText.text = leveled
                    ? string.Format(RCCPT_Strings.UpgradeRangeFormat,
                        entry.upgradeKind.ToString().ToUpperInvariant(),
                        entry.fromLevel, entry.targetLevel)
                    : entry.displayName;
            }
            // A price of zero or less shows the free label; otherwise the Economy's effective
            // price is used when present, and the raw price when not.
            if (priceText != null)
                priceText.text = entry.price <= 0
                    ? RCCPT_Strings.Free
                    : FormatMoney(Economy != null ? Economy.GetEffectivePrice(entry.price) : entry.price);
            if (removeButton != null)
            {
                // Cleared first because pooled rows are rebound on every refresh and would
                // otherwise collect handlers.
                removeButton.onClick.RemoveAllListeners();
                removeButton.onClick.AddListener(Remove);
            }
        }

        public void ClearEvents()
        {
            if (removeButton != null) removeButton.onClick.RemoveAllListeners();
            session = null;
        }

        private void Remove()
        {
            if (session != null) session.RemoveCartEntry(slot);
        }
    }
}
