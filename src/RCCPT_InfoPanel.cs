/*
 * Shows a title and description for a hovered cart entry and hides the panel when there is nothing
 * to show. ShowFor looks up a description only for the four upgrade slots, through the upgrades
 * catalog keyed by upgrade kind and target level. It clears the panel on a null entry, a
 * non-upgrade slot or an empty description.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Description popup, shown only while hovering an upgrade stage that has a description.
    /// </summary>
    [AddComponentMenu("BoneCracker Games/RCCP Tuner/RCCPT Info Panel")]
    public class RCCPT_InfoPanel : RCCPT_UIComponent
    {
        [Header("Wired by the canvas builder")]
        [Tooltip("Panel root — activated only while a hovered item has a description.")]
        public GameObject panelRoot;

        [Tooltip("Hovered item's display name.")]
        public TMP_Text titleText;

        [Tooltip("Hovered item's description body.")]
        public TMP_Text bodyText;

        public void ShowFor(RCCPT_CartEntry entry)
        {
            if (entry == null) { Clear(); return; }
            string body = ResolveBody(entry);
            if (string.IsNullOrEmpty(body)) { Clear(); return; }
            // The title reads as the category label, then " - ", then the entry's display name.
            Show(RCCPT_Strings.CategoryLabel(entry.category) + " - " + entry.displayName, body);
        }

        /// <summary>
        /// Public entry point that skips the description check, so callers can show any text.
        /// </summary>
        public void Show(string title, string body)
        {
            if (titleText != null) titleText.text = title;
            if (bodyText != null) bodyText.text = body;
            if (panelRoot != null) panelRoot.SetActive(true);
        }

        public void Clear()
        {
            if (panelRoot != null) panelRoot.SetActive(false);
        }

        private string ResolveBody(RCCPT_CartEntry entry)
        {
            // A missing upgrades catalog yields an empty body, which ShowFor treats as nothing to
            // show.
            if (Controller == null || Controller.Catalogs == null || Controller.Catalogs.upgrades == null) return "";
            switch (entry.slot)
            {
                case RCCPT_CartSlot.UpgradeEngine:
                case RCCPT_CartSlot.UpgradeBrake:
                case RCCPT_CartSlot.UpgradeHandling:
                case RCCPT_CartSlot.UpgradeSpeed:
                    return Controller.Catalogs.upgrades.GetDescription(entry.upgradeKind, entry.targetLevel);
                default:
                    return "";
            }
        }
    }
}
