// Stand-in for the vehicle package (RCCP_* types): a small working replacement written from the
// project's calls, not the package itself.
// This file covers the customizer's managers: paint, wheels, upgrades, spoilers, sirens, decals,
// neons and tuning (RCCP_VehicleUpgrade_*Manager). Each saving apply changes the car and records the
// manager's state in the loadout (saving when the customizer's autoSave is on); each *WithoutSave
// apply changes the car only; DisableAll hides every item and sets the index to -1.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paint: every painter in <see cref="paints"/> (the painters under this manager when left empty)
/// gets the colour on its renderer's "(Instance)" material. <see cref="color"/> is the paint shown,
/// alpha 0 when the car shows its original colours.
/// </summary>
public class RCCP_VehicleUpgrade_PaintManager : RCCP_CustomizerPart
{
    public RCCP_VehicleUpgrade_Paint[] paints;
    public Color color = new Color(1f, 1f, 1f, 0f);

    protected override void OnCaptureDefaults()
    {
        if (paints == null || paints.Length == 0) paints = GetComponentsInChildren<RCCP_VehicleUpgrade_Paint>(true);
        foreach (RCCP_VehicleUpgrade_Paint painter in paints)
            if (painter != null) painter.CaptureDefaults();
    }

    public void Paint(Color newColor)
    {
        PaintWithoutSave(newColor);
        Record();
    }

    public void PaintWithoutSave(Color newColor)
    {
        Prepare();
        color = newColor;
        foreach (RCCP_VehicleUpgrade_Paint painter in paints)
            if (painter != null) painter.UpdatePaint(newColor);
    }

    /// <summary>Brings back every painter's original colour.</summary>
    public void Restore()
    {
        Prepare();
        color = new Color(1f, 1f, 1f, 0f);
        foreach (RCCP_VehicleUpgrade_Paint painter in paints)
            if (painter != null) painter.Restore();
    }
}

/// <summary>
/// Wheels: <see cref="wheelIndex"/> is the wheel set shown, an index into
/// RCCP_ChangableWheels.Instance.wheels, or -1 for the stock wheels.
/// </summary>
public class RCCP_VehicleUpgrade_WheelManager : RCCP_CustomizerPart
{
    public int wheelIndex = -1;

    protected override void OnCaptureDefaults()
    {
        RCCP_CarController car = OwnerCar;
        if (car == null) return;
        foreach (RCCP_WheelCollider wheel in car.AllWheelColliders)
            wheel.CaptureStock();
    }

    public void UpdateWheel(int index)
    {
        UpdateWheelWithoutSave(index);
        Record();
    }

    /// <summary>Swaps every wheel to set <paramref name="index"/>; -1 (or an unknown set) is stock.</summary>
    public void UpdateWheelWithoutSave(int index)
    {
        Prepare();
        RCCP_ChangableWheels sets = RCCP_ChangableWheels.Instance;
        RCCP_ChangableWheels.ChangableWheel set = null;
        if (index >= 0 && sets != null && sets.wheels != null && index < sets.wheels.Length)
            set = sets.wheels[index];

        RCCP_CarController car = OwnerCar;
        if (car != null)
        {
            foreach (RCCP_WheelCollider wheel in car.AllWheelColliders)
            {
                if (set != null) wheel.ApplyWheelSet(set.model, set.radius);
                else wheel.RestoreStockWheel();
            }
        }
        wheelIndex = set != null ? index : -1;
    }
}

/// <summary>
/// Upgrades: the engine, brake, handling and speed components under this manager, levels 0–5.
/// </summary>
public class RCCP_VehicleUpgrade_UpgradeManager : RCCP_CustomizerPart
{
    public RCCP_VehicleUpgrade_Engine Engine { get { return GetComponentInChildren<RCCP_VehicleUpgrade_Engine>(true); } }
    public RCCP_VehicleUpgrade_Brake Brake { get { return GetComponentInChildren<RCCP_VehicleUpgrade_Brake>(true); } }
    public RCCP_VehicleUpgrade_Handling Handling { get { return GetComponentInChildren<RCCP_VehicleUpgrade_Handling>(true); } }
    public RCCP_VehicleUpgrade_Speed Speed { get { return GetComponentInChildren<RCCP_VehicleUpgrade_Speed>(true); } }

    public void UpgradeEngine(int level) { UpgradeEngineWithoutSave(level); Record(); }
    public void UpgradeBrake(int level) { UpgradeBrakeWithoutSave(level); Record(); }
    public void UpgradeHandling(int level) { UpgradeHandlingWithoutSave(level); Record(); }
    public void UpgradeSpeed(int level) { UpgradeSpeedWithoutSave(level); Record(); }

