/*
 * Shows the tuning panel only while the session's category is Tuning. While
 * `TuningUnlockedOrPending` is false, it shows a locked group whose button stages an unlock cart
 * entry through `session.Click`. Once that property is true, it builds slider and color-preset
 * rows from the tuning catalog a single time, then on every refresh writes the session's current
 * values back into the sliders without firing their change callbacks. Slider drags and swatch
 * clicks stage values through the session, and the reset button moves sliders to adapter defaults
 * through the same slider listeners. `Bind` must run before anything happens, and `OnDestroy`
 * unbinds.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace QualeVo.RCCP.Tuner
{

    /// <summary>
    /// The Tuning content panel — gated by a one-time garage unlock
    /// (`RCCPT_EconomyConfig.tuningUnlockPrice`): locked, the panel shows an unlock CTA
    /// that stages `RCCPT_CartSlot.TuningUnlock` into the cart;
    /// once owned — or staged — the sliders + color rows replace it.
    /// 
    /// All sliders mirror `RCCPT_TuningCatalog.sliders` (disabled rows are skipped;
    /// suspension-distance mins clamp to ≥0.05), every edit stages the value
    /// through `Session.SetPendingTuningFloat`. Color presets come from
    /// the catalog's `colorPresets`.
    /// 
    /// The reset button returns every slider to the vehicle's stock defaults.
    /// </summary>
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Tuning Panel")]
    public class RCCPT_TuningPanel : RCCPT_UIComponent
    {

        [Header("Wired by the canvas builder")]
        [Tooltip("Tuning content root (Tuning category only).")]
        public GameObject panelRoot;
        [Tooltip("Locked-state group: centered unlock CTA.")]
        public GameObject lockedGroup;
        [Tooltip("Locked-state hint text.")]
        public TMP_Text lockedHintText;
        [Tooltip("Stages the one-time tuning unlock into the cart.")]
        public Button unlockButton;
        [Tooltip("Unlock CTA label (shows the unlock price).")]
        public TMP_Text unlockButtonLabel;
        [Tooltip("Unlocked-state group: sliders + color rows.")]
        public GameObject unlockedGroup;
        [Tooltip("Disabled slider-row clone source.")]
        public GameObject sliderRowTemplate;
        [Tooltip("Parent for cloned slider rows.")]
        public Transform sliderContainer;
        [Tooltip("Disabled color-preset-row clone source.")]
        public GameObject colorRowTemplate;
        [Tooltip("Parent for cloned color rows.")]
        public Transform colorContainer;
        [Tooltip("Resets every tuning slider to the vehicle's stock values.")]
        public Button resetButton;

        /// <summary>
        /// Set only by `Bind`; while null the panel does nothing, and every callback checks it
        /// before staging.
        /// </summary>
        RCCPT_TunerSession session;
        /// <summary>
        /// A count above zero marks the slider build as done, and each row's name carries its kind,
        /// which `RefreshRowValues` and `ResetToStock` parse back.
        /// </summary>
        readonly List<GameObject> sliderRows = new List<GameObject>();
        readonly List<GameObject> colorRows = new List<GameObject>();

        #region Bind & state

        /// <summary>
        /// Unbinds any previous session first so a second `Bind` cannot double-subscribe. Passing
        /// null leaves the panel unbound. The final call applies the current category at once
        /// instead of waiting for the next category event.
        /// </summary>
        public void Bind(RCCPT_TunerSession target)
        {
            Unbind();
            session = target;
            if (session == null) return;

            session.OnCategoryChanged += HandleCategoryChanged;
            // Cart changes can stage or drop the unlock entry, so lock state is recomputed on each
            // one.
            session.Cart.OnChanged += RefreshLockState;
            HandleCategoryChanged(session.CurrentCategory);
        }

        void OnDestroy() => Unbind();

        void Unbind()
        {
            if (session != null)
            {
                session.OnCategoryChanged -= HandleCategoryChanged;
                session.Cart.OnChanged -= RefreshLockState;
            }
            session = null;
        }

        void HandleCategoryChanged(RCCPT_Category category)
        {
            // Any other category hides the panel; a missing `panelRoot` is tolerated and lock
            // state is not refreshed.
            bool tuning = category == RCCPT_Category.Tuning;
            if (panelRoot != null) panelRoot.SetActive(tuning);
            if (tuning) RefreshLockState();
        }

        void RefreshLockState()
        {
            // Cart events arrive whatever tab is showing, so they are ignored unless Tuning is
            // current.
            if (session == null || session.CurrentCategory != RCCPT_Category.Tuning) return;

            bool unlocked = session.TuningUnlockedOrPending;

            if (lockedGroup != null) lockedGroup.SetActive(!unlocked);
            if (unlockedGroup != null) unlockedGroup.SetActive(unlocked);

            if (!unlocked)
            {
                // The label shows the economy's effective price and falls back to 0 when no
                // economy config exists; `StageUnlock` puts the raw `tuningUnlockPrice` into the
                // entry.
                int price = Economy != null ? Economy.GetEffectivePrice(Economy.tuningUnlockPrice) : 0;
                if (lockedHintText != null) lockedHintText.text = RCCPT_Strings.TuningLockedHint;
                if (unlockButtonLabel != null)
                    unlockButtonLabel.text = string.Format(RCCPT_Strings.UnlockTuningFormat, FormatMoney(price));
                if (unlockButton != null)
                {
                    // This method runs on every cart change, so listeners are cleared first;
                    // without that, each refresh would add another `StageUnlock` and one click
                    // would stage several times.
                    unlockButton.onClick.RemoveAllListeners();
                    unlockButton.onClick.AddListener(StageUnlock);
                }
                return;
            }

            if (resetButton != null)
            {
                resetButton.onClick.RemoveAllListeners();
                resetButton.onClick.AddListener(ResetToStock);
            }

            // After the first build this returns at once, so the value refresh is what keeps
            // sliders in step with the session on later cart changes.
            BuildRowsOnce();
            RefreshRowValues();
        }

        void StageUnlock()
        {
            // Needs the economy config for the entry's price; without it the click is a no-op.
            if (session == null || Economy == null) return;
            session.Click(new RCCPT_CartEntry
            {
                slot = RCCPT_CartSlot.TuningUnlock,
                category = RCCPT_Category.Tuning,
                entryId = "unlock",
                displayName = "Tuning Unlock",
                price = Economy.tuningUnlockPrice,
                ownershipKey = RCCPT_OwnershipStore.TuningUnlockKey
            });
        }

        #endregion

        #region Build

        /// <summary>
        /// Clones slider rows + color preset rows once (from the catalog). No-op
        /// afterwards.
        /// </summary>
        void BuildRowsOnce()
        {
            // The catalog is looked up through the controller on each call. If it or the slider
            // template is missing, nothing is built and `sliderRows` stays empty, so the next
            // refresh tries again.
            RCCPT_CatalogSet catalogs = Controller != null ? Controller.Catalogs : null;
            RCCPT_TuningCatalog tuning = catalogs != null ? catalogs.tuning : null;
            if (tuning == null || sliderRowTemplate == null || sliderContainer == null) return;
            if (sliderRows.Count > 0) return;                                   // one-time build

            for (int i = 0; i < tuning.sliders.Count; i++)
            {
                RCCPT_TuningCatalog.SliderRow def = tuning.sliders[i];
                // Null or disabled definitions produce no row, so row order follows the catalog
                // but the row count can be smaller.
                if (def == null || !def.enabled) continue;

                GameObject row = Instantiate(sliderRowTemplate, sliderContainer);
                // The "Slider_" prefix is parsed back by `RefreshRowValues` and `ResetToStock`;
                // changing it here without changing them would make both skip every row.
                row.name = "Slider_" + def.kind;
                row.SetActive(true);

                TMP_Text label = row.transform.Find("Label") != null ? row.transform.Find("Label").GetComponent<TMP_Text>() : null;
                // An empty display name falls back to the enum name of the kind.
                if (label != null) label.text = string.IsNullOrEmpty(def.displayName) ? def.kind.ToString() : def.displayName;

                Slider slider = row.GetComponentInChildren<Slider>(true);
                if (slider != null)
                {
                    // suspension-distance clamp to >= 0.05
                    bool isSuspensionDistance = def.kind == RCCPT_TuningFloatKind.FrontSuspensionDistance
                                 || def.kind == RCCPT_TuningFloatKind.RearSuspensionDistance;
                    // Uses the larger of the adapter constant and the catalog min: a catalog min
                    // of 0 becomes the constant, while a catalog min above the constant is kept.
                    slider.minValue = isSuspensionDistance ? Mathf.Max(RCCPT_CustomizerAdapter.MinSuspensionDistance, def.min) : def.min;
                    slider.maxValue = def.max;

                    // Copied into locals so each row's closure keeps its own kind and readout.
                    RCCPT_TuningFloatKind kind = def.kind;
                    TMP_Text valueText = row.transform.Find("Value") != null ? row.transform.Find("Value").GetComponent<TMP_Text>() : null;

                    slider.onValueChanged.RemoveAllListeners();
                    // Runs on user drags and on direct `slider.value` writes such as
                    // `ResetToStock`, but not on `SetValueWithoutNotify`.
                    slider.onValueChanged.AddListener(value =>
                    {
                        if (session != null) session.SetPendingTuningFloat(kind, value);
                        if (valueText != null) valueText.text = FormatTuningValue(kind, value);
                    });
                }

                sliderRows.Add(row);
            }

            // Color rows have their own guard, but they are only reached on the pass that also
            // builds the sliders.
            if (colorRowTemplate != null && colorContainer != null && colorRows.Count == 0)
            {
                if (tuning.exposeSmokeColor)
                    BuildColorRow("TIRE SMOKE", RCCPT_TuningColorKind.SmokeColor, tuning.colorPresets);
                if (tuning.exposeHeadlightColor)
                    BuildColorRow("HEADLIGHTS", RCCPT_TuningColorKind.HeadlightColor, tuning.colorPresets);
            }
        }

        /// <summary>Clones one color row; each swatch (template = first child) stages the preset through the session.</summary>
        void BuildColorRow(string label, RCCPT_TuningColorKind kind, Color[] presets)
        {
            GameObject row = Instantiate(colorRowTemplate, colorContainer);
            row.name = "Colors_" + kind;
            row.SetActive(true);

            TMP_Text labelText = row.transform.Find("Label") != null ? row.transform.Find("Label").GetComponent<TMP_Text>() : null;
            if (labelText != null) labelText.text = label;

            Transform swatchRoot = row.transform.Find("Swatches");
            // Without a "Swatches" child that has at least one child, the row keeps its label,
            // gets no swatches, and is not added to `colorRows`.
            if (swatchRoot == null || swatchRoot.childCount == 0) return;

            Transform template = swatchRoot.GetChild(0);
            if (presets == null) return;

            // The first child is hidden and used only as the clone source, so each preset's swatch
            // is appended after it in preset order.
            template.gameObject.SetActive(false);
            for (int i = 0; i < presets.Length; i++)
            {
                GameObject swatch = Instantiate(template.gameObject, swatchRoot);
                swatch.SetActive(true);
                Image chip = swatch.GetComponent<Image>();
                // The chip is drawn fully opaque, but `captured` keeps the preset's own alpha, so
                // the staged color can differ in alpha from what the chip shows.
                if (chip != null) { Color c = presets[i]; c.a = 1f; chip.color = c; }
                Button button = swatch.GetComponent<Button>();
                Color captured = presets[i];
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() =>
                    {
                        if (session != null) session.SetPendingTuningColor(kind, captured);
                    });
                }
            }

            colorRows.Add(row);
        }

        void RefreshRowValues()
        {
            for (int i = 0; i < sliderRows.Count; i++)
            {
                if (sliderRows[i] == null) continue;
                Slider slider = sliderRows[i].GetComponentInChildren<Slider>(true);
                if (slider == null) continue;

                // kind lives on the row object name ("Slider_FrontCamber") — set at build
                if (!Enum.TryParse(sliderRows[i].name.Substring("Slider_".Length), out RCCPT_TuningFloatKind kind)) continue;

                // `SetValueWithoutNotify` skips the listener so a refresh does not write values
                // back into the session. The readout uses `slider.value`, which the slider clamps
                // to its range, so a session value below the min shows the min.
                slider.SetValueWithoutNotify(session.GetTuningFloat(kind));
                TMP_Text valueText = sliderRows[i].transform.Find("Value") != null ? sliderRows[i].transform.Find("Value").GetComponent<TMP_Text>() : null;
                if (valueText != null) valueText.text = FormatTuningValue(kind, slider.value);
            }
        }

        /// <summary>
        /// Examples: camber -1.24 gives "-1.2°", a suspension target of 0.5 gives "50%", a distance
        /// of 0.2 gives "0.20 m", and other kinds are rounded to whole numbers with "N0" group
        /// separators for the current culture.
        /// </summary>
        static string FormatTuningValue(RCCPT_TuningFloatKind kind, float value)
        {
            switch (kind)
            {
                case RCCPT_TuningFloatKind.FrontCamber:
                case RCCPT_TuningFloatKind.RearCamber:
                    return value.ToString("0.0") + "°";
                case RCCPT_TuningFloatKind.FrontSuspensionTarget:
                case RCCPT_TuningFloatKind.RearSuspensionTarget:
                    return Mathf.RoundToInt(value * 100f) + "%";
                case RCCPT_TuningFloatKind.FrontSuspensionDistance:
                case RCCPT_TuningFloatKind.RearSuspensionDistance:
                    return value.ToString("0.00") + " m";
                default:
                    return Mathf.RoundToInt(value).ToString("N0");
            }
        }

        /// <summary>
        /// Writes `slider.value` rather than `SetValueWithoutNotify`, so each slider's listener
        /// stages the default through `SetPendingTuningFloat`. The default is clamped into the
        /// slider's range, so a suspension distance default below the raised min is staged as that
        /// min.
        /// </summary>
        void ResetToStock()
        {
            // Defaults come from the controller's adapter, so without it the reset is a no-op.
            if (session == null || Controller == null || Controller.Adapter == null) return;
            for (int i = 0; i < sliderRows.Count; i++)
            {
                if (sliderRows[i] == null) continue;
                Slider slider = sliderRows[i].GetComponentInChildren<Slider>(true);
                if (slider == null) continue;
                if (!Enum.TryParse(sliderRows[i].name.Substring("Slider_".Length), out RCCPT_TuningFloatKind kind)) continue;

                float defaultValue = Controller.Adapter.GetTuningFloatDefault(kind);
                slider.value = Mathf.Clamp(defaultValue, slider.minValue, slider.maxValue);
            }
        }

        #endregion
    }
}
