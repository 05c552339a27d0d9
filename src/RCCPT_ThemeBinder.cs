using QualeVo.RCCP.Tuner;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QualeVo.RCCP.Garage
{
    /// <summary>
    /// Marks one overlay graphic with a theme role. RCCPT_TunerUI.ApplyTheme calls Apply on every
    /// binder under the overlay: the Image or TMP_Text on this object takes the role's colour, and
    /// the theme's sprite or font for that role where one is set (null sprite = flat colour, null
    /// font = default).
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Theme Binder")]
    public class RCCPT_ThemeBinder : MonoBehaviour
    {
        [Tooltip("Which theme colour (and sprite / font) this graphic takes.")]
        public RCCPT_ThemeRole role;

        public void Apply(RCCPT_Theme theme)
        {
            if (theme == null) return;

            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.color = ColorFor(theme, role);
                // Only the panel, card and accent roles have a sprite slot; other images keep theirs.
                if (role == RCCPT_ThemeRole.PanelBg || role == RCCPT_ThemeRole.CardBg || role == RCCPT_ThemeRole.AccentButton)
                    image.sprite = role == RCCPT_ThemeRole.PanelBg ? theme.panelSprite
                        : role == RCCPT_ThemeRole.CardBg ? theme.cardSprite : theme.buttonSprite;
            }

            TMP_Text text = GetComponent<TMP_Text>();
            if (text != null)
            {
                text.color = ColorFor(theme, role);
                text.font = role == RCCPT_ThemeRole.HeadingText || role == RCCPT_ThemeRole.PriceText || role == RCCPT_ThemeRole.TextOnAccent
                    ? theme.headingFont
                    : theme.bodyFont;
            }
        }

        private static Color ColorFor(RCCPT_Theme theme, RCCPT_ThemeRole role)
        {
            switch (role)
            {
                case RCCPT_ThemeRole.PanelBg: return theme.panel;
                case RCCPT_ThemeRole.CardBg: return theme.cardBg;
                case RCCPT_ThemeRole.AccentButton: return theme.accent;
                case RCCPT_ThemeRole.HeadingText: return theme.text;
                case RCCPT_ThemeRole.BodyText: return theme.text;
                case RCCPT_ThemeRole.DimText: return theme.textDim;
                case RCCPT_ThemeRole.PriceText: return theme.price;
                case RCCPT_ThemeRole.TextOnAccent: return theme.textOnAccent;
                case RCCPT_ThemeRole.SuccessText: return theme.success;
                case RCCPT_ThemeRole.ErrorText: return theme.error;
                case RCCPT_ThemeRole.LockOverlay: return theme.lockedTint;
                case RCCPT_ThemeRole.Border: return theme.panelBorder;
                case RCCPT_ThemeRole.Background: return theme.background;
                default: return theme.text;
            }
        }
    }
}
