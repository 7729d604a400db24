/*
 * Runs the aircraft selection screen on top of AircraftsNavigator. It supplies the aircraft list
 * for the current mode and shows a difficulty menu when an aircraft is confirmed. StartRun then
 * turns the selection into either an arcade run or fresh adventure save data and loads the next
 * scene. A pilot without the help event key first gets a guided tour. The tour is a chain of
 * handlers in which each detaches itself, then either shows a message and attaches the next step
 * to MessagePanelClosed, or changes the selected aircraft and attaches the next step to
 * AircraftChanged. As a result, only one step listens at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

public class ChooseAircraftHandler : AircraftsNavigator
{
    [SerializeField]
    MenuNavigator difficultyMenuNavigator;

    /// <summary>
    /// These are the message sets for the tour: 1 opens it, Mil, Spc, Fan, Toy and Mec go with each
    /// family's aircraft, and 2 and 3 close it.
    /// </summary>
    [SerializeField] LocalizedString[] eventHelpMsgs_1;
    [SerializeField] LocalizedString[] eventHelpMsgs_2;
    [SerializeField] LocalizedString[] eventHelpMsgs_3;
    [SerializeField] LocalizedString[] eventHelpMsgs_Mil;
    [SerializeField] LocalizedString[] eventHelpMsgs_Spc;
    [SerializeField] LocalizedString[] eventHelpMsgs_Fan;
    [SerializeField] LocalizedString[] eventHelpMsgs_Toy;
    [SerializeField] LocalizedString[] eventHelpMsgs_Mec;

    protected override GameCore.Scenes ParentScene => GameCore.Scenes.MainMenu;

    protected override void Start()
    {
        base.Start();

        // Only pilots without the help event key see the tour; other pilots get navigation at
        // once.
        if (!GameCore.CurrentPilot.CheckKey(GameCore.PilotEventKeyHelpChooseAircraft))
        {
            StartCoroutine(ChooseAircraftHelp());
        }
        else
        {
            AllowNavigation(true, true);
        }
    }

    protected System.Collections.IEnumerator ChooseAircraftHelp()
    {
        // Waiting, before the message panel
        yield return new WaitForSeconds(1.5f);

        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventHelpMsgs_1);

        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += EventHelpMessage1PanelClosed;
    }

    /// <summary>
    /// The handler detaches first so it runs once per message close, then moves on to the help
    /// offer.
    /// </summary>
    void EventHelpMessage1PanelClosed()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= EventHelpMessage1PanelClosed;

        Help();
    }

    void Help()
    {
        // Navigation is disabled while the yes/no choice is shown, and option index 0 is Yes.
        AllowNavigation(false, true);
        UIUtilityCanvas.Instance.ChoicePanel.Display(
            1f,
            GameCore.ChoiceDictionary.ChooseAircraftHelpRequest,
            new LocalizedString[] { GameCore.ChoiceDictionary.OptionYes, GameCore.ChoiceDictionary.OptionNo });
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += HelpResponseChosen;
    }

    void HelpResponseChosen(int response)
    {
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= HelpResponseChosen;

        // The key is written on the first answer, whether yes or no, and saved through
        // PilotDataList, so the tour starts automatically only once per pilot. The check skips a
        // second save when the offer comes back after the tour.
        if (!GameCore.CurrentPilot.CheckKey(GameCore.PilotEventKeyHelpChooseAircraft))
        {
            GameCore.CurrentPilot.EventKeys[GameCore.PilotEventKeyHelpChooseAircraft] = true;
            PilotDataList.Update(GameCore.CurrentPilot);
        }

        if (response == 0) // Yes
        {
            Help_MilNavigation();
        }
        else // No
        {
            AllowNavigation(true, true);
        }
    }

    void Help_MilNavigation()
    {
        // The tour starts at index 0. If another aircraft is selected, the handler switches first
        // and shows the message only after AircraftChanged; otherwise it shows the message
        // directly.
        if (this.selectedAircraftIndex != 0)
        {
            this.selectedAircraftIndex = 0;
            ChangeAircraft();
            // The handler is attached after ChangeAircraft returns, so this step relies on
            // AircraftChanged being raised once the change has finished.
            AircraftChanged += AircraftChangedMil;
        }
        else
        {
            Help_Mil();
        }
    }

    void AircraftChangedMil(AircraftData shipData)
    {
        AircraftChanged -= AircraftChangedMil;
        Help_Mil();
    }

    void Help_Mil()
    {
        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventHelpMsgs_Mil);

        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_SpcNavigation;
    }

    void Help_SpcNavigation()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_SpcNavigation;

        // This loop steps forward from the current index to the first later aircraft whose family
        // name is Space, so the order of the aircraft list decides which aircraft the tour shows.
        do
        {
            this.selectedAircraftIndex++;
        } while (GetAircraftData(this.selectedAircraftIndex).Family.Name != "Space");

        ChangeAircraft();
        AircraftChanged += AircraftChangedSpc;
    }

    void AircraftChangedSpc(AircraftData shipData)
    {
        AircraftChanged -= AircraftChangedSpc;
        Help_Spc();
    }

    void Help_Spc()
    {
        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventHelpMsgs_Spc);

        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_FanNavigation;
    }

    void Help_FanNavigation()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_FanNavigation;

        // The search continues from where the Space step stopped, so a Fantasy aircraft is found
        // only if it comes after that one in the list; the Toy and Mecha steps chain the same way.
        do
        {
            this.selectedAircraftIndex++;
        } while (GetAircraftData(this.selectedAircraftIndex).Family.Name != "Fantasy");

        ChangeAircraft();
        AircraftChanged += AircraftChangedFan;
    }

    void AircraftChangedFan(AircraftData shipData)
    {
        AircraftChanged -= AircraftChangedFan;
        Help_Fan();
    }

    void Help_Fan()
    {
        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventHelpMsgs_Fan);

        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_ToyNavigation;
    }

    void Help_ToyNavigation()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_ToyNavigation;

        do
        {
            this.selectedAircraftIndex++;
        } while (GetAircraftData(this.selectedAircraftIndex).Family.Name != "Toy");

        ChangeAircraft();
        AircraftChanged += AircraftChangedToy;
    }

    void AircraftChangedToy(AircraftData shipData)
    {
        AircraftChanged -= AircraftChangedToy;
        Help_Toy();
    }

    void Help_Toy()
    {
        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventHelpMsgs_Toy);

        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_MecNavigation;
    }

    void Help_MecNavigation()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_MecNavigation;

        do
        {
            this.selectedAircraftIndex++;
        } while (GetAircraftData(this.selectedAircraftIndex).Family.Name != "Mecha");

        ChangeAircraft();
        AircraftChanged += AircraftChangedMec;
    }

    void AircraftChangedMec(AircraftData shipData)
    {
        AircraftChanged -= AircraftChangedMec;
        Help_Mec();
    }

    void Help_Mec()
    {
        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventHelpMsgs_Mec);

        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_Ending_1;
    }

    void Help_Ending_1()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_Ending_1;
        // After the last family, the selection goes back to the first aircraft before the closing
        // messages.
        this.selectedAircraftIndex = 0;

        ChangeAircraft();
        AircraftChanged += Help_Ending_2;
    }

    void Help_Ending_2(AircraftData shipData)
    {
        AircraftChanged -= Help_Ending_2;

        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventHelpMsgs_2);

        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_Ending_3;
    }

    void Help_Ending_3()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_Ending_3;

        // The final message follows straight after the second closing message.
        Help_Ending_4();
    }

    System.Collections.IEnumerator DemoSimulation()
    {
        yield return new WaitForSeconds(1f);

        StartSimulation();

        yield return new WaitForSeconds(6f);

        StopSimulation();

        yield return new WaitForSeconds(1f);

        Help_Ending_4();
    }

    void Help_Ending_4()
    {
        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventHelpMsgs_3);

        // Closing this last message reuses the first step's handler, which offers the help choice
        // again.
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += EventHelpMessage1PanelClosed;
    }

    protected override AircraftData[] GetAircraftsData()
    {
        // Arcade and Adventure read separate aircraft databases, and any other mode gives an empty
        // list.
        if (GameCore.ChooseAircraftMode == GameCore.ChooseAircraftModes.Arcade)
        {
            return GameCore.ArcadeAircraftsDB.Aircrafts;
        }
        else if (GameCore.ChooseAircraftMode == GameCore.ChooseAircraftModes.Adventure)
        {
            return GameCore.AdventureAircraftsDB.Aircrafts;
        }
        else { return new AircraftData[0]; }
    }

    protected override void StartTransitioning()
    {
        base.StartTransitioning();
    }

    protected override void EndTransitioning()
    {
        base.EndTransitioning();
    }

    protected override void EmptyAircraftSelected()
    {
    }

    protected override void ConfirmAircraft()
    {
        // The difficulty menu takes over, and its cancel event leads back here through
        // DifficultyCanceled.
        difficultyMenuNavigator.gameObject.SetActive(true);
        difficultyMenuNavigator.PlayerCanceled += DifficultyCanceled;
    }

    public void StartRun(GameDifficulty difficulty)
    {
        // Modes other than Arcade and Adventure start nothing.
        if (GameCore.ChooseAircraftMode == GameCore.ChooseAircraftModes.Arcade)
        {
            StartArcade(difficulty);
        }
        else if (GameCore.ChooseAircraftMode == GameCore.ChooseAircraftModes.Adventure)
        {
            StartAdventure(difficulty);
        }
    }

    void StartArcade(GameDifficulty difficulty)
    {
        var aircraftData = GetAircraftData(this.selectedAircraftIndex);
        RunData runData = GameCore.CurrentRunData;
        // The run covers the whole arcade stage list, with a save copy built from the chosen
        // aircraft.
        runData.InitializeRun(GameCore.ArcadeStages.List, difficulty, AircraftSaveData.CreateFromAircraftData(aircraftData), RunData.RunModes.Arcade, GameCore.Scenes.MainMenu);
        // The null-conditional call skips the scene change when no TransitionManager instance
        // exists.
        TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.GameLevel);
    }

    void DifficultyCanceled()
    {
        // Detaching here keeps the next ConfirmAircraft call from adding a second handler.
        difficultyMenuNavigator.PlayerCanceled -= DifficultyCanceled;
        difficultyMenuNavigator.gameObject.SetActive(false);
        BackToNavigation();
    }

    public void StartAdventure(GameDifficulty difficulty)
    {
        var aircraftData = GetAircraftData(this.selectedAircraftIndex);
        AdventureData adventureData = new AdventureData();

        adventureData.Aircrafts = new List<AircraftBuildData>();
        // Empty slots are built first, and the chosen build goes into slot 0 below, so with 3
        // starting slots the list becomes build, null, null.
        for (int i = 0; i < GameCore.AdventureStartingSlots; i++)
            adventureData.Aircrafts.Add(null);

        adventureData.InventoryItems = new List<InventoryItemData>();
        AircraftBuildData aircraftBuildData = new AircraftBuildData();

        // Each part of the chosen aircraft becomes an inventory item, and the build refers to the
        // item's part ID.
        InventoryItemData itemData = InventoryItemData.Create(aircraftData.Body.ID);
        adventureData.InventoryItems.Add(itemData);
        aircraftBuildData.BodyID = itemData.AircraftPartID;

        itemData = InventoryItemData.Create(aircraftData.Wings.ID);
        adventureData.InventoryItems.Add(itemData);
        aircraftBuildData.WingsID = itemData.AircraftPartID;

        itemData = InventoryItemData.Create(aircraftData.PrimaryWeapon.ID);
        adventureData.InventoryItems.Add(itemData);
        aircraftBuildData.PrimWpnID = itemData.AircraftPartID;

        // Secondary weapon, shield and special action are optional; the Unity object check skips
        // each one that is unset, leaving that ID in the build unassigned.
        if (aircraftData.SecondaryWeapon)
        {
            itemData = InventoryItemData.Create(aircraftData.SecondaryWeapon.ID);
            adventureData.InventoryItems.Add(itemData);
            aircraftBuildData.SecWpnID = itemData.AircraftPartID;
        }

        if (aircraftData.Shield)
        {
            itemData = InventoryItemData.Create(aircraftData.Shield.ID);
            adventureData.InventoryItems.Add(itemData);
            aircraftBuildData.ShieldID = itemData.AircraftPartID;
        }

        if (aircraftData.SpecialAction)
        {
            itemData = InventoryItemData.Create(aircraftData.SpecialAction.ID);
            adventureData.InventoryItems.Add(itemData);
            aircraftBuildData.SpecialActionID = itemData.AircraftPartID;
        }

        // The starting stage is the one whose family area index matches the chosen aircraft's
        // family.
        var startingStage = GameCore.AdventureStartStagesDB.List.Find(x => x.Family.AreaIndex == aircraftData.Family.AreaIndex);

        adventureData.StageStatuses = new List<StageStatusData>();
        foreach (var item in GameCore.AdventureStagesDB.List)
        {
            // Only that stage starts unlocked, and if no starting stage matched, every stage
            // starts locked.
            var unlocked = startingStage != null && startingStage.Stage.StageID == item.StageID;
            adventureData.StageStatuses.Add(new StageStatusData
            {
                MaxScore = 0,
                StageID = item.StageID,
                Unlocked = unlocked,
            });
        }

        adventureData.Aircrafts[0] = aircraftBuildData;
        adventureData.AreaIndex = aircraftData.Family.AreaIndex;
        adventureData.StageIndex = 0;
        // MainMenuSceneHandler reads a non-empty Difficulty as a saved adventure.
        adventureData.Difficulty = difficulty.ID;
        adventureData.StartingFamily = aircraftData.Family.ID;
        // This replaces any earlier adventure of the pilot and saves it before the map scene
        // loads.
        GameCore.CurrentPilot.AdventureData = adventureData;
        PilotDataList.Update(GameCore.CurrentPilot);

        TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.AdventureMap);
    }
}
