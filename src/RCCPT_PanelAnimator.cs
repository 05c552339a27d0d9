using QualeVo.RCCP.Tuner;
using UnityEngine;

namespace QualeVo.RCCP.Garage
{
    /// <summary>
    /// Open intro for one overlay region: after its stagger delay the region fades in and slides
    /// from slideOffset to its resting position over the theme's panelIntroDuration, eased out,
    /// on unscaled time. Sits on the region's CanvasGroup object.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Panel Animator")]
    public class RCCPT_PanelAnimator : RCCPT_UIComponent
    {
        [Tooltip("Anchored offset the panel slides in from.")]
        public Vector2 slideOffset = new Vector2(0f, -24f);

        private CanvasGroup group;
        private RectTransform rect;
        private Vector2 restPosition;
        private bool restCaptured;
        private bool playing;
        private float startTime;

        public bool IsPlaying => playing;

        /// <summary>Hides the panel now and plays it in after delay seconds.</summary>
        public void PlayIn(float delay)
        {
            Capture();
            playing = true;
            startTime = Time.unscaledTime + Mathf.Max(0f, delay);
            Apply(0f);
        }

        /// <summary>Ends any intro with the panel fully shown at its resting position.</summary>
        public void SnapVisible()
        {
            Capture();
            playing = false;
            Apply(1f);
        }

        private void Capture()
        {
            if (group == null) group = GetComponent<CanvasGroup>();
            if (rect == null) rect = transform as RectTransform;
            if (!restCaptured && rect != null) { restPosition = rect.anchoredPosition; restCaptured = true; }
        }

        private void Apply(float eased)
        {
            if (group != null) group.alpha = eased;
            if (rect != null) rect.anchoredPosition = restPosition + slideOffset * (1f - eased);
        }

        private void Update()
        {
            if (!playing || Time.unscaledTime < startTime) return;
            float duration = Mathf.Max(0.01f, Theme != null ? Theme.panelIntroDuration : 0.25f);
            float t = (Time.unscaledTime - startTime) / duration;
            if (t >= 1f) { SnapVisible(); return; }
            Apply(RCCPT_UITween.EaseOutCubic(t));
        }
    }
}
