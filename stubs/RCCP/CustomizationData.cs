// Stand-in for the vehicle package (RCCP_* types): a small working replacement written from the
// project's calls, not the package itself.
// This file covers the customisation data: RCCP_CustomizationLoadout (what a car's customizer saves
// as JSON under its saveFileName, and UpdateLoadout, which copies one manager's state into it),
// RCCP_CustomizationData (the tuning values) and RCCP_ChangableWheels (the wheel sets, each a model
// and a radius).
using System;
using UnityEngine;

/// <summary>
/// A car's saved customisation. Alpha 0 in <see cref="paint"/> means "not painted"; -1 means stock /
/// none for the wheel set, spoiler, siren, neon and each decal location; upgrade levels are 0–5.
/// </summary>
[Serializable]
public class RCCP_CustomizationLoadout
{
    public Color paint = new Color(1f, 1f, 1f, 0f);
    public int wheel = -1;
    public int spoiler = -1;
    public int siren = -1;
    public int neonIndex = -1;
    public int decalIndexFront = -1;
    public int decalIndexBack = -1;
    public int decalIndexLeft = -1;
    public int decalIndexRight = -1;
    public int engineLevel;
    public int brakeLevel;
    public int handlingLevel;
    public int speedLevel;
    public RCCP_CustomizationData customizationData = new RCCP_CustomizationData();

    /// <summary>Copies the state of one customizer manager into this loadout.</summary>
    public void UpdateLoadout(MonoBehaviour component)
    {
        if (component == null) return;

        RCCP_VehicleUpgrade_PaintManager paintManager = component as RCCP_VehicleUpgrade_PaintManager;
        if (paintManager != null) { paint = paintManager.color; return; }

        RCCP_VehicleUpgrade_WheelManager wheelManager = component as RCCP_VehicleUpgrade_WheelManager;
        if (wheelManager != null) { wheel = wheelManager.wheelIndex; return; }

        RCCP_VehicleUpgrade_SpoilerManager spoilerManager = component as RCCP_VehicleUpgrade_SpoilerManager;
        if (spoilerManager != null) { spoiler = spoilerManager.spoilerIndex; return; }

        RCCP_VehicleUpgrade_SirenManager sirenManager = component as RCCP_VehicleUpgrade_SirenManager;
        if (sirenManager != null) { siren = sirenManager.sirenIndex; return; }

        RCCP_VehicleUpgrade_NeonManager neonManager = component as RCCP_VehicleUpgrade_NeonManager;
        if (neonManager != null) { neonIndex = neonManager.index; return; }

        RCCP_VehicleUpgrade_DecalManager decalManager = component as RCCP_VehicleUpgrade_DecalManager;
        if (decalManager != null)
        {
            decalIndexFront = decalManager.decalIndexFront;
            decalIndexBack = decalManager.decalIndexBack;
            decalIndexLeft = decalManager.decalIndexLeft;
            decalIndexRight = decalManager.decalIndexRight;
            return;
        }

        RCCP_VehicleUpgrade_UpgradeManager upgradeManager = component as RCCP_VehicleUpgrade_UpgradeManager;
        if (upgradeManager != null)
        {
            // Every kind is copied at once; a kind without its component keeps its recorded level.
            if (upgradeManager.Engine != null) engineLevel = upgradeManager.Engine.EngineLevel;
            if (upgradeManager.Brake != null) brakeLevel = upgradeManager.Brake.BrakeLevel;
            if (upgradeManager.Handling != null) handlingLevel = upgradeManager.Handling.HandlingLevel;
            if (upgradeManager.Speed != null) speedLevel = upgradeManager.Speed.SpeedLevel;
            return;
        }

        RCCP_VehicleUpgrade_CustomizationManager customizationManager = component as RCCP_VehicleUpgrade_CustomizationManager;
        if (customizationManager != null && customizationManager.customizationData != null)
            customizationData = customizationManager.customizationData.Copy();
    }
}

/// <summary>
/// Tuning values: camber (degrees), suspension target position (0–1), suspension distance, spring
/// force and damper per axle end, wheel smoke and headlight colours. <see cref="initialized"/> is
/// false in a fresh loadout, which then leaves the car's own values in place.
/// </summary>
[Serializable]
public class RCCP_CustomizationData
{
    public bool initialized;
    public float cambersFront;
    public float cambersRear;
    public float suspensionTargetFront = 0.5f;
    public float suspensionTargetRear = 0.5f;
    public float suspensionDistanceFront = 0.2f;
    public float suspensionDistanceRear = 0.2f;
    public float suspensionSpringForceFront = 35000f;
    public float suspensionSpringForceRear = 35000f;
    public float suspensionDamperFront = 4500f;
    public float suspensionDamperRear = 4500f;
    public Color wheelSmokeColor = Color.white;
    public Color headlightColor = Color.white;

    internal RCCP_CustomizationData Copy()
    {
        return (RCCP_CustomizationData)MemberwiseClone();
    }
}

/// <summary>
/// The wheel sets a car can change to, addressed by index. <see cref="Instance"/> is the asset
/// registered under the resource path "RCCP_ChangableWheels", unless a start program assigns one.
/// </summary>
public class RCCP_ChangableWheels : ScriptableObject
{
    public const string ResourcePath = "RCCP_ChangableWheels";

    /// <summary>One wheel set: the model shown on every wheel and the wheel radius it brings.</summary>
    [Serializable]
    public class ChangableWheel
    {
        public GameObject model;
        public float radius = 0.35f;
    }

    public ChangableWheel[] wheels = new ChangableWheel[0];

    private static RCCP_ChangableWheels instance;

    public static RCCP_ChangableWheels Instance
    {
        get
        {
            if (instance == null) instance = Resources.Load<RCCP_ChangableWheels>(ResourcePath);
            return instance;
        }
        set { instance = value; }
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void ResetStatics()
    {
        instance = null;
    }
}
