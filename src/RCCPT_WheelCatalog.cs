using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Authored wheel entries for one RCCP Tuner garage — RCCP_ChangableWheels wheels by index.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_WheelCatalog", menuName = "ValvoLor Games/RCCP Tuner/Wheel Catalog", order = 11)]
    public class RCCPT_WheelCatalog : RCCPT_CatalogBase
    {
        [Tooltip("Authored offerings for this category, in display order.")]
        public List<Entry> entries = new List<Entry>();

        // ---- RCCPT_CatalogBase ------------------------------------------------

        public override RCCPT_Category Category => RCCPT_Category.Wheels;

        public override string CategoryPrefix => "wheels";

        public override int EntryCount => entries.Count;

        public override RCCPT_CatalogEntryBase GetEntryAt(int index) => entries[index];

        /// <summary>
        /// The id uses the singular "wheel_" while the ownership prefix is "wheels". Stock wheels
        /// derive "wheel_-1", and entries sharing a wheelIndex derive the same id.
        /// </summary>
        protected override string DeriveDefaultId(int index) => $"wheel_{entries[index].wheelIndex}";

        // ---- Nested types -----------------------------------------------------

        /// <summary>One authored wheel set — addressed by its integer index.</summary>
        [System.Serializable]
        public class Entry : RCCPT_CatalogEntryBase
        {
            /// <summary>
            /// -1 is the stock sentinel; other values are positions in RCCP_ChangableWheels.wheels.
            /// </summary>
            [Tooltip("Index into RCCP_ChangableWheels.wheels. -1 = stock wheels.")]
            public int wheelIndex = -1;
        }
    }
}
