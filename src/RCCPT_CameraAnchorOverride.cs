using UnityEngine;
using System.Collections.Generic;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Optional per-vehicle camera focus points. Drop this component on the
    /// vehicle or any of its children and assign a focus Transform per
    /// ShotKind — the garage camera then frames that point instead of the
    /// auto-computed anchor. Vehicles without any override keep the automatic
    /// maths, so this is purely opt-in.
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Camera Anchor Override")]
    public class RCCPT_CameraAnchorOverride : MonoBehaviour
    {
        [System.Serializable]
        public class Row
        {
            [Tooltip("Shot kind this override applies to.")]
            public RCCPT_ShotKind kind;

            [Tooltip("Transform the camera frames instead of the auto-computed anchor.")]
            public Transform focus;
        }

        [Tooltip("Per-shot-kind focus overrides — a row here wins over the auto-computed anchor.")]
        public List<Row> overrides = new List<Row>();

        /// <summary>The authored focus transform for a shot kind, or null.</summary>
        public Transform GetOverride(RCCPT_ShotKind kind)
        {
            for (int i = 0; i < overrides.Count; i++)
            {
                Row row = overrides[i];
                // Rows with a null focus are skipped, so a later row for the same kind can still
                // apply. Otherwise the first match wins.
                if (row != null && row.kind == kind && row.focus != null) return row.focus;
            }
            return null;
        }
    }
}
