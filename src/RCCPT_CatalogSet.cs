/*
 * Defines a per-vehicle-type asset that simply references one catalog asset per shop category,
 * plus the decal catalog that one of those fields points at. Any field in the set may be left
 * null. The decal catalog plugs into the shared catalog base by exposing its entry list through
 * EntryCount and GetEntryAt. It also supplies a fallback id, built from the material name or the
 * entry's position, which the base's id assignment uses for entries authored without one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Grouping/binding of category catalogs for one selected vehicle type — content authoring only.
    /// A category with a null catalog is hidden.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_CatalogSet", menuName = "ValvoLor Games/RCCP Tuner/Catalog Set", order = 0)]
    public class RCCPT_CatalogSet : ScriptableObject
    {
        [Tooltip("Paint colors offered in the Paint category. Empty = category hidden.")]
        public RCCPT_PaintCatalog paint;

        [Tooltip("Wheel offerings (RCCP_ChangableWheels indices). Empty = category hidden.")]
        public RCCPT_WheelCatalog wheels;

        [Tooltip("Spoiler offerings (vehicle SpoilerManager indices). Empty = category hidden.")]
        public RCCPT_SpoilerCatalog spoilers;

        [Tooltip("Siren offerings (vehicle SirenManager indices). Empty = category hidden.")]
        public RCCPT_SirenCatalog sirens;

        [Tooltip("Decal offerings (materials must exist in the vehicle DecalManager's arrays). Empty = category hidden.")]
        public RCCPT_DecalCatalog decals;

        [Tooltip("Neon offerings (materials must exist in the vehicle NeonManager's array). Empty = category hidden.")]
        public RCCPT_NeonCatalog neons;

        [Tooltip("Priced 5-rung ladders for the Engine / Speed / Handling / Brake categories. Missing = those categories offer nothing.")]
        public RCCPT_UpgradeCatalog upgrades;

        [Tooltip("Tuning sliders/colors config + unlock. Missing = Tuning category hidden.")]
        public RCCPT_TuningCatalog tuning;
    }

    [CreateAssetMenu(fileName = "RCCPT_DecalCatalog", menuName = "ValvoLor Games/RCCP Tuner/Decal Catalog", order = 14)]
    public class RCCPT_DecalCatalog : RCCPT_CatalogBase
    {
        [System.Serializable]
        public class Entry : RCCPT_CatalogEntryBase
        {
            [Tooltip("Decal material — must be one of the vehicle DecalManager's decals array assets.")]
            public Material material;
        }

        [Tooltip("Authored offerings for this category, in display order.")]
        public List<Entry> entries = new List<Entry>();

        public override RCCPT_Category Category => RCCPT_Category.Decal;
        /// <summary>
        /// Becomes the left half of every ownership key this catalog produces, so an entry with id
        /// "decal_flame" is owned under "decal:decal_flame".
        /// </summary>
        public override string CategoryPrefix => "decal";
        public override int EntryCount => entries.Count;
        /// <summary>
        /// Indexes the list directly, so an index outside 0..Count-1 throws; the base only calls it
        /// with indices below EntryCount.
        /// </summary>
        public override RCCPT_CatalogEntryBase GetEntryAt(int index) { return entries[index]; }

        /// <summary>
        /// Example: a material named "Flame Red" yields "decal_flame_red", while a missing material
        /// at index 3 yields "decal_3". If two entries derive the same id, the base suffixes the
        /// later one, giving decal_flame_red and decal_flame_red_2.
        /// </summary>
        protected override string DeriveDefaultId(int index)
        {
            Material material = entries[index].material;
            return "decal_" + (material != null ? material.name.Replace(' ', '_').ToLowerInvariant() : index.ToString());
        }
    }
}
