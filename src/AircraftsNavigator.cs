using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;


/// <summary>
/// Represents a navigation abstract base class that allows going
/// to the next or previous aircraft and showing information about them.
/// Handles instantiation, conformation and information displod aircrafts.
/// </summary>
public abstract class AircraftsNavigator : MonoBehaviour
{
    /// <summary>
    /// A reusable delegate for when the player changed a spaceship.
    /// </summary>
    /// <param name="shipData"></param>
    public delegate void AircraftDataDelegate(AircraftData shipData);


    /// <summary>
    /// Specifies where the aircrafts' position is located.
    /// </summary>
    [SerializeField]
    private Vector3 aircraftPosition;


    /// <summary>
    /// Specifies the rotation of the aircrafts on initialization.
    /// </summary>
    [SerializeField]
    private Quaternion aircraftRotation;


    /// <summary>
    /// Determines the distance between each aircrafts on initialization.
    /// </summary>
    [SerializeField]
    private float aircraftDistance;


    /// <summary>
    /// The main camera of the scene.
    /// </summary>
    [SerializeField]
    private Camera mainCamera;


    /// <summary>
    /// Defines position offset for the camera when navigating.
    /// </summary>
    [SerializeField]
    private Vector3 cameraPositionOffset;


    /// <summary>
    /// Defines the duration FROM the camera will be able to
    /// change position TO the camera can change position again.
    /// </summary>
    [SerializeField]
    private float transitionTime;


    /// <summary>
    /// Defines the rotation speed of the camera when previewing.
    /// </summary>
    [SerializeField]
    private float cameraRotationSpeed;


    /// <summary>
    /// Defines the default movement behavior of the spaceships when previewing is launched.
    /// </summary>
    [SerializeField]
    private MoveMode movementAI;


    /// <summary>
    /// Defines the default primary firing behavior of the spaceships when previewing is launched.
    /// </summary>
    [SerializeField]
    private PrimaryFireMode primaryFireAI;


    /// <summary>
    /// Defines the default secondary firing behavior of the spaceships when previewing is launched.
    /// </summary>
    [SerializeField]
    private SecondaryFireMode secondaryFireAI;


    /// <summary>
    /// Defines the default shield behavior of the spaceships when previewing is launched.
    /// </summary>
    [SerializeField]
    private ShieldMode shieldAI;


    /// <summary>
    /// Defines the default evasion behavior of the spaceships when previewing is launched.
    /// </summary>
    [SerializeField]
    private EvasionMode evasionAI;


    /// <summary>
    /// Defines the default special action behavior of the spaceships when previewing is launched.
    /// </summary>
    [SerializeField]
    private SpecialMode specialActionAI;


    /// <summary>
    /// The UI Panel that shows information about the current spaceship.
    /// </summary>
    [SerializeField]
    protected UIShipStatsViewer statsViewer;


    /// <summary>
    /// Contains the index of the currently selected aircraft.
    /// </summary>
    protected int selectedAircraftIndex;


    /// <summary>
    /// Represents the aircrafts ready for navigation and selection.
    /// </summary>
    protected List<GameObject> aircrafts;


    /// <summary>
    /// Contains all the data for instantiating and selecting aircrafts.
    /// </summary>
    protected AircraftData[] aircraftsData;


    /// <summary>
    /// Contains the localization of the string for
    /// the prompt of going back to the upper menu.
    /// </summary>
    protected string backToMenuActionString = "Act_BackToMenu";   


    /// <summary>
    /// Determines if aircraft navigation is currently allowed.
    /// </summary>
    protected bool isNavigationAllowed;


    /// <summary>
    /// Determines if aircraft simulation is currently in progress.
    /// </summary>
    private bool isSimulating;


    /// <summary>
    /// Contains the position of the camera BEFORE simulating an aircraft.
    /// </summary>
    private Vector3 cameraPosition;


    /// <summary>
    /// Contains the rotation of the camera BEFORE simulating an aircraft.
    /// </summary>
    private Quaternion cameraRotation;