    public void UpgradeEngineWithoutSave(int level)
    {
        Prepare();
        RCCP_VehicleUpgrade_Engine part = Engine;
        if (part == null) return;
        part.EngineLevel = level;
        part.UpdateStats();
    }

    public void UpgradeBrakeWithoutSave(int level)
    {
        Prepare();
        RCCP_VehicleUpgrade_Brake part = Brake;
        if (part == null) return;
        part.BrakeLevel = level;
        part.UpdateStats();
    }

    public void UpgradeHandlingWithoutSave(int level)
    {
        Prepare();
        RCCP_VehicleUpgrade_Handling part = Handling;
        if (part == null) return;
        part.HandlingLevel = level;
        part.UpdateStats();
    }

    public void UpgradeSpeedWithoutSave(int level)
    {
        Prepare();
        RCCP_VehicleUpgrade_Speed part = Speed;
        if (part == null) return;
        part.SpeedLevel = level;
        part.UpdateStats();
    }
}

/// <summary>
/// Spoilers: at most one of <see cref="spoilers"/> (those under this manager when left empty) is
/// active; <see cref="spoilerIndex"/> is that one, or -1 for none.
/// </summary>
public class RCCP_VehicleUpgrade_SpoilerManager : RCCP_CustomizerPart
{
    public RCCP_VehicleUpgrade_Spoiler[] spoilers;
    public int spoilerIndex = -1;
    /// <summary>Whether a mounted spoiler takes the body paint.</summary>
    public bool paintSpoilers = true;

    protected override void OnCaptureDefaults()
    {
        if (spoilers == null || spoilers.Length == 0) spoilers = GetComponentsInChildren<RCCP_VehicleUpgrade_Spoiler>(true);
    }

    public void Upgrade(int index)
    {
        UpgradeWithoutSave(index);
        Record();
    }

    /// <summary>Shows spoiler <paramref name="index"/> only; an index out of range shows none.</summary>
    public void UpgradeWithoutSave(int index)
    {
        Prepare();
        if (index < 0 || index >= spoilers.Length || spoilers[index] == null)
        {
            DisableAll();
            return;
        }
        for (int i = 0; i < spoilers.Length; i++)
            if (spoilers[i] != null) spoilers[i].gameObject.SetActive(i == index);
        spoilerIndex = index;
    }

    public void DisableAll()
    {
        Prepare();
        foreach (RCCP_VehicleUpgrade_Spoiler spoiler in spoilers)
            if (spoiler != null) spoiler.gameObject.SetActive(false);
        spoilerIndex = -1;
    }

    /// <summary>Paints the mounted spoiler, if any.</summary>
    public void Paint(Color newColor)
    {
        Prepare();
        if (spoilerIndex >= 0 && spoilerIndex < spoilers.Length && spoilers[spoilerIndex] != null)
            spoilers[spoilerIndex].UpdatePaint(newColor);
    }
}

/// <summary>
/// Sirens: at most one of <see cref="sirens"/> (those under this manager when left empty) is active;
/// <see cref="sirenIndex"/> is that one, or -1 for none.
/// </summary>
public class RCCP_VehicleUpgrade_SirenManager : RCCP_CustomizerPart
{
    public RCCP_VehicleUpgrade_Siren[] sirens;
    public int sirenIndex = -1;

    protected override void OnCaptureDefaults()
    {
        if (sirens == null || sirens.Length == 0) sirens = GetComponentsInChildren<RCCP_VehicleUpgrade_Siren>(true);
    }

    public void Upgrade(int index)
    {
        UpgradeWithoutSave(index);
        Record();
    }

    public void UpgradeWithoutSave(int index)
    {
        Prepare();
        if (index < 0 || index >= sirens.Length || sirens[index] == null)
        {
            DisableAll();
            return;
        }
        for (int i = 0; i < sirens.Length; i++)
            if (sirens[i] != null) sirens[i].gameObject.SetActive(i == index);
        sirenIndex = index;
    }

    public void DisableAll()
    {
        Prepare();
        foreach (RCCP_VehicleUpgrade_Siren siren in sirens)
            if (siren != null) siren.gameObject.SetActive(false);
        sirenIndex = -1;
    }
}

/// <summary>
/// Decals: one material per location (0 front, 1 back, 2 left, 3 right) on that location's renderer.
/// A location without a decal shows <see cref="decal_Null"/>; its index is -1. The recorded index
/// of a decal is its position in <see cref="decals"/>.
/// </summary>
public class RCCP_VehicleUpgrade_DecalManager : RCCP_CustomizerPart
{
    public Material[] decals = new Material[0];
    /// <summary>The "no decal" material.</summary>
    public Material decal_Null;

    public MeshRenderer decalRendererFront;
    public MeshRenderer decalRendererBack;
    public MeshRenderer decalRendererLeft;
    public MeshRenderer decalRendererRight;

