// Stand-in for the vehicle package (RCCP_* types): a small working replacement written from the
// project's calls, not the package itself.
// This file covers RCCP_Customizer, which finds its managers under itself, keeps the car's loadout
// (read from PlayerPrefs[saveFileName] as JSON, written back by Save, dropped by Delete) and applies
// it to the car, and RCCP_CustomizerPart, the base of the managers and parts, which makes sure the
// customizer has captured the car's stock state and applied its loadout before any change.
using UnityEngine;

/// <summary>
/// A car's customizer. Put it on the car (or under it) with its managers on it or under it. When it
/// wakes — or at the first call, whichever comes first — it captures the car's stock state (paint colours,
/// wheel models and radii, upgrade baselines, tuning values), reads the loadout saved under
/// <see cref="saveFileName"/> (the car's name when empty) and applies it. Should saveFileName change
/// later, the loadout is read again under the new key and applied.
/// </summary>
public class RCCP_Customizer : MonoBehaviour
{
    /// <summary>PlayerPrefs key of the saved loadout; empty means the car's name.</summary>
    public string saveFileName = "";
    /// <summary>Whether each saving apply also writes the loadout to PlayerPrefs.</summary>
    public bool autoSave = true;

    private RCCP_CustomizationLoadout loadout;
    private string loadedKey;
    private bool stockCaptured;

    public RCCP_CarController CarController { get { return GetComponentInParent<RCCP_CarController>(true); } }

    public RCCP_VehicleUpgrade_PaintManager PaintManager { get { EnsureInitialized(); return GetComponentInChildren<RCCP_VehicleUpgrade_PaintManager>(true); } }
    public RCCP_VehicleUpgrade_WheelManager WheelManager { get { EnsureInitialized(); return GetComponentInChildren<RCCP_VehicleUpgrade_WheelManager>(true); } }
    public RCCP_VehicleUpgrade_UpgradeManager UpgradeManager { get { EnsureInitialized(); return GetComponentInChildren<RCCP_VehicleUpgrade_UpgradeManager>(true); } }
    public RCCP_VehicleUpgrade_SpoilerManager SpoilerManager { get { EnsureInitialized(); return GetComponentInChildren<RCCP_VehicleUpgrade_SpoilerManager>(true); } }
    public RCCP_VehicleUpgrade_SirenManager SirenManager { get { EnsureInitialized(); return GetComponentInChildren<RCCP_VehicleUpgrade_SirenManager>(true); } }
    public RCCP_VehicleUpgrade_DecalManager DecalManager { get { EnsureInitialized(); return GetComponentInChildren<RCCP_VehicleUpgrade_DecalManager>(true); } }
    public RCCP_VehicleUpgrade_NeonManager NeonManager { get { EnsureInitialized(); return GetComponentInChildren<RCCP_VehicleUpgrade_NeonManager>(true); } }
    public RCCP_VehicleUpgrade_CustomizationManager CustomizationManager { get { EnsureInitialized(); return GetComponentInChildren<RCCP_VehicleUpgrade_CustomizationManager>(true); } }

    private void Awake()
    {
        EnsureInitialized();
    }

    /// <summary>The car's loadout (the same object until Delete or a change of key).</summary>
    public RCCP_CustomizationLoadout GetLoadout()
    {
        EnsureInitialized();
        return loadout;
    }

    /// <summary>Writes the loadout, with the live tuning values, to PlayerPrefs under the save key.</summary>
    public void Save()
    {
        EnsureInitialized();
        RCCP_VehicleUpgrade_CustomizationManager customization = GetComponentInChildren<RCCP_VehicleUpgrade_CustomizationManager>(true);
        if (customization != null && customization.customizationData != null)
            loadout.customizationData = customization.customizationData.Copy();
        PlayerPrefs.SetString(loadedKey, JsonUtility.ToJson(loadout));
        PlayerPrefs.Save();
    }

    /// <summary>Drops the saved loadout, starts a fresh one and puts the car back to stock.</summary>
    public void Delete()
    {
        EnsureInitialized();
        PlayerPrefs.DeleteKey(loadedKey);
        PlayerPrefs.Save();
        loadout = new RCCP_CustomizationLoadout();
        ApplyLoadout(loadout);
    }

    private string SaveKey
    {
        get
        {
            if (!string.IsNullOrEmpty(saveFileName)) return saveFileName;
            RCCP_CarController car = CarController;
            return car != null ? car.transform.name : name;
        }
    }

    /// <summary>
    /// Captures the stock state once, then (re)reads and applies the loadout whenever the save key
    /// differs from the one it was read under. Safe to call at any time, also re-entrantly.
    /// </summary>
    internal void EnsureInitialized()
    {
        string key = SaveKey;
        if (loadout != null && key == loadedKey) return;

        // Marked first, so the applies below (which come back here) return at once.
        loadedKey = key;
        loadout = ReadLoadout(key);

        if (!stockCaptured)
        {
            stockCaptured = true;
            foreach (RCCP_CustomizerPart part in GetComponentsInChildren<RCCP_CustomizerPart>(true))
                part.CaptureDefaults();
        }

        ApplyLoadout(loadout);
    }

    /// <summary>Records one manager's state in the loadout; saves when autoSave is on.</summary>
    internal void Record(MonoBehaviour manager)
    {
        EnsureInitialized();
        loadout.UpdateLoadout(manager);
        if (autoSave) Save();
    }

