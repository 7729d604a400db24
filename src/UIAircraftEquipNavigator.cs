/*
 * Shows an aircraft's six equipment slots and relays each slot's change, set and upgrade-request
 * events through its own events of the same names. Fill and FillNew subscribe to the slots once
 * per enable, tracked by relaying. OnDisable drops those subscriptions, so the next subscribing
 * fill after re-enabling subscribes again. Listeners on this navigator therefore hear slot events
 * only between the first subscribing fill and the next disable.
 */
using UnityEngine;

public class UIAircraftEquipNavigator : MenuNavigator
{
    /// <summary>
    /// There is one slot per part kind, and every fill passes each slot the full aircraft data.
    /// </summary>
    [SerializeField] private UIEquipmentSlot BodySlot;
    [SerializeField] private UIEquipmentSlot WingsSlot;
    [SerializeField] private UIEquipmentSlot PrimWpnSlot;
    [SerializeField] private UIEquipmentSlot SecWpnSlot;
    [SerializeField] private UIEquipmentSlot ShieldSlot;
    [SerializeField] private UIEquipmentSlot SpecialSlot;

    /// <summary>
    /// Raised with the slot and menu item whenever the matching event comes from any of the six
    /// slots.
    /// </summary>
    public event UIEquipmentSlot.EquipmentChangeDelegate EquipmentChanged;
    public event UIEquipmentSlot.EquipmentChangeDelegate EquipmentSet;
    public event UIEquipmentSlot.EquipmentChangeDelegate EquipmentUpgradeRequest;

    // True while the slots' events are relayed: Fill and FillNew add the handlers only once, until
    // OnDisable removes them.
    private bool relaying;

    /// <summary>
    /// With allowCommands false the slots are only filled, so the aircraft is displayed without
    /// relaying events, unless an earlier fill already subscribed during this enable.
    /// </summary>
    public void Fill(Aircraft aircraft, bool allowCommands = true)
    {
        if(allowCommands && !relaying)
        {
            relaying = true;
            // Subscribing only while relaying is false keeps each handler attached once; a second
            // add would make every slot event reach listeners twice.
            BodySlot.EquipmentChanged += OnEquipmentChanged;
            WingsSlot.EquipmentChanged += OnEquipmentChanged;
            PrimWpnSlot.EquipmentChanged += OnEquipmentChanged;
            SecWpnSlot.EquipmentChanged += OnEquipmentChanged;
            ShieldSlot.EquipmentChanged += OnEquipmentChanged;
            SpecialSlot.EquipmentChanged += OnEquipmentChanged;

            BodySlot.EquipmentSet += OnEquipmentSet;
            WingsSlot.EquipmentSet += OnEquipmentSet;
            PrimWpnSlot.EquipmentSet += OnEquipmentSet;
            SecWpnSlot.EquipmentSet += OnEquipmentSet;
            ShieldSlot.EquipmentSet += OnEquipmentSet;
            SpecialSlot.EquipmentSet += OnEquipmentSet;

            BodySlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            WingsSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            PrimWpnSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            SecWpnSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            ShieldSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            SpecialSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
        }

        // Filling happens on every call, whether or not subscription was needed.
        BodySlot.Fill(aircraft.Data);
        WingsSlot.Fill(aircraft.Data);
        PrimWpnSlot.Fill(aircraft.Data);
        SecWpnSlot.Fill(aircraft.Data);
        ShieldSlot.Fill(aircraft.Data);
        SpecialSlot.Fill(aircraft.Data);
    }

