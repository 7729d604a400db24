/*
 * Asset holding localized strings, set in the editor, for requests such as deleting a pilot or
 * aircraft, upgrading a part or restarting a stage.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "ScriptableObjects/ChoiceStrings")]
public class ChoiceStrings : ScriptableObject
{
    public LocalizedString DeletePilotRequest;
    public LocalizedString DeletePilotConfirmation;
    public LocalizedString OverwriteAdventureDataRequest;
    public LocalizedString DeleteAircraftRequest;
    public LocalizedString DeleteAircraftDenied;
    public LocalizedString UpgradePartRequest;
    public LocalizedString RestartStageRequest;
    public LocalizedString StartTutorialRequest;
    public LocalizedString ChooseAircraftHelpRequest;
    public LocalizedString AdventureHelpRequest;
    public LocalizedString WorkshopHelpRequest;
    /// <summary>
    /// Option labels shared by all the requests above rather than one set per request.
    /// </summary>
    public LocalizedString OptionYes;
    public LocalizedString OptionNo;
    public LocalizedString OptionOk;
}