    /// <summary>
    /// Specifies the scene from which the derived class is called from.
    /// </summary>
    protected abstract GameCore.Scenes ParentScene { get; }


    /// <summary>
    /// Requires the aircrafts data from the derived class.
    /// This is where each derived class will differ.
    /// </summary>
    /// <returns></returns>
    protected abstract AircraftData[] GetAircraftsData();


    /// <summary>
    /// Defines the behavior when an empty aircraft node is selected.
    /// This is where each derived class will differ.
    /// </summary>
    protected abstract void EmptyAircraftSelected();


    /// <summary>
    /// Defines the behavior when the player confirms a current aircraft.
    /// This is where each derived class will differ.
    /// </summary>
    protected abstract void ConfirmAircraft();


    /// <summary>
    /// Invoked when the player moves to another aircraft.
    /// </summary>
    public event AircraftDataDelegate AircraftChanged;


    /// <summary>
    /// Player flight input stays off while browsing the hangar, and the flight view starts out in
    /// the transitioning state with back view as current.
    /// </summary>
    protected virtual void Awake()
    {
        GameCore.PlayerInput.Disable();

        GameCore.NextFlightMode = GameCore.View.Transitioning;
        GameCore.CurrentFlightMode = GameCore.View.BackView;
    }

    
    protected virtual void Start()
    {
        InstantiateAircrafts();

        // With no aircraft data the camera and index are left alone, because ChangeAircraft
        // indexes into the list and would throw on an empty one.
        if (aircrafts.Count > 0)
        {
            // The camera is placed on the first ship before ChangeAircraft, so the lerp there
            // starts and ends at the same point. It still raises AircraftChanged and re-enables
            // navigation after transitionTime.
            mainCamera.transform.position = aircrafts[0].transform.position + cameraPositionOffset;
            mainCamera.transform.LookAt(aircrafts[0].transform);
            selectedAircraftIndex = 0;
            ChangeAircraft();
        }
    }


    /// <summary>
    /// Rebuilds the row from scratch. Earlier containers are destroyed first, so RefreshAircrafts
    /// can run more than once without piling up objects.
    /// </summary>
    private void InstantiateAircrafts()
    {
        // Ships are laid out along X from 0 in steps of aircraftDistance, and aircraftPosition.x
        // is not used. For example, a distance of 10 with three ships gives X = 0, 10, 20.
        float horizontalPosition = 0;

        if (aircrafts != null)
        {
            for (int i = aircrafts.Count - 1; i >= 0; i--)
            {
                Destroy(aircrafts[i]);
            }
        }
        
        aircrafts = new List<GameObject>();
        aircraftsData = GetAircraftsData();

        for (int i = 0; i < aircraftsData.Length; i++)
        {
            AircraftData data = aircraftsData[i];

            // Calculate the position that will hold the aircraft
            Vector3 position = new Vector3(horizontalPosition, aircraftPosition.y, aircraftPosition.z);

            // Instantiate container
            GameObject newAircraft = new GameObject(data.Name);
            newAircraft.transform.position = position;
            newAircraft.transform.rotation = aircraftRotation;

            // Instantiate data
            data.Instantiate(newAircraft);
            // A slot whose data produced no body becomes null, but its container is still added.
            // This keeps aircrafts and aircraftsData index-aligned, and the null slot later routes
            // Confirm to EmptyAircraftSelected and blocks the preview.
            if (data.Body == null) aircraftsData[i] = null;

            // Save
            aircrafts.Add(newAircraft);
            horizontalPosition += aircraftDistance;
        }
    }


    protected void RefreshAircrafts()
    {
        InstantiateAircrafts();
        ChangeAircraft();
    }
    
    
    /// <summary>
    /// Retrieves the aircraft data of the given index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    protected AircraftData GetAircraftData(int index)
    {
        if (index >= 0 && index < aircraftsData.Length)
        {
            return aircraftsData[index];
        }

        return null;
    }