    /// <summary>
    /// Subscribes as Fill does, then fills the slots through FillNew instead of Fill.
    /// </summary>
    public void FillNew(Aircraft aircraft)
    {
        // Unlike Fill, subscription here does not depend on an allowCommands flag.
        if (!relaying)
        {
            relaying = true;
            BodySlot.EquipmentChanged += OnEquipmentChanged;
            WingsSlot.EquipmentChanged += OnEquipmentChanged;
            PrimWpnSlot.EquipmentChanged += OnEquipmentChanged;
            SecWpnSlot.EquipmentChanged += OnEquipmentChanged;
            ShieldSlot.EquipmentChanged += OnEquipmentChanged;
            SpecialSlot.EquipmentChanged += OnEquipmentChanged;

            BodySlot.EquipmentSet += OnEquipmentSet;
            WingsSlot.EquipmentSet += OnEquipmentSet;
            PrimWpnSlot.EquipmentSet += OnEquipmentSet;
            SecWpnSlot.EquipmentSet += OnEquipmentSet;
            ShieldSlot.EquipmentSet += OnEquipmentSet;
            SpecialSlot.EquipmentSet += OnEquipmentSet;

            BodySlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            WingsSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            PrimWpnSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            SecWpnSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            ShieldSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
            SpecialSlot.EquipmentUpgradeRequest += OnEquipmentUpgradeRequest;
        }

        BodySlot.FillNew(aircraft.Data);
        WingsSlot.FillNew(aircraft.Data);
        PrimWpnSlot.FillNew(aircraft.Data);
        SecWpnSlot.FillNew(aircraft.Data);
        ShieldSlot.FillNew(aircraft.Data);
        SpecialSlot.FillNew(aircraft.Data);
    }

    /// <summary>
    /// Refills only the primary weapon slot from the given data, leaving the other slots and the
    /// subscriptions as they are.
    /// </summary>
    public void RefreshPrimaryWeapon(AircraftData data)
    {
        PrimWpnSlot.Fill(data);
    }

    /// <summary>
    /// Does the same as RefreshPrimaryWeapon, for the secondary weapon slot.
    /// </summary>
    public void RefreshSecondaryWeapon(AircraftData data)
    {
        SecWpnSlot.Fill(data);
    }

    /// <summary>
    /// The three handlers forward slot and item unchanged; with no listener the ?. call does
    /// nothing.
    /// </summary>
    private void OnEquipmentChanged(EquipmentSlot slot, AircraftPartMenuItem item)
    {
        EquipmentChanged?.Invoke(slot, item);
    }

    private void OnEquipmentSet(EquipmentSlot slot, AircraftPartMenuItem item)
    {
        EquipmentSet?.Invoke(slot, item);
    }

    private void OnEquipmentUpgradeRequest(EquipmentSlot slot, AircraftPartMenuItem item)
    {
        EquipmentUpgradeRequest?.Invoke(slot, item);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clearing the flag lets the next fill after re-enabling subscribe again.
        relaying = false;

        // Removing a handler that was never added, as after a Fill with allowCommands false, has
        // no effect, so this runs unconditionally.
        BodySlot.EquipmentChanged -= OnEquipmentChanged;
        WingsSlot.EquipmentChanged -= OnEquipmentChanged;
        PrimWpnSlot.EquipmentChanged -= OnEquipmentChanged;
        SecWpnSlot.EquipmentChanged -= OnEquipmentChanged;
        ShieldSlot.EquipmentChanged -= OnEquipmentChanged;
        SpecialSlot.EquipmentChanged -= OnEquipmentChanged;

        BodySlot.EquipmentSet -= OnEquipmentSet;
        WingsSlot.EquipmentSet -= OnEquipmentSet;
        PrimWpnSlot.EquipmentSet -= OnEquipmentSet;
        SecWpnSlot.EquipmentSet -= OnEquipmentSet;
        ShieldSlot.EquipmentSet -= OnEquipmentSet;
        SpecialSlot.EquipmentSet -= OnEquipmentSet;

        BodySlot.EquipmentUpgradeRequest -= OnEquipmentUpgradeRequest;
        WingsSlot.EquipmentUpgradeRequest -= OnEquipmentUpgradeRequest;
        PrimWpnSlot.EquipmentUpgradeRequest -= OnEquipmentUpgradeRequest;
        SecWpnSlot.EquipmentUpgradeRequest -= OnEquipmentUpgradeRequest;
        ShieldSlot.EquipmentUpgradeRequest -= OnEquipmentUpgradeRequest;
        SpecialSlot.EquipmentUpgradeRequest -= OnEquipmentUpgradeRequest;
    }
}
