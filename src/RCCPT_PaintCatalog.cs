using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Authored paint swatches for one RCCP Tuner garage, plus optional finish presets.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_PaintCatalog", menuName = "ValvoLor Games/RCCP Tuner/Paint Catalog", order = 10)]
    public class RCCPT_PaintCatalog : RCCPT_CatalogBase
    {
        /// <summary>
        /// Reserved entry id for the free-pick custom color card. It is never part of
        /// <see cref="entries"/>.
        /// </summary>
        public const string CustomColorEntryId = "custom";

        /// <summary>
        /// Reserved entry id of the generated FREE "Factory" finish card. Never authored.
        /// </summary>
        public const string StockFinishEntryId = "finish_stock";

        [Tooltip("Authored offerings for this category, in display order.")]
        public List<Entry> entries = new List<Entry>();

        [Header("Custom Color")]
        [Tooltip("Offer a free-pick HSV color option in the Paint category (one-time account-wide unlock).")]
        public bool enableCustomColor = true;

        [Tooltip("One-time unlock price for the custom color picker. 0 = free from the start.")]
        [Min(0)]
        public int customColorPrice = 2500;

        // ---- Finishes ---------------------------------------------------------

        [Header("Finishes (metallic / smoothness presets)")]
        [Tooltip("Finish presets offered in the Paint category. Empty = the FINISH tab is hidden. A free 'Factory' card is generated automatically — do not author one.")]
        public List<FinishEntry> finishes = new List<FinishEntry>();

        // ---- RCCPT_CatalogBase ------------------------------------------------

        public override RCCPT_Category Category => RCCPT_Category.Paint;

        public override string CategoryPrefix => "paint";

        /// <summary>Swatches plus finish presets — the index flattens entries first, then finishes.</summary>
        public override int EntryCount => entries.Count + finishes.Count;

        /// <summary>
        /// Flattened index: with 3 swatches and 2 finishes, index 3 is finishes[0] and index 4 is
        /// finishes[1]. Adding a swatch shifts the flattened index of every finish.
        /// </summary>
        public override RCCPT_CatalogEntryBase GetEntryAt(int index) =>
            index < entries.Count ? entries[index] : finishes[index - entries.Count];

        /// <summary>
        /// The ownership key under which the account-wide custom color unlock is stored:
        /// "paint:custom".
        /// </summary>
        public string CustomColorOwnershipKey => $"{CategoryPrefix}:{CustomColorEntryId}";

        protected override string DeriveDefaultId(int index)
        {
            if (index < entries.Count)
            {
                // Color32 quantizes each channel to 0-255 and the id ignores alpha, so pure red
                // yields "paint_FF0000". Swatches that differ only in alpha, or by less than one
                // step per channel, derive the same id.
                var color = (Color32)entries[index].color;

                return $"paint_{color.r:X2}{color.g:X2}{color.b:X2}";
            }

            var finish = finishes[index - entries.Count];
            if (!string.IsNullOrEmpty(finish.displayName))
            {
                // Keeps only the letters and digits of the lowercased display name, so "Matte
                // Black!" becomes "finish_matteblack". A name made only of symbols falls through
                // to the positional id below.
                var clean = string.Empty;
                foreach (var c in finish.displayName.ToLowerInvariant())
                {
                    if (char.IsLetterOrDigit(c))
                        clean += c;
                }

                if (clean.Length > 0)
                    return $"finish_{clean}";
            }

            // Uses the position among finishes, not the flattened index, so the first finish
            // becomes "finish_0" however many swatches exist.
            return $"finish_{index - entries.Count}";
        }

        // ---- Nested types -----------------------------------------------------

        /// <summary>One authored paint swatch.</summary>
        [System.Serializable]
        public class Entry : RCCPT_CatalogEntryBase
        {
            [Tooltip("The paint color (alpha is forced opaque on apply — RCCP treats alpha 0 as 'unpainted').")]
            public Color color = Color.red;
        }

        /// <summary>
        /// One body-finish preset — metallic / smoothness / clearcoat levels for the body material.
        /// </summary>
        [System.Serializable]
        public class FinishEntry : RCCPT_CatalogEntryBase
        {
            [Tooltip("Metallic level written to the body material (_Metallic). CarPaint factory default is 0.22.")]
            [Range(0f, 1f)]
            public float metallic = 0.22f;

            [Tooltip("Smoothness level written to the body material (_Smoothness / _Glossiness). CarPaint factory default is 0.95.")]
            [Range(0f, 1f)]
            public float smoothness = 0.95f;

            [Tooltip("Scale applied to the material's AUTHORED clearcoat strength (_ClearcoatStrength). 1 = untouched; matte finishes need this near 0 or the clearcoat keeps the body glossy.")]
            [Range(0f, 2f)]
            public float clearcoat = 1f;
        }
    }
}
