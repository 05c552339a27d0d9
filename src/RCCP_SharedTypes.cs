/*
 * Declares shared car-controller contracts and plain data types: three interfaces, a per-candidate
 * record for deformation scoring, and enums for damage zones, deformation tiers, feature-lab
 * categories and wheel substep profiles, each with explicit values.
 */
using UnityEngine;

public interface IRCCP_Component {
    void Initialize(RCCP_CarController connectedCarController);
}

public interface IRCCP_LoadoutComponent {
    void UpdateLoadout(MonoBehaviour component);
}

/// <summary>
/// Has the same Initialize signature as IRCCP_Component, so a class implementing both satisfies
/// them with one public method.
/// </summary>
public interface IRCCP_UpgradeComponent {
    void Initialize(RCCP_CarController connectedCarController);
}

public enum RCCP_DamageZone {
    Front = 0,
    Rear = 1,
    Left = 2,
    Right = 3,
}

/// <summary>
/// As a struct it is copied on assignment or when passed by value, so edits to a copy do not reach
/// the original.
/// </summary>
public struct RCCP_DeformationCandidate {
    public float score;
    public int awakeParticles;
    public RCCP_DeformationTier currentTier;
    public bool exempt;
    public bool onScreen;
    public float secondsAtCurrentTier;
}

public enum RCCP_DeformationTier {
    Full = 0,
    Softened = 1,
    Legacy = 2,
    Dormant = 3,
}

public enum RCCP_FeatureLabCategory {
    Assists = 0,
    Engine = 1,
    Drivetrain = 2,
    PhysicsAero = 3,
    Wheels = 4,
    Camera = 5,
    Lights = 6,
    AudioVfx = 7,
    Damage = 8,
    Systems = 9,
}

public enum RCCP_WheelSubstepProfile {
    Realistic = 0,
    Arcade = 1,
    OffRoad = 2,
    HighSpeed = 3,
}
