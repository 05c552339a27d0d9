/*
 * Holds the look of the garage UI as one asset: fonts, optional 9-slice sprites and icons,
 * per-category rail icons, a color palette and animation timings. Only GetCategoryIcon has logic.
 * It maps a category's enum value straight to a slot in categoryIcons and returns null whenever
 * that slot cannot be read.
 */
using TMPro;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Visual theme for RCCP Tuner UI — ONE SO per game. Null sprites = flat color fill; null fonts =
    /// TMP default.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_Theme", menuName = "ValvoLor Games/RCCP Tuner/Theme", order = 2)]
    public class RCCPT_Theme : ScriptableObject
    {
        /// <summary>
        /// A null font means the TMP default is used.
        /// </summary>
        [Header("Fonts")]
        [Tooltip("Headings, prices and buttons (empty = TMP default).")]
        public TMP_FontAsset headingFont;

        [Tooltip("Body / description text (empty = TMP default).")]
        public TMP_FontAsset bodyFont;

        [Header("Sprites (empty slot = flat color fill)")]
        [Tooltip("9-slice sprite for panel backgrounds.")]
        public Sprite panelSprite;

        [Tooltip("9-slice sprite for item cards.")]
        public Sprite cardSprite;

        [Tooltip("9-slice sprite for accent buttons.")]
        public Sprite buttonSprite;

        [Tooltip("Padlock icon shown on locked items.")]
        public Sprite lockIcon;

        [Tooltip("Shopping cart icon (top bar and cart rows).")]
        public Sprite cartIcon;

        [Tooltip("Badge shown on owned items.")]
        public Sprite ownedBadge;

        /// <summary>
        /// Sized to 11 so that each slot lines up with one category's enum value. Reordering the
        /// array changes which icon each category gets.
        /// </summary>
        [Tooltip("Category rail icons, indexed by RCCPT_Category (11 entries: Paint…Tuning).")]
        public Sprite[] categoryIcons = new Sprite[11];

        /// <summary>
        /// Category rail icon for a category, or null when missing from the array.
        /// </summary>
        public Sprite GetCategoryIcon(RCCPT_Category category)
        {
            // The enum's underlying integer is used directly as the array slot, so the icon order
            // must follow the enum's declaration order.
            var index = (int)category;
            // Guards against a null array, negative cast values and an array shrunk in the
            // inspector. For example, with 9 slots the tenth and eleventh categories get null
            // instead of an exception.
            if (categoryIcons == null || index < 0 || index >= categoryIcons.Length)
                return null;

            // Can still return null when a slot exists but no sprite is assigned, so callers treat
            // both cases the same way.
            return categoryIcons[index];
        }

        /// <summary>
        /// Alpha 0.95 lets a little of the scene show through behind the overlay.
        /// </summary>
        [Header("Palette")]
        [Tooltip("Full-screen backdrop tint behind the whole garage overlay.")]
        public Color background = new Color(0.050f, 0.060f, 0.080f, 0.95f);

        [Tooltip("Fill color for the large HUD panels (top bar, rail, strip, drawer).")]
        public Color panel = new Color(0.063f, 0.070f, 0.094f, 0.82f);

        /// <summary>
        /// Same RGB as accent at 25% alpha. Changing accent does not update this value.
        /// </summary>
        [Tooltip("Thin border color on panels.")]
        public Color panelBorder = new Color(1f, 0.478f, 0f, 0.25f);

        [Tooltip("Primary brand color — buttons, highlights, selection outlines.")]
        public Color accent = new Color(1f, 0.478f, 0f, 1f);

        [Tooltip("Text drawn on top of accent-colored elements (checkout button etc.).")]
        public Color textOnAccent = new Color(0.080f, 0.086f, 0.100f, 1f);

        [Tooltip("Primary text color.")]
        public Color text = new Color(0.910f, 0.917f, 0.941f, 1f);

        [Tooltip("Secondary / dimmed text color (descriptions, hints).")]
        public Color textDim = new Color(0.545f, 0.569f, 0.627f, 1f);

        [Tooltip("Price tag text color.")]
        public Color price = new Color(1f, 0.690f, 0.400f, 1f);

        [Tooltip("Positive feedback color (owned, purchase success).")]
        public Color success = new Color(0.500f, 0.790f, 0.510f, 1f);

        [Tooltip("Cautionary feedback color.")]
        public Color warning = new Color(1f, 0.770f, 0.250f, 1f);

        [Tooltip("Error / denied feedback color (failed purchase, unaffordable).")]
        public Color error = new Color(0.950f, 0.330f, 0.300f, 1f);

        /// <summary>
        /// A black overlay at 55% alpha darkens the card beneath it without hiding it.
        /// </summary>
        [Tooltip("Dark overlay tint on locked / unaffordable item cards.")]
        public Color lockedTint = new Color(0f, 0f, 0f, 0.55f);

        [Tooltip("Item card background fill.")]
        public Color cardBg = new Color(0.110f, 0.122f, 0.157f, 0.90f);

        [Header("Animation")]
        [Tooltip("Master switch — off reproduces the pre-motion snap behavior everywhere.")]
        public bool enableAnimations = true;

        /// <summary>
        /// All durations here are in unscaled seconds, per their tooltips, so they keep running
        /// when timeScale changes.
        /// </summary>
        [Tooltip("Per-panel open fade/slide duration (seconds, unscaled).")]
        public float panelIntroDuration = 0.25f;

        [Tooltip("Delay step between panels in the open stagger (seconds, unscaled).")]
        public float panelStagger = 0.05f;

        [Tooltip("Whole-canvas close fade duration (seconds, unscaled).")]
        public float closeFadeDuration = 0.15f;

        [Tooltip("Exponential-smooth speed for stat bar fill (higher = snappier).")]
        public float statBarSpeed = 8f;

        [Tooltip("Exponential-smooth speed for item card hover/press scale.")]
        public float cardScaleSpeed = 14f;

        /// <summary>
        /// 1.04 makes a hovered card 4% larger. Values below 1 would shrink it.
        /// </summary>
        [Tooltip("Item card scale while hovered.")]
        public float cardHoverScale = 1.04f;

        /// <summary>
        /// 0.97 makes a pressed card 3% smaller than its resting size.
        /// </summary>
        [Tooltip("Item card scale while pressed.")]
        public float cardPressScale = 0.97f;

        [Tooltip("Item strip out-fade duration on category switch (in-fade mirrors it).")]
        public float categoryFadeDuration = 0.08f;

        [Tooltip("Rolling wallet balance count duration (seconds, unscaled).")]
        public float walletRollDuration = 0.6f;
    }
}