    public int decalIndexFront = -1;
    public int decalIndexBack = -1;
    public int decalIndexLeft = -1;
    public int decalIndexRight = -1;

    public void Upgrade(int location, Material material)
    {
        UpgradeWithoutSave(location, material);
        Record();
    }

    public void UpgradeWithoutSave(int location, Material material)
    {
        Prepare();
        if (material == null) material = decal_Null;
        int index = material != null && decals != null ? Array.IndexOf(decals, material) : -1;
        MeshRenderer target;
        switch (location)
        {
            case 0: target = decalRendererFront; decalIndexFront = index; break;
            case 1: target = decalRendererBack; decalIndexBack = index; break;
            case 2: target = decalRendererLeft; decalIndexLeft = index; break;
            case 3: target = decalRendererRight; decalIndexRight = index; break;
            default: return;
        }
        if (target != null) target.sharedMaterial = material;
    }

    internal Material DecalAt(int index)
    {
        return decals != null && index >= 0 && index < decals.Length ? decals[index] : null;
    }
}

/// <summary>
/// Neons: one material of <see cref="neons"/> on <see cref="neonRenderer"/>, whose GameObject is
/// shown, or none (hidden). <see cref="index"/> is the material's position in neons, -1 for none.
/// </summary>
public class RCCP_VehicleUpgrade_NeonManager : RCCP_CustomizerPart
{
    public Material[] neons = new Material[0];
    public MeshRenderer neonRenderer;
    public int index = -1;

    public void Upgrade(Material material)
    {
        UpgradeWithoutSave(material);
        Record();
    }

    public void UpgradeWithoutSave(Material material)
    {
        Prepare();
        if (material == null)
        {
            DisableAll();
            return;
        }
        index = neons != null ? Array.IndexOf(neons, material) : -1;
        if (neonRenderer != null)
        {
            neonRenderer.sharedMaterial = material;
            SetNeonShown(true);
        }
    }

    public void DisableAll()
    {
        Prepare();
        SetNeonShown(false);
        index = -1;
    }

    internal Material NeonAt(int i)
    {
        return neons != null && i >= 0 && i < neons.Length ? neons[i] : null;
    }

    private void SetNeonShown(bool shown)
    {
        if (neonRenderer == null) return;
        GameObject neonObject = neonRenderer.gameObject;
        // A neon renderer on the manager's or the car's own object is cleared rather than hidden.
        RCCP_CarController car = OwnerCar;
        if (neonObject == gameObject || (car != null && neonObject == car.gameObject) || transform.IsChildOf(neonObject.transform))
        {
            if (!shown) neonRenderer.sharedMaterial = null;
            return;
        }
        if (neonObject.activeSelf != shown) neonObject.SetActive(shown);
    }
}

/// <summary>
/// Tuning: <see cref="customizationData"/> holds the live values, written by the setters together
/// with the wheels (front = the front axle's wheels, rear = every other axle's) and the
/// <see cref="headlights"/>; <see cref="customizationDataDefault"/> is what the car had at start.
/// Smoke colour has nothing to show in this stand-in and is only kept in the data.
/// </summary>
public class RCCP_VehicleUpgrade_CustomizationManager : RCCP_CustomizerPart
{
    public RCCP_CustomizationData customizationData = new RCCP_CustomizationData();
    public RCCP_CustomizationData customizationDataDefault = new RCCP_CustomizationData();
    /// <summary>Lights that take the headlight colour.</summary>
    public Light[] headlights = new Light[0];

    protected override void OnCaptureDefaults()
    {
        RCCP_CustomizationData d = new RCCP_CustomizationData();
        RCCP_CarController car = OwnerCar;
        if (car != null)
        {
            ReadWheels(car.FrontWheels(), ref d.cambersFront, ref d.suspensionTargetFront, ref d.suspensionDistanceFront,
                ref d.suspensionSpringForceFront, ref d.suspensionDamperFront);
            ReadWheels(car.RearWheels(), ref d.cambersRear, ref d.suspensionTargetRear, ref d.suspensionDistanceRear,
                ref d.suspensionSpringForceRear, ref d.suspensionDamperRear);
        }
        if (headlights != null)
        {
            foreach (Light light in headlights)
            {
                if (light == null) continue;
                d.headlightColor = light.color;
                break;
            }
        }
        d.initialized = true;
        customizationDataDefault = d;
        customizationData = d.Copy();
    }

    private static void ReadWheels(List<RCCP_WheelCollider> wheels, ref float camber, ref float target, ref float distance, ref float spring, ref float damper)
    {
        foreach (RCCP_WheelCollider wheel in wheels)
        {
            WheelCollider wc = wheel.WheelCollider;
            if (wc == null) continue;
            camber = wheel.camber;
            JointSpring s = wc.suspensionSpring;
            target = s.targetPosition;
            distance = wc.suspensionDistance;
            spring = s.spring;
            damper = s.damper;
            return;
        }
    }

