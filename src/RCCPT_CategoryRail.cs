/*
 * Builds the category buttons for a tuner session and keeps their highlight in step with the
 * session's current category. Bind moves the OnCategoryChanged subscription to the new session and
 * then rebuilds. Rebuild walks the settings' category order and clones the template for each
 * category that the adapter supports and that passes HasCatalogContent. The buttons and
 * buttonCategories lists are filled together, so an index in one names the same category in the
 * other. HandleCategoryChanged relies on that pairing when it tints the matching background with
 * the accent and every other one with the card color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// The left category rail — one button per category the adapter supports AND that
    /// has any content (empty categories are hidden). The active button's background is tinted
    /// with the theme accent; clicking a button switches the session's category.
    /// </summary>
    [AddComponentMenu("BoneCracker Games/RCCP Tuner/RCCPT Category Rail")]
    public class RCCPT_CategoryRail : RCCPT_UIComponent
    {
        [Header("Wired by the canvas builder")]
        [Tooltip("Disabled template button: root Image (card bg) + child 'Icon' Image + child 'Label' TMP.")]
        public GameObject buttonTemplate;

        [Tooltip("Parent for the cloned category buttons.")]
        public Transform buttonContainer;

        /// <summary>
        /// Parallel to buttonCategories: entry i is the clone for category i, and both lists are
        /// cleared and appended in the same steps.
        /// </summary>
        private readonly List<GameObject> buttons = new List<GameObject>();
        private readonly List<RCCPT_Category> buttonCategories = new List<RCCPT_Category>();
        private RCCPT_TunerSession session;

        public void Bind(RCCPT_TunerSession target)
        {
            // Unsubscribe from the previous session first, so a rebind never leaves a stale or
            // doubled handler. Binding null only detaches and leaves the existing buttons in
            // place.
            if (session != null) session.OnCategoryChanged -= HandleCategoryChanged;
            session = target;
            if (session == null) return;

            session.OnCategoryChanged += HandleCategoryChanged;
            Rebuild();
        }

        private void OnDestroy()
        {
            if (session != null) session.OnCategoryChanged -= HandleCategoryChanged;
        }

        private void Rebuild()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                // Destroy is deferred to the end of the frame, so the old clone is deactivated
                // first to keep it out of the container's layout next to the new ones.
                if (buttons[i] != null) { buttons[i].SetActive(false); Destroy(buttons[i]); }
            }
            buttons.Clear();
            buttonCategories.Clear();

            // Missing wiring or controller leaves the rail empty; the lists were already cleared
            // above, so the highlight loop has nothing stale to touch.
            if (buttonTemplate == null || buttonContainer == null || Controller == null) return;

            RCCPT_Settings settings = RCCPT_Settings.Instance;
            List<RCCPT_Category> order = settings != null ? settings.categoryOrder : null;
            if (order == null) return;

            for (int i = 0; i < order.Count; i++)
            {
                RCCPT_Category category = order[i];
                // Skipped categories get no button and no list entry, so the rail shows only
                // categories that pass both checks, in settings order.
                if (!Controller.Adapter.Supports(category)) continue;
                if (!HasCatalogContent(category)) continue;

                GameObject button = Instantiate(buttonTemplate, buttonContainer);
                button.name = "Category_" + category.ToString();
                button.SetActive(true);

                Transform iconTransform = button.transform.Find("Icon");
                if (iconTransform != null)
                {
                    Image icon = iconTransform.GetComponent<Image>();
                    if (icon != null && Theme != null)
                    {
                        Sprite sprite = Theme.GetCategoryIcon(category);
                        if (sprite != null) icon.sprite = sprite;
                    }
                }

                Transform labelTransform = button.transform.Find("Label");
                if (labelTransform != null)
                {
                    TMP_Text label = labelTransform.GetComponent<TMP_Text>();
                    if (label != null) label.text = RCCPT_Strings.CategoryLabel(category);
                }

                Button buttonComponent = button.GetComponent<Button>();
                if (buttonComponent != null)
                {
                    buttonComponent.onClick.RemoveAllListeners();
                    // category is declared inside the loop, so each closure captures its own value
                    // rather than the last one iterated.
                    buttonComponent.onClick.AddListener(() => session.SetCategory(category));
                }

                buttons.Add(button);
                buttonCategories.Add(category);
            }

            // Apply the highlight for the session's current category straight away rather than
            // waiting for the next change event.
            HandleCategoryChanged(session.CurrentCategory);
        }

        private bool HasCatalogContent(RCCPT_Category category)
        {
            RCCPT_CatalogSet catalogs = Controller.Catalogs;
            if (catalogs == null) return false;
            switch (category)
            {
                // Catalog-driven categories need at least one entry; for example, a paint catalog
                // with EntryCount 0 hides Paint.
                case RCCPT_Category.Paint:   return catalogs.paint != null && catalogs.paint.EntryCount > 0;
                case RCCPT_Category.Wheels:  return catalogs.wheels != null && catalogs.wheels.EntryCount > 0;
                case RCCPT_Category.Spoiler: return catalogs.spoilers != null && catalogs.spoilers.EntryCount > 0;
                case RCCPT_Category.Siren:   return catalogs.sirens != null && catalogs.sirens.EntryCount > 0;
                case RCCPT_Category.Decal:   return catalogs.decals != null && catalogs.decals.EntryCount > 0;
                case RCCPT_Category.Neon:    return catalogs.neons != null && catalogs.neons.EntryCount > 0;
                // The four upgrade categories and Tuning only require their catalog to exist;
                // entry counts are not checked.
                case RCCPT_Category.Engine:
                case RCCPT_Category.Brake:
                case RCCPT_Category.Handling:
                case RCCPT_Category.Speed:   return catalogs.upgrades != null;
                case RCCPT_Category.Tuning:  return catalogs.tuning != null;
                // Any category not listed here counts as empty and never gets a button.
                default: return false;
            }
        }

        private void HandleCategoryChanged(RCCPT_Category category)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                GameObject button = buttons[i];
                if (button == null) continue;
                Image background = button.GetComponent<Image>();
                // Without a background image or a theme, the button keeps its template color.
                if (background == null || Theme == null) continue;
                background.color = buttonCategories[i] == category ? Theme.accent : Theme.cardBg;
            }
        }
    }
}
