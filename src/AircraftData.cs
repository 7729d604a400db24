using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Rendering.Universal;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/Data")]
public class AircraftData : EntityDestroyableData
{
    #region Fields
    // CONFIGURATION PARAMETERS
    [BoxGroup("Parameters")]
    [HorizontalGroup("Parameters/H")]
    [VerticalGroup("Parameters/H/V")]
    [LabelWidth(50.0f), ReadOnly]
    public ShipFamily Family;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V1")]
    [LabelWidth(50.0f), ReadOnly]
    public string Name;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V1")]
    [LabelWidth(50.0f), ReadOnly]
    public LocalizedString Description;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [SerializeField, HideInInspector]
    AircraftBodyData body;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [Range(0, GameCore.MaxAircraftPartLevel)]
    public int BodyLevel;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [SerializeField, HideInInspector]
    AircraftWingsData wings;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [Range(0, GameCore.MaxAircraftPartLevel)]
    public int WingsLevel;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [SerializeField, HideInInspector]
    AircraftWeaponData primaryWeapon;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [Range(0, GameCore.MaxAircraftPartLevel)]
    public int PrimaryWeaponLevel;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [SerializeField, HideInInspector]
    AircraftWeaponData secondaryWeapon;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [Range(0, GameCore.MaxAircraftPartLevel)]
    public int SecondaryWeaponLevel;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [SerializeField, HideInInspector]
    AircraftShieldData shield;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [Range(0, GameCore.MaxAircraftPartLevel)]
    public int ShieldLevel;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [SerializeField, HideInInspector]
    SpecialActionData specialAction;
    [BoxGroup("Parameters")]
    [VerticalGroup("Parameters/H/V/V2")]
    [Range(0, GameCore.MaxAircraftPartLevel)]
    public int SpecialActionLevel;

    // AI mods
    [BoxGroup("AI Mods")]
    [SerializeField, OnValueChanged("MoveModeChanged")]
    protected MoveMode moveAI;
    [BoxGroup("AI Mods")]
    [SerializeField, OnValueChanged("PrimaryFireModeChanged")]
    protected PrimaryFireMode primaryFireAI;
    [BoxGroup("AI Mods")]
    [SerializeField, OnValueChanged("SecondaryFireModeChanged")]
    protected SecondaryFireMode secondaryFireAI;
    [BoxGroup("AI Mods")]
    [SerializeField, OnValueChanged("EvasionModeChanged")]
    protected EvasionMode evasionAI;
    [BoxGroup("AI Mods")]
    [SerializeField, OnValueChanged("ShieldModeChanged")]
    protected ShieldMode shieldAI;
    [BoxGroup("AI Mods")]
    [SerializeField, OnValueChanged("SpecialModeChanged")]
    protected SpecialMode specialAI;
    #endregion

    #region Events and Functions
    // EVENTS
    public event Action SecWpnChanged;
    public event Action ShieldChanged;
    public event Action SpecialChanged;
    #endregion

    #region Properties
    // PROPERTIES
    public AircraftBodyData Body
    {
        get { return body; }
        set { SetBody(value); }
    }
    public AircraftWingsData Wings
    {
        get { return wings; }
        set { SetWings(value); }
    }
    public AircraftWeaponData PrimaryWeapon
    {
        get { return primaryWeapon; }
        set { SetPrimaryWeapon(value); }
    }
    public AircraftWeaponData SecondaryWeapon
    {
        get { return secondaryWeapon; }
        set { SetSecondaryWeapon(value); }
    }
    public AircraftShieldData Shield
    {
        get { return shield; }
        set { SetShield(value); }
    }
    public SpecialActionData SpecialAction
    {
        get { return specialAction; }
        set { SetSpecialAction(value); }
    }
    public MoveMode MoveAI
    {
        get { return moveAI; }
        protected set { moveAI = value; }
    }
    public PrimaryFireMode PrimaryFireAI
    {
        get { return primaryFireAI; }
        protected set { primaryFireAI = value; }
    }
    public SecondaryFireMode SecondaryFireAI
    {
        get { return secondaryFireAI; }
        protected set { secondaryFireAI = value; }
    }
    public EvasionMode EvasionAI
    {
        get { return evasionAI; }
        protected set { evasionAI = value; }
    }
    public ShieldMode ShieldAI
    {
        get { return shieldAI; }
        protected set { shieldAI = value; }
    }
    public SpecialMode SpecialAI
    {
        get { return specialAI; }
        protected set { specialAI = value; }
    }
    public float TotalHealth
    {
        get
        {
            // Health is zero when no body is equipped; otherwise the body's level-scaled health is
            // scaled by the HealthMultiplier member.
            return (body?.TotalHealth(BodyLevel) ?? 0) * HealthMultiplier;
        }
    }
    public float SpecialChargeRate
    {
        get
        {
            // Zero when no special action is equipped, so callers can read the rate without a null
            // check.
            return specialAction?.ChargeRate(SpecialActionLevel) ?? 0;
        }
    }
    #endregion

