/*
 * Declares the tuner's shared contracts: a storage interface that reads, writes, deletes and
 * checks one JSON string, and enums for cart slots, shop categories, decal sides, paint modes,
 * purchase outcomes, camera shots, theme colour roles, tuning values, UI sounds and upgrade kinds.
 * Every enum member has an explicit number, so reordering members leaves their integer values
 * unchanged.
 */
namespace QualeVo.RCCP.Tuner {

    /// <summary>
    /// The contract takes no key or path, so each implementation stores exactly one string, and
    /// Exists lets a caller check for it before calling Read.
    /// </summary>
    public interface IRCCPT_SaveBackend {
        string Read();
        void Write(string json);
        void Delete();
        bool Exists();
    }

    /// <summary>
    /// Slots are finer than categories: decals get one slot per side, paint finish has its own
    /// slot, and each of the four upgrades has a separate slot.
    /// </summary>
    public enum RCCPT_CartSlot {
        Paint = 0,
        Wheels = 1,
        Spoiler = 2,
        Siren = 3,
        Neon = 4,
        DecalFront = 5,
        DecalBack = 6,
        DecalLeft = 7,
        DecalRight = 8,
        UpgradeEngine = 9,
        UpgradeBrake = 10,
        UpgradeHandling = 11,
        UpgradeSpeed = 12,
        TuningUnlock = 13,
        PaintFinish = 14,
    }

    public enum RCCPT_Category {
        Paint = 0,
        Wheels = 1,
        Engine = 2,
        Brake = 3,
        Handling = 4,
        Speed = 5,
        Spoiler = 6,
        Siren = 7,
        Decal = 8,
        Neon = 9,
        Tuning = 10,
    }

    public enum RCCPT_DecalLocation {
        Front = 0,
        Back = 1,
        Left = 2,
        Right = 3,
    }

    public enum RCCPT_PaintMode {
        Colors = 0,
        Custom = 1,
        Finish = 2,
    }

    /// <summary>
    /// Only Success is 0, so a default-initialised result reads as Success until it is assigned.
    /// </summary>
    public enum RCCPT_PurchaseResult {
        Success = 0,
        Free = 1,
        AlreadyOwned = 2,
        InsufficientFunds = 3,
        EconomyDisabled = 4,
        Invalid = 5,
    }

    public enum RCCPT_ShotKind {
        Overview = 0,
        Front = 1,
        Rear = 2,
        FrontWheel = 3,
        RearWheel = 4,
        Spoiler = 5,
        Underglow = 6,
        Top = 7,
        Side = 8,
        Hood = 9,
    }

    public enum RCCPT_ThemeRole {
        PanelBg = 0,
        CardBg = 1,
        AccentButton = 2,
        HeadingText = 3,
        BodyText = 4,
        DimText = 5,
        PriceText = 6,
        TextOnAccent = 7,
        SuccessText = 8,
        ErrorText = 9,
        LockOverlay = 10,
        Border = 11,
        Background = 12,
    }

    public enum RCCPT_TuningColorKind {
        SmokeColor = 0,
        HeadlightColor = 1,
    }

    /// <summary>
    /// Front and rear forms of each setting sit on adjacent values, with front even and rear odd.
    /// </summary>
    public enum RCCPT_TuningFloatKind {
        FrontCamber = 0,
        RearCamber = 1,
        FrontSuspensionTarget = 2,
        RearSuspensionTarget = 3,
        FrontSuspensionDistance = 4,
        RearSuspensionDistance = 5,
        FrontSpringForce = 6,
        RearSpringForce = 7,
        FrontSpringDamper = 8,
        RearSpringDamper = 9,
    }

    public enum RCCPT_UISound {
        Hover = 0,
        Click = 1,
        Back = 2,
        Tab = 3,
        Equip = 4,
        Purchase = 5,
        Denied = 6,
        Checkout = 7,
    }

    public enum RCCPT_UpgradeKind {
        Engine = 0,
        Brake = 1,
        Handling = 2,
        Speed = 3,
    }

}
