// Stand-in for the vehicle package (RCCP_* types): a small working replacement written from the
// project's calls, not the package itself. No physics is simulated; fields hold the car's state.
// This file covers the car: RCCP_CarController (control flag, rigidbody and the parts it finds in
// its hierarchy), RCCP_Engine, RCCP_Stability, RCCP_Axle and RCCP_WheelCollider (which wraps an
// engine WheelCollider and carries the wheel model, camber and the wheel-set swap).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car. Its parts are components anywhere in its hierarchy (inactive ones included): engine,
/// stability, axles with their wheels, damage, customizer. The front axle is the one furthest ahead
/// along the car's forward axis (ties: the first in the hierarchy), the rear axle the one furthest back.
/// </summary>
public class RCCP_CarController : MonoBehaviour
{
    /// <summary>Whether the driver's inputs reach the car.</summary>
    public bool canControl = true;

    public Rigidbody Rigid { get { return GetComponent<Rigidbody>(); } }
    public RCCP_Engine Engine { get { return GetComponentInChildren<RCCP_Engine>(true); } }
    public RCCP_Stability Stability { get { return GetComponentInChildren<RCCP_Stability>(true); } }
    public RCCP_Damage Damage { get { return GetComponentInChildren<RCCP_Damage>(true); } }
    public RCCP_Customizer Customizer { get { return GetComponentInChildren<RCCP_Customizer>(true); } }

    public RCCP_Axle FrontAxle
    {
        get
        {
            RCCP_Axle[] axles = AxlesFrontToBack();
            return axles.Length > 0 ? axles[0] : null;
        }
    }

    public RCCP_Axle RearAxle
    {
        get
        {
            RCCP_Axle[] axles = AxlesFrontToBack();
            return axles.Length > 1 ? axles[axles.Length - 1] : null;
        }
    }

    /// <summary>Every wheel of the car, in hierarchy order.</summary>
    public RCCP_WheelCollider[] AllWheelColliders { get { return GetComponentsInChildren<RCCP_WheelCollider>(true); } }

    /// <summary>The axles sorted front to back (stable, so ties keep hierarchy order).</summary>
    internal RCCP_Axle[] AxlesFrontToBack()
    {
        RCCP_Axle[] axles = GetComponentsInChildren<RCCP_Axle>(true);
        Vector3 origin = transform.position;
        Vector3 forward = transform.forward;
        float[] keys = new float[axles.Length];
        for (int i = 0; i < axles.Length; i++)
            keys[i] = -Vector3.Dot(axles[i].transform.position - origin, forward);
        int[] order = new int[axles.Length];
        for (int i = 0; i < order.Length; i++) order[i] = i;
        System.Array.Sort(order, (a, b) => keys[a] != keys[b] ? keys[a].CompareTo(keys[b]) : a.CompareTo(b));
        RCCP_Axle[] sorted = new RCCP_Axle[axles.Length];
        for (int i = 0; i < order.Length; i++) sorted[i] = axles[order[i]];
        return sorted;
    }

    /// <summary>The wheels of the front axle.</summary>
    internal List<RCCP_WheelCollider> FrontWheels()
    {
        List<RCCP_WheelCollider> wheels = new List<RCCP_WheelCollider>();
        AddAxleWheels(FrontAxle, wheels);
        return wheels;
    }

    /// <summary>The wheels of every axle but the front one.</summary>
    internal List<RCCP_WheelCollider> RearWheels()
    {
        List<RCCP_WheelCollider> wheels = new List<RCCP_WheelCollider>();
        RCCP_Axle[] axles = AxlesFrontToBack();
        for (int i = 1; i < axles.Length; i++)
            AddAxleWheels(axles[i], wheels);
        return wheels;
    }

    private static void AddAxleWheels(RCCP_Axle axle, List<RCCP_WheelCollider> wheels)
    {
        if (axle == null) return;
        if (axle.leftWheelCollider != null) wheels.Add(axle.leftWheelCollider);
        if (axle.rightWheelCollider != null) wheels.Add(axle.rightWheelCollider);
    }
}