    #region Privates
    // PRIVATES
    void SetBody(AircraftBodyData newBody)
    {
        // Check if it's not already assigned
        if (newBody == body) 
            return;

        // Null assignation is allowed (no body equipped) or checking ship family compatibility
        if (newBody == null || IsFamilyCompatible(newBody.Family))
            body = newBody;
    }
    /// <summary>
    /// Same pattern as SetBody: a repeat assignment is ignored, and an incompatible part is dropped
    /// silently, leaving the old wings in place.
    /// </summary>
    void SetWings(AircraftWingsData newWings)
    {
        // Check if it's not already assigned
        if (newWings == wings) 
            return;

        // Null assignation is allowed (no wings equipped) or checking ship family compatibility
        if (newWings == null || IsFamilyCompatible(newWings.Family))
            wings = newWings;
    }
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, null always passes; a non-null weapon needs both a
    /// compatible family and a valid slot.
    /// </summary>
    void SetPrimaryWeapon(AircraftWeaponData newWeapon)
    {
        // Check if it's not already assigned
        if (newWeapon == primaryWeapon) 
            return;

        // Null assignation is allowed (no primary weapon equipped) 
        // or checking if the weapon has the right family (or it's free) and the right slot (or it's free too)
        if (newWeapon == null || IsFamilyCompatible(newWeapon.Family) && IsWeaponSlotValid(newWeapon.Slot, AircraftWeaponData.WeaponSlot.Primary))
            primaryWeapon = newWeapon;
    }
    void SetSecondaryWeapon(AircraftWeaponData newWeapon)
    {
        // Check if it's not already assigned
        if (newWeapon == secondaryWeapon) 
            return;

        // Null assignation is allowed (no secondary weapon equipped) 
        // or checking if the weapon has the right family (or it's free) and the right slot (or it's free too)
        if (newWeapon == null || IsFamilyCompatible(newWeapon.Family) && IsWeaponSlotValid(newWeapon.Slot, AircraftWeaponData.WeaponSlot.Secondary))
            secondaryWeapon = newWeapon;

        // This fires whenever the value differs from the current weapon, even when the weapon was
        // refused and nothing changed.
        SecWpnChanged?.Invoke();
    }
    void SetShield(AircraftShieldData newShield)
    {
        // Check if it's not already assigned
        if (newShield == shield) 
            return;

        // Null assignation is allowed (no shield equipped) 
        // or checking if the shield has the right family (or it's free)
        if (newShield == null || IsFamilyCompatible(newShield.Family))
            shield = newShield;

        // Raised after any attempt with a different shield, whether or not it was accepted.
        ShieldChanged?.Invoke();
    }
    void SetSpecialAction(SpecialActionData newSpecialAction)
    {
        // Check if it's not already assigned
        if (newSpecialAction == specialAction) 
            return;

        // Null assignation is allowed (no special action equipped) 
        // or checking if the action has the right family (or it's free)
        if (newSpecialAction == null || IsFamilyCompatible(newSpecialAction.Family))
            specialAction = newSpecialAction;
        else
            Debug.Log("Special Action not compatible");
        // Raised after a refused action as well, so listeners must read SpecialAction rather than
        // assume it changed.
        SpecialChanged?.Invoke();
    }
    /// <summary>
    /// With AllowFamilyMix set on this aircraft's family, any part family is accepted.
    /// </summary>
    bool IsFamilyCompatible(ShipFamily family)
    {
        // The weapon is compatible if it has the same family, or if the aircraft allows family mixing
        return (Family.AllowFamilyMix || (family == Family));
    }
    /// <summary>
    /// AllowWeaponSwap lets a Primary-slot weapon go in the secondary mount and the reverse.
    /// </summary>
    bool IsWeaponSlotValid(AircraftWeaponData.WeaponSlot weaponSlot, AircraftWeaponData.WeaponSlot currentSlot)
    {
        return (Family.AllowWeaponSwap || (weaponSlot == currentSlot));
    }
    #endregion

