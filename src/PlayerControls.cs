// The class Unity's Input System generates ("Generate C# Class") from the PlayerControls input
// actions asset, with the members the game calls: the asset's JSON, the "Menu" and "Level" action
// maps with a wrapper each, and the control schemes KeyboardMouse, Keyboard and Gamepad. The README
// lists the key bindings.
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;

/// <summary>
/// Wraps one InputActionAsset built from inline JSON and gives each action map a typed wrapper.
/// Each wrapper looks up its InputAction objects by name once, in its constructor, so callers can
/// keep those references and poll them. Maps are switched on one at a time through Menu.Enable or
/// Level.Enable, while Disable here turns off the whole asset.
/// </summary>
public class @PlayerControls
{
    // Both maps move with the arrows, WASD, the left stick and the d-pad.
    private const string MoveBindings = @"
        {""name"":""Arrows"",""path"":""2DVector"",""action"":""Move"",""isComposite"":true},
        {""name"":""up"",""path"":""<Keyboard>/upArrow"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Move"",""isPartOfComposite"":true},
        {""name"":""down"",""path"":""<Keyboard>/downArrow"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Move"",""isPartOfComposite"":true},
        {""name"":""left"",""path"":""<Keyboard>/leftArrow"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Move"",""isPartOfComposite"":true},
        {""name"":""right"",""path"":""<Keyboard>/rightArrow"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Move"",""isPartOfComposite"":true},
        {""name"":""WASD"",""path"":""2DVector"",""action"":""Move"",""isComposite"":true},
        {""name"":""up"",""path"":""<Keyboard>/w"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Move"",""isPartOfComposite"":true},
        {""name"":""down"",""path"":""<Keyboard>/s"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Move"",""isPartOfComposite"":true},
        {""name"":""left"",""path"":""<Keyboard>/a"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Move"",""isPartOfComposite"":true},
        {""name"":""right"",""path"":""<Keyboard>/d"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Move"",""isPartOfComposite"":true},
        {""path"":""<Gamepad>/leftStick"",""groups"":""Gamepad"",""action"":""Move""},
        {""path"":""<Gamepad>/dpad"",""groups"":""Gamepad"",""action"":""Move""},";

    /// <summary>
    /// The JSON is built by concatenation: MoveBindings is spliced into the start of both maps'
    /// bindings arrays, so both Move actions get the same arrow, WASD, stick and d-pad bindings.
    /// That string must keep its trailing comma, because each map's own bindings follow it
    /// directly. The four named parts after each 2DVector entry belong to that composite. The field
    /// initializer runs before the constructor body, so the asset already exists when the maps are
    /// looked up.
    /// </summary>
    private readonly InputActionAsset asset = InputActionAsset.FromJson(@"{
        ""name"": ""PlayerControls"",
        ""maps"": [
            {
                ""name"": ""Menu"",
                ""actions"": [
                    {""name"":""Move"",""type"":""Value""}, {""name"":""Confirm"",""type"":""Button""}, {""name"":""Cancel"",""type"":""Button""},
                    {""name"":""Delete"",""type"":""Button""}, {""name"":""Info"",""type"":""Button""}, {""name"":""SetActive"",""type"":""Button""},
                    {""name"":""CloseMessage"",""type"":""Button""}, {""name"":""NextPage"",""type"":""Button""}, {""name"":""PrevPage"",""type"":""Button""}
                ],
                ""bindings"": [" + MoveBindings + @"
                    {""path"":""<Keyboard>/enter"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Confirm""}, {""path"":""<Gamepad>/buttonSouth"",""groups"":""Gamepad"",""action"":""Confirm""}, {""path"":""<Keyboard>/enter"",""groups"":""KeyboardMouse;Keyboard"",""action"":""CloseMessage""}, {""path"":""<Gamepad>/buttonSouth"",""groups"":""Gamepad"",""action"":""CloseMessage""},
                    {""path"":""<Keyboard>/escape"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Cancel""}, {""path"":""<Gamepad>/buttonEast"",""groups"":""Gamepad"",""action"":""Cancel""},
                    {""path"":""<Keyboard>/delete"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Delete""}, {""path"":""<Gamepad>/buttonWest"",""groups"":""Gamepad"",""action"":""Delete""},
                    {""path"":""<Keyboard>/i"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Info""}, {""path"":""<Gamepad>/buttonNorth"",""groups"":""Gamepad"",""action"":""Info""},
                    {""path"":""<Keyboard>/f"",""groups"":""KeyboardMouse;Keyboard"",""action"":""SetActive""}, {""path"":""<Gamepad>/select"",""groups"":""Gamepad"",""action"":""SetActive""},
                    {""path"":""<Keyboard>/e"",""groups"":""KeyboardMouse;Keyboard"",""action"":""NextPage""}, {""path"":""<Gamepad>/rightShoulder"",""groups"":""Gamepad"",""action"":""NextPage""}, {""path"":""<Keyboard>/q"",""groups"":""KeyboardMouse;Keyboard"",""action"":""PrevPage""}, {""path"":""<Gamepad>/leftShoulder"",""groups"":""Gamepad"",""action"":""PrevPage""}
                ]
            },
            {
                ""name"": ""Level"",
                ""actions"": [
                    {""name"":""Move"",""type"":""Value""}, {""name"":""PrimaryFire"",""type"":""Button""}, {""name"":""SecondaryFire"",""type"":""Button""},
                    {""name"":""ShieldEvasion"",""type"":""Button""}, {""name"":""SpecialFire"",""type"":""Button""},
                    {""name"":""ToggleAutoFire"",""type"":""Button""}, {""name"":""Pause"",""type"":""Button""}
                ],
                ""bindings"": [" + MoveBindings + @"
                    {""path"":""<Keyboard>/space"",""groups"":""KeyboardMouse;Keyboard"",""action"":""PrimaryFire""}, {""path"":""<Mouse>/leftButton"",""groups"":""KeyboardMouse"",""action"":""PrimaryFire""}, {""path"":""<Gamepad>/buttonSouth"",""groups"":""Gamepad"",""action"":""PrimaryFire""},
                    {""path"":""<Keyboard>/x"",""groups"":""KeyboardMouse;Keyboard"",""action"":""SecondaryFire""}, {""path"":""<Mouse>/rightButton"",""groups"":""KeyboardMouse"",""action"":""SecondaryFire""}, {""path"":""<Gamepad>/rightTrigger"",""groups"":""Gamepad"",""action"":""SecondaryFire""},
                    {""path"":""<Keyboard>/c"",""groups"":""KeyboardMouse;Keyboard"",""action"":""ShieldEvasion""}, {""path"":""<Gamepad>/leftTrigger"",""groups"":""Gamepad"",""action"":""ShieldEvasion""},
                    {""path"":""<Keyboard>/v"",""groups"":""KeyboardMouse;Keyboard"",""action"":""SpecialFire""}, {""path"":""<Gamepad>/buttonNorth"",""groups"":""Gamepad"",""action"":""SpecialFire""},
                    {""path"":""<Keyboard>/t"",""groups"":""KeyboardMouse;Keyboard"",""action"":""ToggleAutoFire""}, {""path"":""<Gamepad>/buttonWest"",""groups"":""Gamepad"",""action"":""ToggleAutoFire""},
                    {""path"":""<Keyboard>/escape"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Pause""}, {""path"":""<Keyboard>/p"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Pause""}, {""path"":""<Gamepad>/start"",""groups"":""Gamepad"",""action"":""Pause""}
                ]
            }
        ],
        ""controlSchemes"": [{""name"":""KeyboardMouse""}, {""name"":""Keyboard""}, {""name"":""Gamepad""}]
    }");

    /// <summary>
    /// Looks up both maps with throwIfNotFound, so a map renamed in the JSON fails here in the
    /// constructor instead of leaving a wrapper around null.
    /// </summary>
    public @PlayerControls()
    {
        Menu = new MenuActions(asset.FindActionMap("Menu", throwIfNotFound: true));
        Level = new LevelActions(asset.FindActionMap("Level", throwIfNotFound: true));
    }

    /// <summary>
    /// The three schemes are declared by name only, with no device requirements. A binding's groups
    /// string puts it in each scheme listed, so keyboard bindings belong to both KeyboardMouse and
    /// Keyboard, and the mouse buttons only to KeyboardMouse.
    /// </summary>
    public ReadOnlyArray<InputControlScheme> controlSchemes => asset.controlSchemes;

    public MenuActions @Menu { get; }
    public LevelActions @Level { get; }

    /// <summary>
    /// Disables every map of the asset at once, whichever wrapper enabled it. The class has no
    /// asset-wide Enable, so after this call each map needs its own Enable again.
    /// </summary>
    public void Disable()
    {
        asset.Disable();
    }

    /// <summary>
    /// One action map: its actions, found by name, and the map switched on and off as a whole.
    /// </summary>
    public abstract class ActionMap
    {
        private readonly InputActionMap map;

        protected ActionMap(InputActionMap map) { this.map = map; }

        /// <summary>
        /// Throws when the name is absent from the map, so a wrapper field with no matching action
        /// in the JSON makes the whole PlayerControls constructor fail.
        /// </summary>
        protected InputAction Find(string name) => map.FindAction(name, throwIfNotFound: true);

        public void Enable() { map.Enable(); }
        public void Disable() { map.Disable(); }
        /// <summary>
        /// Reads the map's own state, so it also turns false after PlayerControls.Disable, not only
        /// after this wrapper's Disable.
        /// </summary>
        public bool enabled => map.enabled;
    }

    public sealed class MenuActions : ActionMap
    {
        /// <summary>
        /// Menu's Move is a separate action from Level's Move, so enabling one map does not enable
        /// the other's. Confirm and CloseMessage share Enter and the south button, so a single
        /// press performs both actions.
        /// </summary>
        public readonly InputAction @Move, @Confirm, @Cancel, @Delete, @Info, @SetActive, @CloseMessage, @NextPage, @PrevPage;

        public MenuActions(InputActionMap map) : base(map)
        {
            // Each name must match an action name in the Menu map's JSON; the order of these
            // lookups does not matter.
            Move = Find("Move"); Confirm = Find("Confirm"); Cancel = Find("Cancel");
            Delete = Find("Delete"); Info = Find("Info"); SetActive = Find("SetActive");
            CloseMessage = Find("CloseMessage"); NextPage = Find("NextPage"); PrevPage = Find("PrevPage");
        }
    }

    public sealed class LevelActions : ActionMap
    {
        /// <summary>
        /// Escape and P both map to Pause here. The south button is PrimaryFire in this map but
        /// Confirm in Menu, so which map is enabled decides what that press does.
        /// </summary>
        public readonly InputAction @Move, @PrimaryFire, @SecondaryFire, @ShieldEvasion, @SpecialFire, @ToggleAutoFire, @Pause;

        public LevelActions(InputActionMap map) : base(map)
        {
            // Same rule as for Menu: every name here must exist among the Level map's actions.
            Move = Find("Move"); PrimaryFire = Find("PrimaryFire"); SecondaryFire = Find("SecondaryFire");
            ShieldEvasion = Find("ShieldEvasion"); SpecialFire = Find("SpecialFire");
            ToggleAutoFire = Find("ToggleAutoFire"); Pause = Find("Pause");
        }
    }
}
