// Stand-in for the vehicle package (RCCP_* types): a small working replacement written from the
// project's calls, not the package itself.
// This file covers the customizer's parts: the painter RCCP_VehicleUpgrade_Paint, the spoiler and
// siren items, and the upgrade components for engine, brake, handling and speed, each of which sets
// its car stat to Lerp(def, def × efficiency, level / 5) with def captured from the car at start.
using UnityEngine;

/// <summary>
/// One painted surface: slot <see cref="materialIndex"/> of <see cref="paintRenderer"/> (the first
/// MeshRenderer on or under this object when left empty). <see cref="paintMaterial"/> is the shared
/// material of that slot (taken from the renderer when left empty) and is never written; painting
/// sets the colour property <see cref="id"/> on the renderer's "(Instance)" copy of it.
/// </summary>
public class RCCP_VehicleUpgrade_Paint : RCCP_CustomizerPart
{
    public MeshRenderer paintRenderer;
    public int materialIndex;
    /// <summary>The material's colour property, for example "_BaseColor" or "_Color".</summary>
    public string id = "_BaseColor";
    public Material paintMaterial;

    private Color originalColor = Color.white;

    protected override void OnCaptureDefaults()
    {
        if (paintRenderer == null) paintRenderer = GetComponentInChildren<MeshRenderer>(true);
        if (paintMaterial == null && paintRenderer != null)
        {
            Material[] materials = paintRenderer.sharedMaterials;
            if (materialIndex >= 0 && materialIndex < materials.Length) paintMaterial = materials[materialIndex];
        }
        if (paintMaterial != null && paintMaterial.HasProperty(id)) originalColor = paintMaterial.GetColor(id);
    }

    /// <summary>Sets the colour on the renderer's instance material, making it when needed.</summary>
    public void UpdatePaint(Color color)
    {
        Prepare();
        Material instance = GetOrMakeInstance();
        if (instance != null && instance.HasProperty(id)) instance.SetColor(id, color);
    }

    /// <summary>Brings back the original colour on the instance material, if one was made.</summary>
    public void Restore()
    {
        Prepare();
        Material instance = FindInstance();
        if (instance != null && instance.HasProperty(id)) instance.SetColor(id, originalColor);
    }

    private string InstanceName { get { return paintMaterial.name + " (Instance)"; } }

    private Material FindInstance()
    {
        if (paintRenderer == null || paintMaterial == null) return null;
        Material[] materials = paintRenderer.sharedMaterials;
        if (materialIndex < 0 || materialIndex >= materials.Length) return null;
        Material current = materials[materialIndex];
        return current != null && current != paintMaterial && current.name == InstanceName ? current : null;
    }

    private Material GetOrMakeInstance()
    {
        Material instance = FindInstance();
        if (instance != null || paintRenderer == null || paintMaterial == null) return instance;
        Material[] materials = paintRenderer.sharedMaterials;
        if (materialIndex < 0 || materialIndex >= materials.Length) return null;
        if (materials[materialIndex] != paintMaterial)
        {
            // The slot shows something else; put the painter's material back first.
            materials[materialIndex] = paintMaterial;
            paintRenderer.sharedMaterials = materials;
        }
        // The engine makes the per-renderer "(Instance)" copy: Renderer.material for the first slot,
        // Renderer.materials (every slot) for the others.
        return materialIndex == 0 ? paintRenderer.material : paintRenderer.materials[materialIndex];
    }
}

/// <summary>A spoiler item; painting colours its body renderer's instance material under <see cref="id"/>.</summary>
public class RCCP_VehicleUpgrade_Spoiler : MonoBehaviour
{
    /// <summary>The painted renderer (the first MeshRenderer on or under this object when left empty).</summary>
    public MeshRenderer bodyRenderer;
    public string id = "_BaseColor";

    public void UpdatePaint(Color color)
    {
        MeshRenderer target = bodyRenderer != null ? bodyRenderer : GetComponentInChildren<MeshRenderer>(true);
        if (target == null) return;
        Material instance = target.material;
        if (instance != null && instance.HasProperty(id)) instance.SetColor(id, color);
    }
}

/// <summary>A siren item; the siren manager shows at most one.</summary>
public class RCCP_VehicleUpgrade_Siren : MonoBehaviour
{
}

