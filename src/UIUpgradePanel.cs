/*
 * Shows one aircraft part on the upgrade panel: FillData sets the preview sprite, shows only the
 * slot matching the part's type, and hands that slot the same part at the given level and at level
 * + 1 so the two can be compared. Weapons go to the primary or secondary slot according to their
 * Slot value.
 */
using UnityEngine;
using UnityEngine.UI;

//Panel that shows data on the upgrade panel
public class UIUpgradePanel : ChoicePanelManager
{
    [SerializeField]
    private Image PreviewImage; //Preview image of the current data

    [SerializeField]
    private UIAircraftPartBody BodySlot; //Generic

    [SerializeField]
    private UIAircraftPartWings WingsSlot; //Generic

    [SerializeField]
    private UIAircraftPartWeapon PrimWpnSlot; //Generic

    [SerializeField]
    private UIAircraftPartWeapon SecWpnSlot; //Generic

    [SerializeField]
    private UIAircraftPartShield ShieldSlot; //Generic

    [SerializeField]
    private UIAircraftPartSpecial SpecialSlot; //Generic

    //Fill panel with data
    public void FillData(AircraftPartData part, int level)
    {
        // Each cast yields null unless part is of that type. Both weapon casts give the same
        // object and are told apart only by the Slot checks below.
        var bodyPartData = part as AircraftBodyData;
        var wingAircraftPartData = part as AircraftWingsData;
        var primWpnAircraftPartData = part as AircraftWeaponData;
        var secWpnAircraftPartData = part as AircraftWeaponData;
        var shieldAircraftPartData = part as AircraftShieldData;
        var specialActionData = part as SpecialActionData;

        // An is check on a null reference is false, so each flag is true only when its cast
        // succeeded.
        var isBody = bodyPartData is AircraftBodyData;
        var isWings = wingAircraftPartData is AircraftWingsData;
        var isPrimWpn = primWpnAircraftPartData is AircraftWeaponData && primWpnAircraftPartData.Slot == AircraftWeaponData.WeaponSlot.Primary;
        var isSecWpn = secWpnAircraftPartData is AircraftWeaponData && secWpnAircraftPartData.Slot == AircraftWeaponData.WeaponSlot.Secondary;
        var isShield = shieldAircraftPartData is AircraftShieldData;
        var isSpecial = specialActionData is SpecialActionData;


        // A null part throws here, before any slot is touched.
        PreviewImage.sprite = part.PreviewImage;

        // Every slot gets an active state on each call, so a slot shown for an earlier part is
        // hidden again.
        BodySlot.gameObject.SetActive(isBody);
        WingsSlot.gameObject.SetActive(isWings);
        PrimWpnSlot.gameObject.SetActive(isPrimWpn);
        SecWpnSlot.gameObject.SetActive(isSecWpn);
        ShieldSlot.gameObject.SetActive(isShield);
        SpecialSlot.gameObject.SetActive(isSpecial);


        // Only the first true flag's slot is filled. For example, level 2 puts level 2 stats
        // beside level 3 stats.
        if (isBody)
        {
            BodySlot.SetComparisonData(bodyPartData, level, bodyPartData, level + 1);
        }
        else if (isWings)
        {
            WingsSlot.SetComparisonData(wingAircraftPartData, level, false, wingAircraftPartData, level + 1);
        }
        else if (isPrimWpn)
        {
            PrimWpnSlot.SetComparisonData(primWpnAircraftPartData, level, primWpnAircraftPartData, level + 1);
        }
        else if (isSecWpn)
        {
            SecWpnSlot.SetComparisonData(secWpnAircraftPartData, level, secWpnAircraftPartData, level + 1);
        } 
        else if (isShield)
        {
            ShieldSlot.SetComparisonData(shieldAircraftPartData, level, shieldAircraftPartData, level + 1);
        }
        else if (isSpecial)
        {
            SpecialSlot.SetComparisonData(specialActionData, level, specialActionData, level + 1);
        }
    }
}
