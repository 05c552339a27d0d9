/*
 * Bind hooks Refresh to the session's projection event and runs it once. Refresh reads committed
 * levels from the controller's adapter and any staged level from the session cart, then writes
 * each row's visibility, texts and targetFill. Update moves every bar's fillAmount toward its
 * targetFill each frame. Refresh does nothing until a session is bound and the controller has an
 * adapter.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Performance bars: one row per upgrade kind. Each bar eases to the staged level of its kind,
    /// else the committed level, over 5, and its value line shows the stat now and at that level.
    /// A kind the car can't show hides its row.
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Stat Panel")]
    public class RCCPT_StatPanel : RCCPT_UIComponent
    {
        /// <summary>
        /// Rows are set up in the inspector; only targetFill changes at runtime, and it is not
        /// saved with them.
        /// </summary>
        [System.Serializable]
        public class StatRow
        {
            [Tooltip("Upgrade kind this row shows.")]
            public RCCPT_UpgradeKind kind;
            [Tooltip("Row root — hidden when the car can't show this stat.")]
            public GameObject root;
            [Tooltip("Stat label.")]
            public TMP_Text labelText;
            [Tooltip("Stat now and at the shown level.")]
            public TMP_Text valueText;
            [Tooltip("Filled bar (fillAmount = level / 5).")]
            public Image solidFill;

            /// <summary>
            /// Written by Refresh and read by Update and Bind. It starts at 0, so a row never
            /// refreshed eases toward empty.
            /// </summary>
            [System.NonSerialized] public float targetFill;
        }

        [Header("Wired by the canvas builder")]
        public List<StatRow> rows = new List<StatRow>();

        private RCCPT_TunerSession session;

        public void Bind(RCCPT_TunerSession target)
        {
            // Unbinding first means rebinding, even to the same session, never leaves two Refresh
            // handlers subscribed.
            Unbind();
            session = target;
            // With a null target the panel stays unbound, and the bars keep easing toward their
            // last targets.
            if (session == null) return;
            // Every cart change, commit and checkout ends in a re-projection of the car.
            session.OnProjectionChanged += Refresh;
            // Refresh runs before the snap so targetFill holds the new session's values. If
            // Refresh returns early, the snap uses the old targets.
            Refresh();
            // A fresh bind shows the levels at once instead of easing up from the last session.
            for (int i = 0; i < rows.Count; i++)
                if (rows[i] != null && rows[i].solidFill != null) rows[i].solidFill.fillAmount = rows[i].targetFill;
        }

        /// <summary>
        /// Drops the subscription so the session does not call Refresh on a destroyed panel.
        /// </summary>
        private void OnDestroy() { Unbind(); }

        private void Unbind()
        {
            if (session != null)
            {
                session.OnProjectionChanged -= Refresh;
            }
            session = null;
        }

        /// <summary>
        /// Any kind not listed here, Engine included, maps to the engine upgrade slot.
        /// </summary>
        public static RCCPT_CartSlot SlotFor(RCCPT_UpgradeKind kind)
        {
            switch (kind)
            {
                case RCCPT_UpgradeKind.Brake: return RCCPT_CartSlot.UpgradeBrake;
                case RCCPT_UpgradeKind.Handling: return RCCPT_CartSlot.UpgradeHandling;
                case RCCPT_UpgradeKind.Speed: return RCCPT_CartSlot.UpgradeSpeed;
                default: return RCCPT_CartSlot.UpgradeEngine;
            }
        }

        public void Refresh()
        {
            // The cart and the stats both need these, so if either is missing no row is touched.
            if (session == null || Controller == null || Controller.Adapter == null) return;
            RCCPT_CustomizerAdapter adapter = Controller.Adapter;

            for (int i = 0; i < rows.Count; i++)
            {
                StatRow row = rows[i];
                if (row == null) continue;
                bool supported = adapter.SupportsStat(row.kind);
                if (row.root != null) row.root.SetActive(supported);
                // A hidden row keeps its old targetFill, and Update still eases its bar.
                if (!supported) continue;

                int committed = adapter.GetUpgradeLevel(row.kind);
                RCCPT_CartEntry staged = session.Cart.Get(SlotFor(row.kind));
                // A staged entry wins over the committed level. For example, committed 2 with
                // level 4 staged gives a bar at level 4 and a value line showing the stat at 2 and
                // at 4.
                int shown = staged != null ? staged.targetLevel : committed;
                row.targetFill = adapter.GetStatNormalized(row.kind, shown);

                if (row.labelText != null) row.labelText.text = Label(row.kind);
                if (row.valueText != null)
                {
                    string now = FormatStat(row.kind, adapter.GetStatAtLevel(row.kind, committed));
                    // With nothing staged, or a staged level equal to the committed one, only the
                    // current value shows.
                    row.valueText.text = shown == committed
                        ? now
                        : string.Format(RCCPT_Strings.StatDeltaFormat, now, FormatStat(row.kind, adapter.GetStatAtLevel(row.kind, shown)));
                }
            }
        }

        private static string Label(RCCPT_UpgradeKind kind)
        {
            switch (kind)
            {
                case RCCPT_UpgradeKind.Brake: return RCCPT_Strings.StatBrake;
                case RCCPT_UpgradeKind.Handling: return RCCPT_Strings.StatHandling;
                case RCCPT_UpgradeKind.Speed: return RCCPT_Strings.StatTopSpeed;
                default: return RCCPT_Strings.StatAcceleration;
            }
        }

        /// <summary>Torques in NM, top speed in KM/H, the traction helper (0-1) as a percentage.</summary>
        private static string FormatStat(RCCPT_UpgradeKind kind, float value)
        {
            switch (kind)
            {
                // The traction helper is stored as 0-1, so 0.1 shows as 10 with the percent unit.
                case RCCPT_UpgradeKind.Handling: return Mathf.RoundToInt(value * 100f) + " " + RCCPT_Strings.StatUnitPercent;
                case RCCPT_UpgradeKind.Speed: return Mathf.RoundToInt(value) + " " + RCCPT_Strings.StatUnitSpeed;
                default: return Mathf.RoundToInt(value) + " " + RCCPT_Strings.StatUnitTorque;
            }
        }

        /// <summary>
        /// With no theme, bars animate at speed 8. With animations turned off, they jump straight
        /// to their targets.
        /// </summary>
        private void Update()
        {
            RCCPT_Theme theme = Theme;
            bool animate = theme == null || theme.enableAnimations;
            float speed = theme != null ? theme.statBarSpeed : 8f;
            for (int i = 0; i < rows.Count; i++)
            {
                StatRow row = rows[i];
                if (row == null || row.solidFill == null) continue;
                row.solidFill.fillAmount = animate
                    ? RCCPT_UITween.Smooth(row.solidFill.fillAmount, row.targetFill, speed)
                    : row.targetFill;
            }
        }
    }
}
