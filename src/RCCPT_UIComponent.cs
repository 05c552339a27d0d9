using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>Base for framework UI components — resolves the controller's session/theme/economy live (all may be null).</summary>
    public abstract class RCCPT_UIComponent : MonoBehaviour
    {

        /// <summary>
        /// Resolved on every access rather than cached, so a replaced or destroyed controller is
        /// picked up; every member here may return null.
        /// </summary>
        protected RCCPT_TunerController Controller { get { return RCCPT_TunerController.Instance; } }
        protected RCCPT_TunerSession Session { get { return Controller != null ? Controller.Session : null; } }
        protected RCCPT_Theme Theme { get { return Controller != null ? Controller.Theme : null; } }
        protected RCCPT_EconomyConfig Economy { get { return Controller != null ? Controller.Economy : null; } }

        protected string FormatMoney(int amount)
        {
            // Without an economy, the amount is shown as a plain integer.
            return Economy != null ? Economy.Format(amount) : amount.ToString();
        }
    }

    /// <summary>
    /// Framework-wide UI easing helpers — frame-rate-independent exponential
    /// smoothing on unscaled time, plus an ease-out curve.
    /// </summary>
    public static class RCCPT_UITween
    {

        /// <summary>Frame-rate independent exponential smoothing.</summary>
        public static float Smooth(float current, float target, float speed)
        {
            // The blend factor 1 - e^(-speed*dt) makes the result independent of frame rate; for
            // example a speed of 10 closes about 15% of the gap in a 1/60 s frame. It also keeps
            // working while timeScale is 0.
            return Mathf.Lerp(current, target, 1f - Mathf.Exp(-speed * Time.unscaledDeltaTime));
        }

        /// <summary>Color form of <see cref="Smooth(float,float,float)"/>.</summary>
        public static Color Smooth(Color current, Color target, float speed)
        {
            return Color.Lerp(current, target, 1f - Mathf.Exp(-speed * Time.unscaledDeltaTime));
        }

        /// <summary>Ease-out cubic over a normalized 0-1 time.</summary>
        public static float EaseOutCubic(float t)
        {
            // The clamp keeps the output in the 0 to 1 range; for example t = 0.5 gives 0.875.
            t = Mathf.Clamp01(t);
            float inv = 1f - t;
            return 1f - inv * inv * inv;
        }
    }
}