/// <summary>Engine upgrade: the engine's torque.</summary>
public class RCCP_VehicleUpgrade_Engine : RCCP_CustomizerPart
{
    /// <summary>Torque multiplier at level 5.</summary>
    public float efficiency = 1.2f;
    /// <summary>Stock torque (Nm), captured from the engine at start when not set.</summary>
    public float defEngine;
    private int level;

    public int EngineLevel { get { return level; } set { level = Mathf.Clamp(value, 0, 5); } }

    protected override void OnCaptureDefaults()
    {
        RCCP_CarController car = OwnerCar;
        if (defEngine <= 0f && car != null && car.Engine != null) defEngine = car.Engine.maximumTorqueAsNM;
    }

    public void UpdateStats()
    {
        Prepare();
        RCCP_CarController car = OwnerCar;
        if (car == null || car.Engine == null) return;
        car.Engine.maximumTorqueAsNM = Mathf.Lerp(defEngine, defEngine * efficiency, level / 5f);
    }
}

/// <summary>Brake upgrade: every axle's brake torque (the front axle's is the one read as the stat).</summary>
public class RCCP_VehicleUpgrade_Brake : RCCP_CustomizerPart
{
    public float efficiency = 1.2f;
    /// <summary>Stock brake torque of the front axle, captured at start when not set.</summary>
    public float defBrake;
    private int level;
    private RCCP_Axle[] axles = new RCCP_Axle[0];
    private float[] axleDefaults = new float[0];

    public int BrakeLevel { get { return level; } set { level = Mathf.Clamp(value, 0, 5); } }

    protected override void OnCaptureDefaults()
    {
        RCCP_CarController car = OwnerCar;
        if (car == null) return;
        axles = car.AxlesFrontToBack();
        axleDefaults = new float[axles.Length];
        for (int i = 0; i < axles.Length; i++) axleDefaults[i] = axles[i].maxBrakeTorque;
        if (defBrake <= 0f && axles.Length > 0) defBrake = axles[0].maxBrakeTorque;
    }

    public void UpdateStats()
    {
        Prepare();
        float t = level / 5f;
        for (int i = 0; i < axles.Length; i++)
        {
            if (axles[i] == null) continue;
            float def = i == 0 ? defBrake : axleDefaults[i];
            axles[i].maxBrakeTorque = Mathf.Lerp(def, def * efficiency, t);
        }
    }
}

/// <summary>Handling upgrade: the stability traction helper strength.</summary>
public class RCCP_VehicleUpgrade_Handling : RCCP_CustomizerPart
{
    public float efficiency = 1.2f;
    public float defHandling;
    private int level;

    public int HandlingLevel { get { return level; } set { level = Mathf.Clamp(value, 0, 5); } }

    protected override void OnCaptureDefaults()
    {
        RCCP_CarController car = OwnerCar;
        if (defHandling <= 0f && car != null && car.Stability != null) defHandling = car.Stability.tractionHelperStrength;
    }

    public void UpdateStats()
    {
        Prepare();
        RCCP_CarController car = OwnerCar;
        if (car == null || car.Stability == null) return;
        car.Stability.tractionHelperStrength = Mathf.Lerp(defHandling, defHandling * efficiency, level / 5f);
    }
}

/// <summary>Speed upgrade: the engine's top speed.</summary>
public class RCCP_VehicleUpgrade_Speed : RCCP_CustomizerPart
{
    public float efficiency = 1.2f;
    public float defMaxSpeed;
    private int level;

    public int SpeedLevel { get { return level; } set { level = Mathf.Clamp(value, 0, 5); } }

    protected override void OnCaptureDefaults()
    {
        RCCP_CarController car = OwnerCar;
        if (defMaxSpeed <= 0f && car != null && car.Engine != null) defMaxSpeed = car.Engine.maximumSpeed;
    }

    public void UpdateStats()
    {
        Prepare();
        RCCP_CarController car = OwnerCar;
        if (car == null || car.Engine == null) return;
        car.Engine.maximumSpeed = Mathf.Lerp(defMaxSpeed, defMaxSpeed * efficiency, level / 5f);
    }
}
