/*
 * Defines which tuning controls the Tuning panel offers. There is an ordered list of slider rows,
 * each naming a float knob with a label and a range, two flags that show or hide the smoke and
 * headlight color knobs, and a shared set of preset swatches for those color knobs. The defaults
 * here only apply to newly created assets. Existing assets keep their serialized values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// TUNING panel layout: which RCCP tuning knobs get sliders (min/max + label) and which color
    /// knobs (smoke, headlights) get preset swatch chips.
    /// </summary>
    [CreateAssetMenu(fileName = "RCCPT_TuningCatalog", menuName = "ValvoLor Games/RCCP Tuner/Tuning Catalog", order = 17)]
    public class RCCPT_TuningCatalog : ScriptableObject
    {
        /// <summary>
        /// The defaults come in front/rear pairs. Camber runs asymmetrically from -10 to 5. The
        /// lower bound for travel follows RCCPT_CustomizerAdapter.MinSuspensionDistance instead of
        /// a literal, so changing that constant changes new defaults.
        /// </summary>
        [Tooltip("Sliders shown in the Tuning panel, top to bottom.")]
        public List<SliderRow> sliders = new List<SliderRow>
        {
            new SliderRow { kind = RCCPT_TuningFloatKind.FrontCamber, displayName = "Front Camber", min = -10f, max = 5f },
            new SliderRow { kind = RCCPT_TuningFloatKind.RearCamber, displayName = "Rear Camber", min = -10f, max = 5f },
            new SliderRow { kind = RCCPT_TuningFloatKind.FrontSuspensionTarget, displayName = "Front Ride Height", min = 0f, max = 1f },
            new SliderRow { kind = RCCPT_TuningFloatKind.RearSuspensionTarget, displayName = "Rear Ride Height", min = 0f, max = 1f },
            new SliderRow { kind = RCCPT_TuningFloatKind.FrontSuspensionDistance, displayName = "Front Suspension Travel", min = RCCPT_CustomizerAdapter.MinSuspensionDistance, max = 0.5f },
            new SliderRow { kind = RCCPT_TuningFloatKind.RearSuspensionDistance, displayName = "Rear Suspension Travel", min = RCCPT_CustomizerAdapter.MinSuspensionDistance, max = 0.5f },
            new SliderRow { kind = RCCPT_TuningFloatKind.FrontSpringForce, displayName = "Front Spring Force", min = 20000f, max = 100000f },
            new SliderRow { kind = RCCPT_TuningFloatKind.RearSpringForce, displayName = "Rear Spring Force", min = 20000f, max = 100000f },
            new SliderRow { kind = RCCPT_TuningFloatKind.FrontSpringDamper, displayName = "Front Damper", min = 1000f, max = 10000f },
            new SliderRow { kind = RCCPT_TuningFloatKind.RearSpringDamper, displayName = "Rear Damper", min = 1000f, max = 10000f },
        };

        /// <summary>
        /// When false, the smoke color knob is not shown, but colorPresets are still kept for the
        /// headlight knob.
        /// </summary>
        [Tooltip("Show the tire smoke color knob.")]
        public bool exposeSmokeColor = true;

        [Tooltip("Show the headlight color knob.")]
        public bool exposeHeadlightColor = true;

        /// <summary>
        /// Both color knobs share this one preset array. The three-argument Color constructor sets
        /// alpha to 1, so the custom orange and blue entries are opaque.
        /// </summary>
        [Tooltip("Preset swatches offered for the color knobs (alpha ignored — RCCP forces smoke alpha internally).")]
        public Color[] colorPresets = new Color[]
        {
            Color.white,
            Color.red,
            new Color(1f, 0.5f, 0f), // orange
            Color.yellow,
            Color.green,
            Color.cyan,
            new Color(0.4f, 0.4f, 1f), // blue
            Color.magenta
        };

        /// <summary>One authored slider — which knob, its display label, and its range.</summary>
        [System.Serializable]
        public class SliderRow
        {
            [Tooltip("Which RCCP tuning knob this slider drives.")]
            public RCCPT_TuningFloatKind kind;

            [Tooltip("Label shown next to the slider.")]
            public string displayName = "";

            /// <summary>
            /// Disabling a row keeps its kind, label and range for later.
            /// </summary>
            [Tooltip("Disabled rows are hidden without deleting their authoring.")]
            public bool enabled = true;

            /// <summary>
            /// A row built in code gets the range 0 to 1 by default. Nothing here checks that min
            /// is below max.
            /// </summary>
            public float min;
            public float max = 1f;
        }
    }
}