    private static RCCP_CustomizationLoadout ReadLoadout(string key)
    {
        RCCP_CustomizationLoadout read = null;
        if (PlayerPrefs.HasKey(key))
        {
            try { read = JsonUtility.FromJson<RCCP_CustomizationLoadout>(PlayerPrefs.GetString(key)); }
            catch (System.Exception e) { Debug.LogWarning("[RCCP] Saved loadout '" + key + "' could not be read: " + e.Message); }
        }
        if (read == null) read = new RCCP_CustomizationLoadout();
        if (read.customizationData == null) read.customizationData = new RCCP_CustomizationData();
        return read;
    }

    /// <summary>Shows a loadout on the car without recording or saving anything.</summary>
    private void ApplyLoadout(RCCP_CustomizationLoadout l)
    {
        bool painted = l.paint.a > 0.01f;

        RCCP_VehicleUpgrade_PaintManager paint = GetComponentInChildren<RCCP_VehicleUpgrade_PaintManager>(true);
        if (paint != null)
        {
            if (painted) paint.PaintWithoutSave(l.paint);
            else paint.Restore();
        }

        RCCP_VehicleUpgrade_WheelManager wheels = GetComponentInChildren<RCCP_VehicleUpgrade_WheelManager>(true);
        if (wheels != null) wheels.UpdateWheelWithoutSave(l.wheel);

        RCCP_VehicleUpgrade_SpoilerManager spoilers = GetComponentInChildren<RCCP_VehicleUpgrade_SpoilerManager>(true);
        if (spoilers != null)
        {
            spoilers.UpgradeWithoutSave(l.spoiler);
            if (spoilers.spoilerIndex >= 0 && spoilers.paintSpoilers && painted)
                spoilers.Paint(l.paint);
        }

        RCCP_VehicleUpgrade_SirenManager sirens = GetComponentInChildren<RCCP_VehicleUpgrade_SirenManager>(true);
        if (sirens != null) sirens.UpgradeWithoutSave(l.siren);

        RCCP_VehicleUpgrade_DecalManager decals = GetComponentInChildren<RCCP_VehicleUpgrade_DecalManager>(true);
        if (decals != null)
        {
            decals.UpgradeWithoutSave(0, decals.DecalAt(l.decalIndexFront));
            decals.UpgradeWithoutSave(1, decals.DecalAt(l.decalIndexBack));
            decals.UpgradeWithoutSave(2, decals.DecalAt(l.decalIndexLeft));
            decals.UpgradeWithoutSave(3, decals.DecalAt(l.decalIndexRight));
        }

        RCCP_VehicleUpgrade_NeonManager neons = GetComponentInChildren<RCCP_VehicleUpgrade_NeonManager>(true);
        if (neons != null)
        {
            Material neon = neons.NeonAt(l.neonIndex);
            if (neon != null) neons.UpgradeWithoutSave(neon);
            else neons.DisableAll();
        }

        RCCP_VehicleUpgrade_UpgradeManager upgrades = GetComponentInChildren<RCCP_VehicleUpgrade_UpgradeManager>(true);
        if (upgrades != null)
        {
            upgrades.UpgradeEngineWithoutSave(l.engineLevel);
            upgrades.UpgradeBrakeWithoutSave(l.brakeLevel);
            upgrades.UpgradeHandlingWithoutSave(l.handlingLevel);
            upgrades.UpgradeSpeedWithoutSave(l.speedLevel);
        }

        RCCP_VehicleUpgrade_CustomizationManager customization = GetComponentInChildren<RCCP_VehicleUpgrade_CustomizationManager>(true);
        if (customization != null)
        {
            // A loadout without tuning values puts the captured stock values back.
            RCCP_CustomizationData data = l.customizationData != null && l.customizationData.initialized
                ? l.customizationData
                : customization.customizationDataDefault;
            customization.ApplyWithoutSave(data);
        }
    }
}

/// <summary>
/// Base of the customizer's managers and parts: finds its customizer and car, captures the stock
/// state it needs once, and records its state in the loadout after a saving apply.
/// </summary>
public abstract class RCCP_CustomizerPart : MonoBehaviour
{
    private bool defaultsCaptured;

    internal RCCP_Customizer OwnerCustomizer { get { return GetComponentInParent<RCCP_Customizer>(true); } }

    internal RCCP_CarController OwnerCar
    {
        get
        {
            RCCP_Customizer customizer = OwnerCustomizer;
            RCCP_CarController car = customizer != null ? customizer.CarController : null;
            return car != null ? car : GetComponentInParent<RCCP_CarController>(true);
        }
    }

    /// <summary>Captures this part's stock state once.</summary>
    internal void CaptureDefaults()
    {
        if (defaultsCaptured) return;
        defaultsCaptured = true;
        OnCaptureDefaults();
    }

    protected virtual void OnCaptureDefaults() { }

    /// <summary>Run before any change: the customizer is initialised and the stock state captured.</summary>
    protected void Prepare()
    {
        RCCP_Customizer customizer = OwnerCustomizer;
        if (customizer != null) customizer.EnsureInitialized();
        CaptureDefaults();
    }

    /// <summary>Records this manager's state in the loadout (saving when autoSave is on).</summary>
    protected void Record()
    {
        RCCP_Customizer customizer = OwnerCustomizer;
        if (customizer != null) customizer.Record(this);
    }
}
