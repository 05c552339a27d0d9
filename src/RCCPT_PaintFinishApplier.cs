/*
 * Reapplies a saved paint finish to a spawned vehicle. Start waits for the next fixed update and
 * one further frame, then Apply walks up to the car controller, reads its vehicle id, and looks up
 * the finish record for that id. The record comes from the running tuner controller's ownership
 * data when one exists, otherwise from a save backend chosen by the settings. An active record is
 * applied through a temporary customizer adapter that is unbound afterwards.
 */
using System.Collections;
using UnityEngine;

namespace QualeVo.RCCP.Tuner
{
    /// <summary>
    /// Restores a vehicle's saved paint finish (gloss + clearcoat) on a
    /// spawned instance. The finish is applied once, after a fixed update and
    /// one more frame, so it lands after the vehicle's own initialisation.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("ValvoLor Games/RCCP Tuner/RCCPT Paint Finish Applier")]
    public class RCCPT_PaintFinishApplier : MonoBehaviour
    {
        void Start() { StartCoroutine(ApplyWhenReady()); }

        IEnumerator ApplyWhenReady()
        {
            yield return new WaitForFixedUpdate();
            yield return null;
            Apply();
        }

        public void Apply()
        {
            // Searches parents including inactive ones, so the component may sit anywhere under
            // the car.
            RCCP_CarController car = GetComponentInParent<RCCP_CarController>(true);
            if (car == null) return;
            RCCPT_VehicleId id = car.GetComponentInChildren<RCCPT_VehicleId>(true);
            if (id == null) return;
            RCCPT_VehicleFinishRecord record = ReadRecord(id.Guid);
            // Nothing is applied without a record or when the record is flagged inactive; the
            // vehicle keeps its current finish.
            if (record == null || !record.active) return;
            RCCPT_CustomizerAdapter adapter = new RCCPT_CustomizerAdapter();
            adapter.Bind(car);
            if (adapter.IsValid) adapter.PreviewPaintFinish(record.metallic, record.smoothness, record.clearcoat);
            // Unbinding drops the adapter's reference to the car; Apply is public and can run
            // again later.
            adapter.Bind(null);
        }

        private static RCCPT_VehicleFinishRecord ReadRecord(string guid)
        {
            RCCPT_TunerController controller = RCCPT_TunerController.Instance;
            if (controller != null && controller.Ownership != null) return controller.Ownership.GetVehiclePaintFinish(guid);
            RCCPT_Settings settings = RCCPT_Settings.Instance;
            // The JSON file backend is used only when settings exist with the flag on; otherwise
            // the PlayerPrefs backend is read.
            IRCCPT_SaveBackend backend = settings != null && settings.useJsonFileBackend
                ? new RCCPT_JsonFileBackend(RCCPT_JsonFileBackend.DefaultFileName)
                : new RCCPT_PlayerPrefsBackend(RCCPT_PlayerPrefsBackend.DefaultKey);
            RCCPT_SaveData data = new RCCPT_SaveSystem(backend).Data;
            // Linear search where the first record with a matching id wins.
            for (int i = 0; i < data.vehicleFinishes.Count; i++)
                if (data.vehicleFinishes[i].vehicleId == guid) return data.vehicleFinishes[i];
            return null;
        }
    }
}