    public void SetFrontCambers(float camber) { Prepare(); Data().cambersFront = camber; SetCamber(Wheels(true), camber); }
    public void SetRearCambers(float camber) { Prepare(); Data().cambersRear = camber; SetCamber(Wheels(false), camber); }

    public void SetFrontSuspensionsTargetPos(float target) { Prepare(); Data().suspensionTargetFront = target; SetSpring(Wheels(true), s => { s.targetPosition = target; return s; }); }
    public void SetRearSuspensionsTargetPos(float target) { Prepare(); Data().suspensionTargetRear = target; SetSpring(Wheels(false), s => { s.targetPosition = target; return s; }); }

    public void SetFrontSuspensionsDistances(float distance) { Prepare(); Data().suspensionDistanceFront = distance; SetDistance(Wheels(true), distance); }
    public void SetRearSuspensionsDistances(float distance) { Prepare(); Data().suspensionDistanceRear = distance; SetDistance(Wheels(false), distance); }

    public void SetFrontSuspensionsSpringForce(float force) { Prepare(); Data().suspensionSpringForceFront = force; SetSpring(Wheels(true), s => { s.spring = force; return s; }); }
    public void SetRearSuspensionsSpringForce(float force) { Prepare(); Data().suspensionSpringForceRear = force; SetSpring(Wheels(false), s => { s.spring = force; return s; }); }

    public void SetFrontSuspensionsSpringDamper(float damper) { Prepare(); Data().suspensionDamperFront = damper; SetSpring(Wheels(true), s => { s.damper = damper; return s; }); }
    public void SetRearSuspensionsSpringDamper(float damper) { Prepare(); Data().suspensionDamperRear = damper; SetSpring(Wheels(false), s => { s.damper = damper; return s; }); }

    public void SetSmokeColor(Color smokeColor) { Prepare(); Data().wheelSmokeColor = smokeColor; }

    public void SetHeadlightsColor(Color headlightColor)
    {
        Prepare();
        Data().headlightColor = headlightColor;
        if (headlights == null) return;
        foreach (Light light in headlights)
            if (light != null) light.color = headlightColor;
    }

    /// <summary>Shows a full set of tuning values on the car (no recording, no saving).</summary>
    internal void ApplyWithoutSave(RCCP_CustomizationData data)
    {
        if (data == null) return;
        RCCP_CustomizationData d = data.Copy();
        SetFrontCambers(d.cambersFront);
        SetRearCambers(d.cambersRear);
        SetFrontSuspensionsTargetPos(d.suspensionTargetFront);
        SetRearSuspensionsTargetPos(d.suspensionTargetRear);
        SetFrontSuspensionsDistances(d.suspensionDistanceFront);
        SetRearSuspensionsDistances(d.suspensionDistanceRear);
        SetFrontSuspensionsSpringForce(d.suspensionSpringForceFront);
        SetRearSuspensionsSpringForce(d.suspensionSpringForceRear);
        SetFrontSuspensionsSpringDamper(d.suspensionDamperFront);
        SetRearSuspensionsSpringDamper(d.suspensionDamperRear);
        SetSmokeColor(d.wheelSmokeColor);
        SetHeadlightsColor(d.headlightColor);
    }

    private RCCP_CustomizationData Data()
    {
        if (customizationData == null) customizationData = customizationDataDefault != null ? customizationDataDefault.Copy() : new RCCP_CustomizationData();
        customizationData.initialized = true;
        return customizationData;
    }

    private List<RCCP_WheelCollider> Wheels(bool front)
    {
        RCCP_CarController car = OwnerCar;
        if (car == null) return new List<RCCP_WheelCollider>();
        return front ? car.FrontWheels() : car.RearWheels();
    }

    private static void SetCamber(List<RCCP_WheelCollider> wheels, float camber)
    {
        foreach (RCCP_WheelCollider wheel in wheels) wheel.camber = camber;
    }

    private static void SetDistance(List<RCCP_WheelCollider> wheels, float distance)
    {
        foreach (RCCP_WheelCollider wheel in wheels)
        {
            WheelCollider wc = wheel.WheelCollider;
            if (wc != null) wc.suspensionDistance = distance;
        }
    }

    private static void SetSpring(List<RCCP_WheelCollider> wheels, Func<JointSpring, JointSpring> edit)
    {
        foreach (RCCP_WheelCollider wheel in wheels)
        {
            WheelCollider wc = wheel.WheelCollider;
            if (wc == null) continue;
            wc.suspensionSpring = edit(wc.suspensionSpring);
        }
    }
}
