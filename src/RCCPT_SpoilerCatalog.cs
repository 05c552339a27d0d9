/*
 * Lists the spoiler options authored for one garage and fills in the catalog base contract. The
 * category is Spoiler, ids use the "spoiler" prefix, and count and lookup map directly onto the
 * entries list. Each entry points at a spoiler by its integer index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Authored spoiler entries for one RCCP Tuner garage — RCCP_SpoilerManager.spoilers[] by index.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_SpoilerCatalog", menuName = "ValvoLor Games/RCCP Tuner/Spoiler Catalog", order = 12)]
    public class RCCPT_SpoilerCatalog : RCCPT_CatalogBase
    {
        [Tooltip("Authored offerings for this category, in display order.")]
        public List<Entry> entries = new List<Entry>();

        // ---- RCCPT_CatalogBase ------------------------------------------------

        public override RCCPT_Category Category => RCCPT_Category.Spoiler;

        public override string CategoryPrefix => "spoiler";

        public override int EntryCount => entries.Count;

        /// <summary>
        /// The List indexer throws ArgumentOutOfRangeException for any index outside 0 to
        /// EntryCount - 1.
        /// </summary>
        public override RCCPT_CatalogEntryBase GetEntryAt(int index) => entries[index];

        /// <summary>
        /// The default id is built from the spoiler index: index 3 gives "spoiler_3" and the
        /// no-spoiler default gives "spoiler_-1". Entries that share an index also share a default
        /// id.
        /// </summary>
        protected override string DeriveDefaultId(int index) => $"spoiler_{entries[index].index}";

        // ---- Nested types -----------------------------------------------------

        /// <summary>One authored spoiler — addressed by its integer index.</summary>
        [System.Serializable]
        public class Entry : RCCPT_CatalogEntryBase
        {
            /// <summary>
            /// Defaults to -1, so a newly added entry means no spoiler until an index is set.
            /// </summary>
            [Tooltip("Index into the vehicle SpoilerManager's spoilers array. -1 = no spoiler.")]
            public int index = -1;
        }
    }
}