    #region Virtuals
    // VIRTUALS
    public virtual Aircraft Instantiate(GameObject root)
    {
        // Add the runtime component to the game object and configure it
        Aircraft newAircraft = root.AddComponent<Aircraft>();
        // Data must be set before CreateAircraft, which builds the aircraft from it.
        newAircraft.Data = this;
        newAircraft.CreateAircraft();
        return newAircraft;
    }
    #endregion

    // Get the aircraft from the Runs Database
    public void GetCurrentRunAircraft()
    {
        // Part IDs in the run save are looked up in the parts database; an ID that finds nothing,
        // or finds a different part type, makes the "as" cast yield null.
        AircraftSaveData sourceAircraft = GameCore.CurrentRunData.PlayerAircraft;

        // Body
        AircraftBodyData newBody = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.BodyID)) as AircraftBodyData;

        Name = sourceAircraft.AircraftName;
        // Family is set before any part, because every setter checks compatibility against it;
        // setting it later would reject parts from the new family.
        Family = newBody.Family;
        // newBody is dereferenced on the line above, so a body ID that matches no body part throws
        // here.
        Body = newBody;
        BodyLevel = sourceAircraft.BodyLevel;

        // Wings
        Wings = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.WingsID)) as AircraftWingsData;
        WingsLevel = sourceAircraft.WingsLevel;

        // Primary Weapon
        PrimaryWeapon = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.PrimWpnID)) as AircraftWeaponData;
        PrimaryWeaponLevel = sourceAircraft.PrimWpnLevel;

        // Secondary Weapon
        SecondaryWeapon = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.SecWpnID)) as AircraftWeaponData;
        SecondaryWeaponLevel = sourceAircraft.SecWpnLevel;

        // Shield
        Shield = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.ShieldID)) as AircraftShieldData;
        ShieldLevel = sourceAircraft.ShieldLevel;

        // Special Action
        SpecialAction = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.SpecialActionID)) as SpecialActionData;
        SpecialActionLevel = sourceAircraft.SpecialActionLevel;
    }

    /// <summary>
    /// Builds this aircraft from a hangar slot of the current pilot; a slot out of range, null, or
    /// with a blank BodyID leaves every field untouched.
    /// </summary>
    public void GetWorkshopAircraft(int index)
    {
        // Check if index is all good and if the aircraft element is all good as well for a valid body
        // If not we dont do anything, just check that the index aircraft in the hangar has a valid body
        if (index >= GameCore.CurrentPilot.AdventureData.Aircrafts.Count || 
            (GameCore.CurrentPilot.AdventureData.Aircrafts[index] == null) || 
            string.IsNullOrWhiteSpace(GameCore.CurrentPilot.AdventureData.Aircrafts[index].BodyID))
            return;
        
        AircraftBuildData sourceAircraft = GameCore.CurrentPilot.AdventureData.Aircrafts[index];

        // Get the paired inventory items, to get the respective levels and all
        InventoryItemData bodyItem = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => (x.AircraftPartID == sourceAircraft.BodyID));
        InventoryItemData wingsItem = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => (x.AircraftPartID == sourceAircraft.WingsID));
        InventoryItemData primWpnItem = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => (x.AircraftPartID == sourceAircraft.PrimWpnID));
        // Optional parts may have null IDs; the "" substitute keeps the lookup comparing strings,
        // and a missing item gives level 0 below.
        InventoryItemData secWpnItem = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => (x.AircraftPartID == (sourceAircraft.SecWpnID ?? "")));
        InventoryItemData shieldItem = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => (x.AircraftPartID == (sourceAircraft.ShieldID ?? "")));
        InventoryItemData specialActionItem = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => (x.AircraftPartID == (sourceAircraft.SpecialActionID ?? "")));

        // Body
        AircraftBodyData newBody = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.BodyID)) as AircraftBodyData;

        Name = sourceAircraft.Name;
        // Family goes first so the following setters validate against the new family rather than
        // the previous one.
        Family = newBody.Family;
        Body = newBody;
        // Body, wings and primary weapon items are required: if no inventory item matches, reading
        // Level throws.
        BodyLevel = bodyItem.Level;

        // Wings
        Wings = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.WingsID)) as AircraftWingsData;
        WingsLevel = wingsItem.Level;

        // Primary Weapon
        PrimaryWeapon = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.PrimWpnID)) as AircraftWeaponData;
        PrimaryWeaponLevel = primWpnItem.Level;

        // Secondary Weapon
        SecondaryWeapon = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.SecWpnID)) as AircraftWeaponData;
        // Secondary, shield and special parts are optional, so a missing inventory item falls back
        // to level 0.
        SecondaryWeaponLevel = secWpnItem != null ? secWpnItem.Level : 0;

        // Shield
        Shield = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.ShieldID)) as AircraftShieldData;
        ShieldLevel = shieldItem != null ? shieldItem.Level : 0;

        // Special Action
        SpecialAction = GameCore.AircraftPartsDB.PartList.Find(x => (x.ID == sourceAircraft.SpecialActionID)) as SpecialActionData;
        SpecialActionLevel = specialActionItem != null ? specialActionItem.Level : 0;
    }

    // Helper function to duplicate the entity data and its equipment, so the copy can be used
    // without affecting the original data
    public AircraftData Duplicate()
    {
        // Tweaked to not duplicate the AI mods

        // Create a new equipment data and copy the values for the equipped parts, this will trigger the respective validations.
        // We use this for the In-Game instances and the enemy instances
        AircraftData duplicateEquipment;
        // Parts go through the property setters, so the copy runs the same family and slot checks,
        // and the part assets are shared with the source, not cloned.
        duplicateEquipment = ScriptableObject.CreateInstance<AircraftData>();
        // Family is copied first so that the equal family lets each part pass validation on the
        // copy.
        duplicateEquipment.Family = Family;
        duplicateEquipment.Body = Body;
        duplicateEquipment.Wings = Wings;
        duplicateEquipment.PrimaryWeapon = PrimaryWeapon;
        duplicateEquipment.SecondaryWeapon = SecondaryWeapon;
        duplicateEquipment.Shield = Shield;
        duplicateEquipment.SpecialAction = SpecialAction;

        // Levels have to be rest aswell, they are serialized! so we need to set them!
        duplicateEquipment.BodyLevel = BodyLevel;
        // Levels are copied as well because they are plain serialized fields on the source, and
        // the copy would otherwise start at 0.
        duplicateEquipment.WingsLevel = WingsLevel;
        duplicateEquipment.PrimaryWeaponLevel = PrimaryWeaponLevel;
        duplicateEquipment.SecondaryWeaponLevel = SecondaryWeaponLevel;
        duplicateEquipment.ShieldLevel = ShieldLevel;
        duplicateEquipment.SpecialActionLevel = SpecialActionLevel;

        // AI modes, Name and Description are not copied, so the copy keeps their defaults.
        return duplicateEquipment;
    }
}