/// <summary>The engine: running flag, torque and top speed (what the upgrades change).</summary>
public class RCCP_Engine : MonoBehaviour
{
    public bool engineRunning;
    public float maximumTorqueAsNM = 300f;
    /// <summary>Top speed in km/h.</summary>
    public float maximumSpeed = 240f;
}

/// <summary>Driving helpers; the handling upgrade changes the traction helper.</summary>
public class RCCP_Stability : MonoBehaviour
{
    public float tractionHelperStrength = 0.1f;
}

/// <summary>An axle: its left and right wheels and its brake torque.</summary>
public class RCCP_Axle : MonoBehaviour
{
    public RCCP_WheelCollider leftWheelCollider;
    public RCCP_WheelCollider rightWheelCollider;
    public float maxBrakeTorque = 3000f;
}

/// <summary>
/// One wheel: wraps the engine WheelCollider on the same GameObject (added in Awake when missing)
/// and carries the visible wheel model and the camber. A wheel-set swap hides the stock model and
/// shows a copy of the set's model under this wheel, and sets the collider's radius; going back to
/// stock shows the stock model again with the radius captured before the first swap.
/// </summary>
public class RCCP_WheelCollider : MonoBehaviour
{
    /// <summary>The model currently shown for this wheel.</summary>
    public Transform wheelModel;
    /// <summary>Camber angle in degrees.</summary>
    public float camber;

    private bool stockCaptured;
    private Transform stockModel;
    private float stockRadius;
    private GameObject swappedModel;
    private GameObject swappedTemplate;

    public WheelCollider WheelCollider { get { return GetComponent<WheelCollider>(); } }

    private void Awake()
    {
        if (GetComponent<WheelCollider>() == null) gameObject.AddComponent<WheelCollider>();
    }

    /// <summary>Records the stock model and radius once, before anything swaps them.</summary>
    internal void CaptureStock()
    {
        if (stockCaptured) return;
        stockCaptured = true;
        stockModel = wheelModel;
        WheelCollider wc = WheelCollider;
        stockRadius = wc != null ? wc.radius : 0f;
    }

    /// <summary>Shows a copy of <paramref name="model"/> instead of the stock model and sets the radius.</summary>
    internal void ApplyWheelSet(GameObject model, float radius)
    {
        CaptureStock();
        if (model == null)
        {
            // A set without a model keeps the stock look and only changes the radius.
            ShowStockModel();
        }
        else if (swappedModel == null || swappedTemplate != model)
        {
            RemoveSwappedModel();
            GameObject copy = Instantiate(model, transform);
            copy.name = model.name;
            Transform pose = stockModel != null ? stockModel : transform;
            copy.transform.SetPositionAndRotation(pose.position, pose.rotation);
            if (!copy.activeSelf) copy.SetActive(true);
            swappedModel = copy;
            swappedTemplate = model;
            wheelModel = copy.transform;
            HideStockModel();
        }
        WheelCollider wc = WheelCollider;
        if (wc != null) wc.radius = radius;
    }

    /// <summary>Back to the stock model and the stock radius.</summary>
    internal void RestoreStockWheel()
    {
        CaptureStock();
        ShowStockModel();
        WheelCollider wc = WheelCollider;
        if (wc != null) wc.radius = stockRadius;
    }

    private void ShowStockModel()
    {
        RemoveSwappedModel();
        wheelModel = stockModel;
        if (stockModel != null && stockModel.gameObject != gameObject && !stockModel.gameObject.activeSelf)
            stockModel.gameObject.SetActive(true);
    }

    private void HideStockModel()
    {
        // A stock model on this very object cannot be hidden without hiding the wheel itself.
        if (stockModel != null && stockModel.gameObject != gameObject)
            stockModel.gameObject.SetActive(false);
    }

    private void RemoveSwappedModel()
    {
        if (swappedModel != null)
        {
            // Destroy lands at the frame's end; hide the copy now so it is gone at once.
            swappedModel.SetActive(false);
            Destroy(swappedModel);
        }
        swappedModel = null;
        swappedTemplate = null;
    }
}
