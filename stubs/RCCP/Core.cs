// Stand-in for the vehicle package (RCCP_* types): a small working replacement written from the
// project's calls, not the package itself. No physics is simulated; fields hold the car's state.
// This file covers the package-wide pieces: the static helper class RCCP (SetControl, SetEngine,
// Transport, RegisterPlayerVehicle), RCCP_Singleton<T>, RCCP_SceneManager (active player vehicle and
// camera), RCCP_Settings / RCCP_RuntimeSettings, the gameplay camera RCCP_Camera and the HUD root
// RCCP_UIManager.
using UnityEngine;

/// <summary>Static helpers the game calls on a car.</summary>
public static class RCCP
{
    /// <summary>Turns the driver's inputs on or off.</summary>
    public static void SetControl(RCCP_CarController vehicle, bool state)
    {
        if (vehicle == null) return;
        vehicle.canControl = state;
    }

    /// <summary>Starts or stops the engine; a car without an engine is left alone.</summary>
    public static void SetEngine(RCCP_CarController vehicle, bool state)
    {
        if (vehicle == null) return;
        RCCP_Engine engine = vehicle.Engine;
        if (engine != null) engine.engineRunning = state;
    }

    /// <summary>Moves the car to a pose; with resetVelocity the rigidbody is brought to rest.</summary>
    public static void Transport(RCCP_CarController vehicle, Vector3 position, Quaternion rotation, bool resetVelocity)
    {
        if (vehicle == null) return;
        vehicle.transform.SetPositionAndRotation(position, rotation);
        if (resetVelocity)
        {
            Rigidbody rigid = vehicle.Rigid;
            if (rigid != null)
            {
                rigid.linearVelocity = Vector3.zero;
                rigid.angularVelocity = Vector3.zero;
            }
        }
    }

    /// <summary>Makes the car the scene's active player vehicle and points the gameplay camera at it.</summary>
    public static void RegisterPlayerVehicle(RCCP_CarController vehicle)
    {
        if (vehicle == null) return;
        RCCP_SceneManager.Instance.RegisterPlayer(vehicle);
    }
}

/// <summary>
/// Scene-wide single instance: <see cref="Instance"/> finds the one in the scene (inactive ones
/// included) or creates it on a new GameObject named after the type.
/// </summary>
public class RCCP_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // The engine's equality treats a destroyed object as null, so a stale instance from an
            // earlier scene is found again rather than reused.
            if ((MonoBehaviour)instance == null)
            {
                instance = FindAnyObjectByType<T>(FindObjectsInactive.Include);
                if ((MonoBehaviour)instance == null)
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}

/// <summary>Holds the scene's active player vehicle and gameplay camera.</summary>
public class RCCP_SceneManager : RCCP_Singleton<RCCP_SceneManager>
{
    public RCCP_CarController activePlayerVehicle;
    public RCCP_Camera activePlayerCamera;

    internal void RegisterPlayer(RCCP_CarController vehicle)
    {
        activePlayerVehicle = vehicle;
        if (activePlayerCamera != null)
            activePlayerCamera.SetTarget(vehicle);
    }

    internal void RegisterCamera(RCCP_Camera playerCamera)
    {
        if (activePlayerCamera == null)
            activePlayerCamera = playerCamera;
        // A camera that comes up with no target follows the registered player vehicle.
        if (activePlayerCamera == playerCamera && activePlayerVehicle != null
            && (playerCamera.cameraTarget == null || playerCamera.cameraTarget.playerVehicle == null))
            playerCamera.SetTarget(activePlayerVehicle);
    }
}

/// <summary>Package settings asset (only what the project reads).</summary>
public class RCCP_Settings : ScriptableObject
{
    /// <summary>Whether the on-screen mobile controllers are used.</summary>
    public bool mobileControllerEnabled;
}

/// <summary>
/// Resolves the settings asset: the one registered under the resource path "RCCP_Settings", else a
/// default one made once. A start program may also assign it.
/// </summary>
public static class RCCP_RuntimeSettings
{
    public const string ResourcePath = "RCCP_Settings";
    private static RCCP_Settings settings;

    public static RCCP_Settings RCCPSettingsInstance
    {
        get
        {
            if (settings == null) settings = Resources.Load<RCCP_Settings>(ResourcePath);
            if (settings == null) settings = ScriptableObject.CreateInstance<RCCP_Settings>();
            return settings;
        }
        set { settings = value; }
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void ResetStatics()
    {
        settings = null;
    }
}

/// <summary>
/// The gameplay camera rig: a target car and the Camera it renders with (the first Camera under the
/// rig when not assigned). It registers itself with the scene manager when enabled.
/// </summary>
public class RCCP_Camera : MonoBehaviour
{
    [System.Serializable]
    public class CameraTarget
    {
        public RCCP_CarController playerVehicle;
    }

    public CameraTarget cameraTarget = new CameraTarget();
    public Camera actualCamera;

    private void Awake()
    {
        if (actualCamera == null) actualCamera = GetComponentInChildren<Camera>(true);
    }

    private void OnEnable()
    {
        RCCP_SceneManager.Instance.RegisterCamera(this);
    }

    public void SetTarget(RCCP_CarController vehicle)
    {
        if (cameraTarget == null) cameraTarget = new CameraTarget();
        cameraTarget.playerVehicle = vehicle;
    }
}

/// <summary>The package's HUD canvas: its dashboard and mobile-controller roots.</summary>
public class RCCP_UIManager : MonoBehaviour
{
    private static RCCP_UIManager instance;

    public GameObject dashboard;
    public GameObject mobileControllers;

    /// <summary>The scene's UI manager (inactive ones included), or null when there is none.</summary>
    public static RCCP_UIManager Instance
    {
        get
        {
            if (instance == null) instance = FindAnyObjectByType<RCCP_UIManager>(FindObjectsInactive.Include);
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null) instance = this;
    }
}
