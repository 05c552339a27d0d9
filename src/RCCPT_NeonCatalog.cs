using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Authored neon entries for one RCCP Tuner garage, addressed by material.
    /// Every entry's material must be one of the vehicle's authored neon array assets.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_NeonCatalog", menuName = "ValvoLor Games/RCCP Tuner/Neon Catalog", order = 15)]
    public class RCCPT_NeonCatalog : RCCPT_CatalogBase
    {
        [Tooltip("Authored offerings for this category, in display order.")]
        public List<Entry> entries = new List<Entry>();

        // ---- RCCPT_CatalogBase ------------------------------------------------

        public override RCCPT_Category Category => RCCPT_Category.Neon;

        public override string CategoryPrefix => "neon";

        public override int EntryCount => entries.Count;

        /// <summary>
        /// Indexes the list directly, so an index outside 0..EntryCount-1 throws.
        /// </summary>
        public override RCCPT_CatalogEntryBase GetEntryAt(int index) => entries[index];

        protected override string DeriveDefaultId(int index)
        {
            var material = entries[index].material;

            // Lowercases the material name and turns spaces into underscores, so "Blue Glow"
            // becomes "neon_blue_glow". An entry without a material falls back to its list
            // position, so reordering such entries changes their ids.
            return "neon_" + (material != null ? material.name.Replace(' ', '_').ToLowerInvariant() : index.ToString());
        }

        // ---- Nested types -----------------------------------------------------

        /// <summary>One authored neon material.</summary>
        [System.Serializable]
        public class Entry : RCCPT_CatalogEntryBase
        {
            [Tooltip("Neon material — must be one of the vehicle NeonManager's neons array assets.")]
            public Material material;
        }
    }
}
