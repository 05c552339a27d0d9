using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>Authored fields shared by every catalog entry.</summary>
    [System.Serializable]
    public class RCCPT_CatalogEntryBase
    {
        [Tooltip("Optional icon. Paint entries fall back to a color swatch; others to the theme fallback icon.")]
        public Sprite icon;

        [Tooltip("Base price. The economy config's global multiplier applies on top.")]
        [Min(0)]
        public int price;

        [Tooltip("Free entries are owned from the start (stock content).")]
        public bool isFree;

        [Tooltip("Stable ownership id. Auto-derived when empty. ⚠ Changing it after release orphans player ownership.")]
        public string id = "";

        [Tooltip("Display name shown on the item card.")]
        public string displayName = "";
    }

    /// <summary>
    /// Uniform contract for per-category catalogs, so the ID guard + ownership-key derivation is one
    /// shared path.
    /// </summary>
    public abstract class RCCPT_CatalogBase : ScriptableObject
    {
        public abstract RCCPT_Category Category { get; }
        public abstract string CategoryPrefix { get; }
        public abstract int EntryCount { get; }
        public abstract RCCPT_CatalogEntryBase GetEntryAt(int index);
        protected abstract string DeriveDefaultId(int index);

        /// <summary>Ownership key for an entry: {category}:{id}; empty when the entry has no valid id.</summary>
        public string GetOwnershipKey(RCCPT_CatalogEntryBase entry)
        {
            // Example: prefix "decal" with id "decal_red" gives "decal:decal_red".
            return entry != null && !string.IsNullOrEmpty(entry.id) ? CategoryPrefix + ":" + entry.id : "";
        }

        /// <summary>
        /// Assign missing-or-duplicate ids (deterministic, never reassigns an existing non-conflicting id).
        /// Returns true when anything changed.
        /// </summary>
        public bool EnsureEntryIds()
        {
            bool changed = false;
            HashSet<string> seen = new HashSet<string>();
            for (int i = 0; i < EntryCount; i++)
            {
                RCCPT_CatalogEntryBase e = GetEntryAt(i);
                // Null entries are skipped and keep no id.
                if (e == null) continue;
                if (string.IsNullOrEmpty(e.id))
                {
                    e.id = DeriveDefaultId(i);
                    changed = true;
                }
                string baseId = e.id;
                int suffix = 2;
                // In list order the first occurrence keeps its id and later ones get _2, _3 and so
                // on. Example: "a","a","a" becomes "a","a_2","a_3", and an authored "a_2" further
                // down becomes "a_2_2".
                while (!seen.Add(e.id))
                {
                    e.id = baseId + "_" + (suffix++);
                    changed = true;
                }
            }
            return changed;
        }

        protected virtual void OnValidate()
        {
            // Runs on every inspector change. Only empty or colliding ids are touched, so authored
            // ids stay stable.
            EnsureEntryIds();
        }
    }
}
