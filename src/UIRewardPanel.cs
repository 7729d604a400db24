/*
 * Shows a reward for one aircraft part by setting its preview and family logo, enabling only the
 * slot widget that matches the part's type, and filling that slot at level 0. Weapons go to the
 * primary or secondary slot according to their Slot value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRewardPanel : UIPanel
{
    [SerializeField] private Image FamilyLogo, PreviewImage;
    [SerializeField] private UIAircraftPartBody BodySlot;
    [SerializeField] private UIAircraftPartWings WingsSlot;
    [SerializeField] private UIAircraftPartWeapon PrimWpnSlot;
    [SerializeField] private UIAircraftPartWeapon SecWpnSlot;
    [SerializeField] private UIAircraftPartShield ShieldSlot;
    [SerializeField] private UIAircraftPartSpecial SpecialSlot;

    public void FillData(AircraftPartData part)
    {
        // Each flag comes from the part's runtime type; a part whose type matches none of these
        // leaves every slot hidden.
        bool isBody = part is AircraftBodyData;
        bool isWings = part is AircraftWingsData;
        bool isPrimWpn = ((part is AircraftWeaponData) && ((part as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Primary));
        bool isSecWpn = ((part is AircraftWeaponData) && ((part as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Secondary));
        bool isShield = part is AircraftShieldData;
        bool isSpecial = part is SpecialActionData;

        PreviewImage.sprite = part.PreviewImage;
        FamilyLogo.sprite = part.Family.Logo;

        BodySlot.gameObject.SetActive(isBody);
        WingsSlot.gameObject.SetActive(isWings);
        PrimWpnSlot.gameObject.SetActive(isPrimWpn);
        SecWpnSlot.gameObject.SetActive(isSecWpn);
        ShieldSlot.gameObject.SetActive(isShield);
        SpecialSlot.gameObject.SetActive(isSpecial);

        // The else-if chain fills only the first matching slot, always at level 0, using the same
        // type test that made it visible.
        if (isBody) BodySlot.SetSingleData(part as AircraftBodyData, 0);
        else if (isWings) WingsSlot.SetSingleData(part as AircraftWingsData, 0);
        else if (isPrimWpn) PrimWpnSlot.SetSingleData(part as AircraftWeaponData, 0);
        else if (isSecWpn) SecWpnSlot.SetSingleData(part as AircraftWeaponData, 0);
        else if (isShield) ShieldSlot.SetSingleData(part as AircraftShieldData, 0);
        else if (isSpecial) SpecialSlot.SetSingleData(part as SpecialActionData, 0);
    }
}
