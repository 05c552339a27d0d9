/*
 * Lists the siren options authored for one garage and fills in the catalog base contract. The
 * category is Siren, ids use the "siren" prefix, and count and lookup come straight from the
 * entries list. Each entry points at a siren by its integer index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Authored siren entries for one RCCP Tuner garage — RCCP_SirenManager.sirens[] by index.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_SirenCatalog", menuName = "ValvoLor Games/RCCP Tuner/Siren Catalog", order = 13)]
    public class RCCPT_SirenCatalog : RCCPT_CatalogBase
    {
        [Tooltip("Authored offerings for this category, in display order.")]
        public List<Entry> entries = new List<Entry>();

        // ---- RCCPT_CatalogBase ------------------------------------------------

        public override RCCPT_Category Category => RCCPT_Category.Siren;

        public override string CategoryPrefix => "siren";

        public override int EntryCount => entries.Count;

        /// <summary>
        /// The List indexer throws ArgumentOutOfRangeException for any index outside 0 to
        /// EntryCount - 1.
        /// </summary>
        public override RCCPT_CatalogEntryBase GetEntryAt(int index) => entries[index];

        /// <summary>
        /// The default id comes from the siren index: index 2 gives "siren_2" and the no-siren
        /// default -1 gives "siren_-1". Two entries with the same index get the same default id.
        /// </summary>
        protected override string DeriveDefaultId(int index) => $"siren_{entries[index].index}";

        // ---- Nested types -----------------------------------------------------

        /// <summary>One authored siren — addressed by its integer index.</summary>
        [System.Serializable]
        public class Entry : RCCPT_CatalogEntryBase
        {
            /// <summary>
            /// Defaults to -1, so a newly added entry means no siren until an index is set.
            /// </summary>
            [Tooltip("Index into the vehicle SirenManager's sirens array. -1 = no siren.")]
            public int index = -1;
        }
    }
}
