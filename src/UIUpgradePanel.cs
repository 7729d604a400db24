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
        var bodyPartData = part as AircraftBodyData;
        var wingAircraftPartData = part as AircraftWingsData;
        var primWpnAircraftPartData = part as AircraftWeaponData;
        var secWpnAircraftPartData = part as AircraftWeaponData;
        var shieldAircraftPartData = part as AircraftShieldData;
        var specialActionData = part as SpecialActionData;

        var pbool = bodyPartData is AircraftBodyData;
        var wbool = wingAircraftPartData is AircraftWingsData;
        // Primary and secondary both cast to AircraftWeaponData, so the Slot value is what tells
        // them apart.
        var pwbool = primWpnAircraftPartData is AircraftWeaponData && (primWpnAircraftPartData as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Primary;
        var swbool = secWpnAircraftPartData is AircraftWeaponData && (secWpnAircraftPartData as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Secondary;
        var sbool = shieldAircraftPartData is AircraftShieldData;
        var spespecificbool = specialActionData is SpecialActionData;


        // Assumes part is not null; a null part would fail here.
        PreviewImage.sprite = part.PreviewImage;

        // At most one slot is shown, since a part has only one of these types.
        BodySlot.gameObject.SetActive(pbool);
        WingsSlot.gameObject.SetActive(wbool);
        PrimWpnSlot.gameObject.SetActive(pwbool);
        SecWpnSlot.gameObject.SetActive(swbool);
        ShieldSlot.gameObject.SetActive(sbool);
        SpecialSlot.gameObject.SetActive(spespecificbool);


        if (pbool)
        {
            // Compares the part at the given level with the same part one level up.
            BodySlot.SetComparisonData(bodyPartData, level, bodyPartData, level + 1);
        }
        else if (wbool)
        {
            // Wings take an extra flag that the other slots do not; it is always false here.
            WingsSlot.SetComparisonData(wingAircraftPartData, level, false, wingAircraftPartData, level + 1);
        }
        else if (pwbool)
        {
            PrimWpnSlot.SetComparisonData(primWpnAircraftPartData, level, primWpnAircraftPartData, level + 1);
        }
        else if (swbool)
        {
            SecWpnSlot.SetComparisonData(secWpnAircraftPartData, level, secWpnAircraftPartData, level + 1);
        } 
        else if (sbool)
        {
            ShieldSlot.SetComparisonData(shieldAircraftPartData, level, shieldAircraftPartData, level + 1);
        }
        else if (spespecificbool)
        {
            SpecialSlot.SetComparisonData(specialActionData, level, specialActionData, level + 1);
        }
    }
}
