// Stand-in for the vehicle package (RCCP_* types): a small working replacement written from the
// project's calls, not the package itself. No physics is simulated, so there is no deformation.
// This file covers the damage behaviours the project switches off while the garage is open:
// RCCP_Damage (found by RCCP_CarController.Damage) and RCCP_DamageMechanics. They only carry the
// enabled flag.
using UnityEngine;

/// <summary>The car's damage behaviour (repair and reset); only its enabled flag matters here.</summary>
public class RCCP_Damage : MonoBehaviour
{
}

/// <summary>Further damage mechanics chained under a car; only its enabled flag matters here.</summary>
public class RCCP_DamageMechanics : MonoBehaviour
{
}