    /// <summary>
    /// Changes the aircraft data of the given index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    protected void SetAircraftData(int index, AircraftData data)
    {
        if (index >= 0 && index < aircraftsData.Length)
        {
            aircraftsData[index] = data;
        }
    }


    /// <summary>
    /// Retrieves the aircraft component of the given index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    protected Aircraft GetAircraft(int index)
    {
        // The bounds check uses aircraftsData while reading aircrafts, which relies on both having
        // the same length as built above.
        if (index >= 0 && index < aircraftsData.Length)
        {            
            return aircrafts[index].GetComponent<Aircraft>();
        }

        return null;
    }

    
    /// <summary>
    /// Move is polled every frame rather than handled as an event. Holding the stick keeps
    /// stepping, but only once per camera transition, because the transition clears
    /// isNavigationAllowed.
    /// </summary>
    protected virtual void Update()
    {
        if (!isNavigationAllowed)
        {
            return;
        }

        NavigateAircrafts();
    }


    /// <summary>
    /// Allows or disallows the player to navigate aircrafts.
    /// </summary>
    /// <param name="allow"></param>
    /// <param name="affectMenuInput"></param>
    protected virtual void AllowNavigation(bool allow, bool affectMenuInput)
    {
        // Allowing
        if (allow)
        {
            // Handlers are added on every call with allow = true, so each such call must be
            // balanced by a disallow call. Otherwise Confirm, Info and Cancel fire more than once.
            isNavigationAllowed = true;

            if (affectMenuInput)
            {
                GameCore.PlayerInput.Menu.Enable();
            }

            // Input
            GameCore.PlayerInput.Menu.Confirm.performed += SelectAircraft;
            GameCore.PlayerInput.Menu.Info.performed += StartSimulation;
            GameCore.PlayerInput.Menu.Cancel.performed += CloseScene;

            // Prompts
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Menu.Cancel,
                LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", backToMenuActionString),
                GameCore.Restrictions.None);

            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Menu.Info,
                LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_StartPreview"),
                GameCore.Restrictions.None);

            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Menu.Confirm,
                LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Select"),
                GameCore.Restrictions.None);

            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Menu.Move,
                LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChooseAircraft"),
                GameCore.Restrictions.Horizontal);
        }

        // Disallowing
        else
        {
            isNavigationAllowed = false;

            if (affectMenuInput)
            {
                GameCore.PlayerInput.Menu.Disable();
            }
            
            // Input
            GameCore.PlayerInput.Menu.Confirm.performed -= SelectAircraft;
            GameCore.PlayerInput.Menu.Info.performed -= StartSimulation;
            GameCore.PlayerInput.Menu.Cancel.performed -= CloseScene;

            // Prompts
            UIUtilityCanvas.Instance.PromptPanel.Clear();
        }
    }

    
    /// <summary>
    /// Navigates currently highlighted item.
    /// </summary>
    private void NavigateAircrafts()
    {
        // Polling Move while the Menu map is disabled would read no input, so it is skipped.
        if (!GameCore.PlayerInput.Menu.Move.enabled)
        {
            return;
        }

        // Right
        Vector2 input = GameCore.PlayerInput.Menu.Move.ReadValue<Vector2>();
        // The 0.5 dead zone ignores light stick drift. Both ends wrap, so moving right from the
        // last ship goes to index 0.
        if (input.x > 0.5f)
        {
            if (selectedAircraftIndex == aircrafts.Count - 1)
            {
                selectedAircraftIndex = 0;
            }

            else
            {
                selectedAircraftIndex += 1;
            }

            ChangeAircraft();
        }

        // Left
        else if (input.x < -0.5f)
        {
            if (selectedAircraftIndex == 0)
            {
                selectedAircraftIndex = aircrafts.Count - 1;
            }

            else
            {
                selectedAircraftIndex -= 1;
            }

            ChangeAircraft();
        }
    }


    /// <summary>
    /// Signals that the given aircraft index is now the current aircraft.
    /// </summary>
    protected void ChangeAircraft()
    {
        // Get the current position
        Vector3 toPosition = aircrafts[selectedAircraftIndex].transform.position;

        // Move camera
        StartCoroutine(MoveCameraForShipSelection(toPosition));
    }


    /// <summary>
    /// Moves the camera between two aircrafts.
    /// </summary>
    /// <param name="toPosition"></param>
    /// <returns></returns>
    private IEnumerator MoveCameraForShipSelection(Vector3 toPosition)
    {
        // The do-while always runs at least one frame, even when transitionTime is 0. Lerp clamps
        // t / transitionTime above 1, so the camera ends exactly on endPosition. For example, 0.5
        // s at 60 fps takes about 30 frames.
        float t = 0;
        Vector3 startPosition = mainCamera.transform.position;
        Vector3 endPosition = new Vector3(toPosition.x + cameraPositionOffset.x,
                                          toPosition.y + cameraPositionOffset.y,
                                          toPosition.z + cameraPositionOffset.z);

        // Navigation is blocked for the whole move so a new move cannot start a second overlapping
        // coroutine.
        StartTransitioning();
        do
        {
            t += Time.deltaTime;
            mainCamera.transform.position = Vector3.Lerp(startPosition, endPosition, t / transitionTime);
            yield return null;
        }
        while (t <= transitionTime);

        // The camera keeps its old rotation while sliding and only turns toward the ship once it
        // has arrived.
        mainCamera.transform.LookAt(aircrafts[selectedAircraftIndex].transform);
        // Listeners get null for a slot whose body failed to build.
        AircraftChanged?.Invoke(GetAircraftData(selectedAircraftIndex));
        EndTransitioning();
    }


    /// <summary>
    /// Prevents navigation.
    /// </summary>
    protected virtual void StartTransitioning() => isNavigationAllowed = false;


    /// <summary>
    /// Allows navigation.
    /// </summary>
    protected virtual void EndTransitioning() => isNavigationAllowed = true;


    /// <summary>
    /// A navigation confirmation.
    /// </summary>
    /// <param name="obj"></param>
    private void SelectAircraft(InputAction.CallbackContext obj)
    {
        // Ignores Confirm while the camera is still moving.
        if (!isNavigationAllowed)
        {
            return;
        }

        // Navigation input is dropped before the derived handler runs, so the handler decides when
        // to call BackToNavigation.
        AllowNavigation(false, false);

        // Aircraft is NULL
        if (aircraftsData[selectedAircraftIndex] == null)
        {
            EmptyAircraftSelected();
        }

        // Aircraft is NOT NULL
        else
        {
            ConfirmAircraft();
        }
    }


    /// <summary>
    /// When player wants to launch the simulation of an aircraft.
    /// </summary>
    /// <param name="obj"></param>
    private void StartSimulation(InputAction.CallbackContext obj)
    {
        if (!isNavigationAllowed)
        {
            return;
        }

        // Empty slots cannot be previewed.
        if (aircraftsData[selectedAircraftIndex] != null)
        {
            AllowNavigation(false, false);
            StartSimulation();
            // AllowNavigation(false) has already removed StartSimulation from Info, so the same
            // button now toggles the preview off.
            GameCore.PlayerInput.Menu.Info.performed += StopSimulation;

            UIUtilityCanvas.Instance.PromptPanel.Clear();
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Menu.Info,
                LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_StopPreview"),
                GameCore.Restrictions.None);
        }
    }


    /// <summary>
    /// Returns back to the upper menu.
    /// </summary>
    /// <param name="obj"></param>
    private void CloseScene(InputAction.CallbackContext obj)
    {
        // If TransitionManager.Instance is null no scene loads, and navigation stays disabled.
        AllowNavigation(false, false);
        TransitionManager.Instance?.SetNewScene((int)ParentScene);
    }


    /// <summary>
    /// Confirms the current aircraft.
    /// </summary>
    /// <param name="obj"></param>
    private void ConfirmAircraft(InputAction.CallbackContext obj)
    {
        // Unsubscribes the pair that a confirm phase is expected to have subscribed, so the
        // handlers do not accumulate.
        GameCore.PlayerInput.Menu.Confirm.performed -= ConfirmAircraft;
        GameCore.PlayerInput.Menu.Cancel.performed -= BackToNavigation;

        UIUtilityCanvas.Instance.PromptPanel.Clear();

        StopSimulation();
        ConfirmAircraft();
    }


    /// <summary>
    /// Starts simulating a flight scene with the current aircraft.
    /// </summary>
    protected virtual void StartSimulation()
    {
        // Get the current aircraft
        GameObject obj = aircrafts[selectedAircraftIndex];

        // Add an automatic input handler
        AutomatedInputHandler inputHandler = obj.GetComponent<AutomatedInputHandler>();
        // Stats panels are hidden during the preview and shown again in StopSimulation.
        statsViewer.HideAllPanels();

        // Just this time we must add stuff
        if (inputHandler == null)
        {
            // AI modes are applied only when the component is first added. Later previews of the
            // same ship re-enable the existing handler with its earlier settings.
            inputHandler = obj.AddComponent<AutomatedInputHandler>();
            inputHandler.SetAI(movementAI, primaryFireAI, secondaryFireAI, shieldAI, evasionAI, specialActionAI);

            // Because of the nature of the center menu, some UI will not even be initialized
            inputHandler.IgnoreShieldCharge = true;
            inputHandler.IgnoreSpecialActionCharge = true;
        }
        
        // The component is already there
        else
        {
            inputHandler.enabled = true;
        }

        // Setup for previewing
        cameraPosition = mainCamera.transform.position;
        cameraRotation = mainCamera.transform.rotation;
        StartCoroutine(MoveCameraForShipSimulation());
    }


    /// <summary>
    /// Moves the camera around the aircraft.
    /// </summary>
    /// <returns></returns>
    private IEnumerator MoveCameraForShipSimulation()
    {
        isSimulating = true;
        while (isSimulating)
        {
            // Translating sideways in local space while looking at the ship each frame makes the
            // camera circle it.
            mainCamera.transform.Translate(Vector3.left * cameraRotationSpeed * Time.deltaTime);
            mainCamera.transform.LookAt(aircrafts[selectedAircraftIndex].transform);
            yield return null;
        }
    }


    /// <summary>
    /// Ends the current simulation.
    /// </summary>
    /// <param name="obj"></param>
    private void StopSimulation(InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Info.performed -= StopSimulation;

        UIUtilityCanvas.Instance.PromptPanel.Clear();

        StopSimulation();
        BackToNavigation();
    }


    /// <summary>
    /// Ends the current simulation.
    /// </summary>
    protected virtual void StopSimulation()
    {
        // This requires that StartSimulation ran for the current index, because the handler
        // component only exists after that.
        aircrafts[selectedAircraftIndex].GetComponent<AutomatedInputHandler>().enabled = false;
        // Clearing the flag ends the orbit coroutine at its next loop check, so the restored
        // camera pose below is not moved again.
        isSimulating = false;

        statsViewer.ShowAllPanels();

        mainCamera.transform.position = cameraPosition;
        mainCamera.transform.rotation = cameraRotation;
    }


    /// <summary>
    /// Returns back to navigation when cancelling the confirm existing ship phase.
    /// </summary>
    /// <param name="obj"></param>
    private void BackToNavigation(InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Confirm.performed -= ConfirmAircraft;
        GameCore.PlayerInput.Menu.Cancel.performed -= BackToNavigation;

        UIUtilityCanvas.Instance.PromptPanel.Clear();

        StopSimulation();
        BackToNavigation();
    }

    
    /// <summary>
    /// Returns back to navigation after a successful operation.
    /// </summary>
    protected void BackToNavigation()
    {
        AllowNavigation(true, false);
    }


    /// <summary>
    /// Sends all listeners the change of an aircraft.
    /// </summary>
    protected void CallAircraftChanged(AircraftData data)
    {
        AircraftChanged?.Invoke(data);
    }
}
