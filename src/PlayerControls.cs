// The class Unity's Input System generates ("Generate C# Class") from the PlayerControls input
// actions asset: the asset's JSON, the "Menu" and "Level" action maps with a typed wrapper each, and
// the control schemes KeyboardMouse, Keyboard and Gamepad. The README lists the key bindings.
using System;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;

public partial class @PlayerControls : IDisposable
{
    public InputActionAsset asset { get; }
    public @PlayerControls()
    {
        asset = InputActionAsset.FromJson(@"{
            ""name"": ""PlayerControls"",
            ""maps"": [
                {
                    ""name"": ""Menu"",
                    ""actions"": [
                        {""name"":""Move"",""type"":""Value"",""expectedControlType"":""Vector2""},
                        {""name"":""Confirm"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""Cancel"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""Delete"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""Info"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""SetActive"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""CloseMessage"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""NextPage"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""PrevPage"",""type"":""Button"",""expectedControlType"":""Button""}
                    ],
                    ""bindings"": [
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
                        {""path"":""<Gamepad>/dpad"",""groups"":""Gamepad"",""action"":""Move""},
                        {""path"":""<Keyboard>/enter"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Confirm""},
                        {""path"":""<Gamepad>/buttonSouth"",""groups"":""Gamepad"",""action"":""Confirm""},
                        {""path"":""<Keyboard>/escape"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Cancel""},
                        {""path"":""<Gamepad>/buttonEast"",""groups"":""Gamepad"",""action"":""Cancel""},
                        {""path"":""<Keyboard>/delete"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Delete""},
                        {""path"":""<Gamepad>/buttonWest"",""groups"":""Gamepad"",""action"":""Delete""},
                        {""path"":""<Keyboard>/i"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Info""},
                        {""path"":""<Gamepad>/buttonNorth"",""groups"":""Gamepad"",""action"":""Info""},
                        {""path"":""<Keyboard>/f"",""groups"":""KeyboardMouse;Keyboard"",""action"":""SetActive""},
                        {""path"":""<Gamepad>/select"",""groups"":""Gamepad"",""action"":""SetActive""},
                        {""path"":""<Keyboard>/enter"",""groups"":""KeyboardMouse;Keyboard"",""action"":""CloseMessage""},
                        {""path"":""<Gamepad>/buttonSouth"",""groups"":""Gamepad"",""action"":""CloseMessage""},
                        {""path"":""<Keyboard>/e"",""groups"":""KeyboardMouse;Keyboard"",""action"":""NextPage""},
                        {""path"":""<Gamepad>/rightShoulder"",""groups"":""Gamepad"",""action"":""NextPage""},
                        {""path"":""<Keyboard>/q"",""groups"":""KeyboardMouse;Keyboard"",""action"":""PrevPage""},
                        {""path"":""<Gamepad>/leftShoulder"",""groups"":""Gamepad"",""action"":""PrevPage""}
                    ]
                },
                {
                    ""name"": ""Level"",
                    ""actions"": [
                        {""name"":""Move"",""type"":""Value"",""expectedControlType"":""Vector2""},
                        {""name"":""PrimaryFire"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""SecondaryFire"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""ShieldEvasion"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""SpecialFire"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""ToggleAutoFire"",""type"":""Button"",""expectedControlType"":""Button""},
                        {""name"":""Pause"",""type"":""Button"",""expectedControlType"":""Button""}
                    ],
                    ""bindings"": [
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
                        {""path"":""<Gamepad>/dpad"",""groups"":""Gamepad"",""action"":""Move""},
                        {""path"":""<Keyboard>/space"",""groups"":""KeyboardMouse;Keyboard"",""action"":""PrimaryFire""},
                        {""path"":""<Mouse>/leftButton"",""groups"":""KeyboardMouse"",""action"":""PrimaryFire""},
                        {""path"":""<Gamepad>/buttonSouth"",""groups"":""Gamepad"",""action"":""PrimaryFire""},
                        {""path"":""<Keyboard>/x"",""groups"":""KeyboardMouse;Keyboard"",""action"":""SecondaryFire""},
                        {""path"":""<Mouse>/rightButton"",""groups"":""KeyboardMouse"",""action"":""SecondaryFire""},
                        {""path"":""<Gamepad>/rightTrigger"",""groups"":""Gamepad"",""action"":""SecondaryFire""},
                        {""path"":""<Keyboard>/c"",""groups"":""KeyboardMouse;Keyboard"",""action"":""ShieldEvasion""},
                        {""path"":""<Gamepad>/leftTrigger"",""groups"":""Gamepad"",""action"":""ShieldEvasion""},
                        {""path"":""<Keyboard>/v"",""groups"":""KeyboardMouse;Keyboard"",""action"":""SpecialFire""},
                        {""path"":""<Gamepad>/buttonNorth"",""groups"":""Gamepad"",""action"":""SpecialFire""},
                        {""path"":""<Keyboard>/t"",""groups"":""KeyboardMouse;Keyboard"",""action"":""ToggleAutoFire""},
                        {""path"":""<Gamepad>/buttonWest"",""groups"":""Gamepad"",""action"":""ToggleAutoFire""},
                        {""path"":""<Keyboard>/escape"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Pause""},
                        {""path"":""<Keyboard>/p"",""groups"":""KeyboardMouse;Keyboard"",""action"":""Pause""},
                        {""path"":""<Gamepad>/start"",""groups"":""Gamepad"",""action"":""Pause""}
                    ]
                }
            ],
            ""controlSchemes"": [
                {""name"":""KeyboardMouse"",""bindingGroup"":""KeyboardMouse"",""devices"":[{""devicePath"":""<Keyboard>""},{""devicePath"":""<Mouse>""}]},
                {""name"":""Keyboard"",""bindingGroup"":""Keyboard"",""devices"":[{""devicePath"":""<Keyboard>""}]},
                {""name"":""Gamepad"",""bindingGroup"":""Gamepad"",""devices"":[{""devicePath"":""<Gamepad>""}]}
            ]
        }");
        // Menu
        m_Menu = asset.FindActionMap("Menu", throwIfNotFound: true);
        m_Menu_Move = m_Menu.FindAction("Move", throwIfNotFound: true);
        m_Menu_Confirm = m_Menu.FindAction("Confirm", throwIfNotFound: true);
        m_Menu_Cancel = m_Menu.FindAction("Cancel", throwIfNotFound: true);
        m_Menu_Delete = m_Menu.FindAction("Delete", throwIfNotFound: true);
        m_Menu_Info = m_Menu.FindAction("Info", throwIfNotFound: true);
        m_Menu_SetActive = m_Menu.FindAction("SetActive", throwIfNotFound: true);
        m_Menu_CloseMessage = m_Menu.FindAction("CloseMessage", throwIfNotFound: true);
        m_Menu_NextPage = m_Menu.FindAction("NextPage", throwIfNotFound: true);
        m_Menu_PrevPage = m_Menu.FindAction("PrevPage", throwIfNotFound: true);
        // Level
        m_Level = asset.FindActionMap("Level", throwIfNotFound: true);
        m_Level_Move = m_Level.FindAction("Move", throwIfNotFound: true);
        m_Level_PrimaryFire = m_Level.FindAction("PrimaryFire", throwIfNotFound: true);
        m_Level_SecondaryFire = m_Level.FindAction("SecondaryFire", throwIfNotFound: true);
        m_Level_ShieldEvasion = m_Level.FindAction("ShieldEvasion", throwIfNotFound: true);
        m_Level_SpecialFire = m_Level.FindAction("SpecialFire", throwIfNotFound: true);
        m_Level_ToggleAutoFire = m_Level.FindAction("ToggleAutoFire", throwIfNotFound: true);
        m_Level_Pause = m_Level.FindAction("Pause", throwIfNotFound: true);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    public ReadOnlyArray<InputControlScheme> controlSchemes => asset.controlSchemes;

    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    // Menu
    private readonly InputActionMap m_Menu;
    private readonly InputAction m_Menu_Move;
    private readonly InputAction m_Menu_Confirm;
    private readonly InputAction m_Menu_Cancel;
    private readonly InputAction m_Menu_Delete;
    private readonly InputAction m_Menu_Info;
    private readonly InputAction m_Menu_SetActive;
    private readonly InputAction m_Menu_CloseMessage;
    private readonly InputAction m_Menu_NextPage;
    private readonly InputAction m_Menu_PrevPage;
    public struct MenuActions
    {
        private @PlayerControls m_Wrapper;
        public MenuActions(@PlayerControls wrapper) { m_Wrapper = wrapper; }
        public InputAction @Move => m_Wrapper.m_Menu_Move;
        public InputAction @Confirm => m_Wrapper.m_Menu_Confirm;
        public InputAction @Cancel => m_Wrapper.m_Menu_Cancel;
        public InputAction @Delete => m_Wrapper.m_Menu_Delete;
        public InputAction @Info => m_Wrapper.m_Menu_Info;
        public InputAction @SetActive => m_Wrapper.m_Menu_SetActive;
        public InputAction @CloseMessage => m_Wrapper.m_Menu_CloseMessage;
        public InputAction @NextPage => m_Wrapper.m_Menu_NextPage;
        public InputAction @PrevPage => m_Wrapper.m_Menu_PrevPage;
        public InputActionMap Get() { return m_Wrapper.m_Menu; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(MenuActions set) { return set.Get(); }
    }
    public MenuActions @Menu => new MenuActions(this);

    // Level
    private readonly InputActionMap m_Level;
    private readonly InputAction m_Level_Move;
    private readonly InputAction m_Level_PrimaryFire;
    private readonly InputAction m_Level_SecondaryFire;
    private readonly InputAction m_Level_ShieldEvasion;
    private readonly InputAction m_Level_SpecialFire;
    private readonly InputAction m_Level_ToggleAutoFire;
    private readonly InputAction m_Level_Pause;
    public struct LevelActions
    {
        private @PlayerControls m_Wrapper;
        public LevelActions(@PlayerControls wrapper) { m_Wrapper = wrapper; }
        public InputAction @Move => m_Wrapper.m_Level_Move;
        public InputAction @PrimaryFire => m_Wrapper.m_Level_PrimaryFire;
        public InputAction @SecondaryFire => m_Wrapper.m_Level_SecondaryFire;
        public InputAction @ShieldEvasion => m_Wrapper.m_Level_ShieldEvasion;
        public InputAction @SpecialFire => m_Wrapper.m_Level_SpecialFire;
        public InputAction @ToggleAutoFire => m_Wrapper.m_Level_ToggleAutoFire;
        public InputAction @Pause => m_Wrapper.m_Level_Pause;
        public InputActionMap Get() { return m_Wrapper.m_Level; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(LevelActions set) { return set.Get(); }
    }
    public LevelActions @Level => new LevelActions(this);

    private int m_KeyboardMouseSchemeIndex = -1;
    public InputControlScheme KeyboardMouseScheme
    {
        get
        {
            if (m_KeyboardMouseSchemeIndex == -1) m_KeyboardMouseSchemeIndex = asset.FindControlSchemeIndex("KeyboardMouse");
            return asset.controlSchemes[m_KeyboardMouseSchemeIndex];
        }
    }
    private int m_KeyboardSchemeIndex = -1;
    public InputControlScheme KeyboardScheme
    {
        get
        {
            if (m_KeyboardSchemeIndex == -1) m_KeyboardSchemeIndex = asset.FindControlSchemeIndex("Keyboard");
            return asset.controlSchemes[m_KeyboardSchemeIndex];
        }
    }
    private int m_GamepadSchemeIndex = -1;
    public InputControlScheme GamepadScheme
    {
        get
        {
            if (m_GamepadSchemeIndex == -1) m_GamepadSchemeIndex = asset.FindControlSchemeIndex("Gamepad");
            return asset.controlSchemes[m_GamepadSchemeIndex];
        }
    }
}
