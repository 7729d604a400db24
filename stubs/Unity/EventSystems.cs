// Stand-in for Unity UI's event system (UnityEngine.EventSystems, with the Input System UI input module): only what the game calls.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerMoveHandler : IEventSystemHandler { void OnPointerMove(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is dropped in this stub, while Unity's BaseEventData keeps it
        /// for later use by the handler.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    // No pointer is driven here; the type exists for the handlers the game implements.
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public List<GameObject> hovered = new List<GameObject>();
        /// <summary>
        /// Always false in this stub, because no pointer moves here; in Unity it is true when the
        /// pointer's delta since the last event is not zero.
        /// </summary>
        public bool IsPointerMoving() => false;
    }

    /// <summary>The event system with its UI input module (Input System): Enter submits to the selection, Left/Right
    /// step a selected Slider, typed text goes into a selected input field, an open dropdown takes Up/Down/Enter/Escape.</summary>
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        [NonSerialized] GameObject selected;
        [NonSerialized] internal TMP_Dropdown openList;
        [NonSerialized] Keyboard textSource;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        internal bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject => selected != null ? selected : null;

        public void SetSelectedGameObject(GameObject selectedObject)
        {
            if (alreadySelecting) { Debug.LogError("Attempting to select " + selectedObject + " while already selecting an object."); return; }
            if (selectedObject == selected) return;
            alreadySelecting = true;
            if (openList != null && (selectedObject == null || selectedObject != openList.gameObject)) openList.Hide();
            var data = new BaseEventData(this);
            Execute<IDeselectHandler>(selected, h => h.OnDeselect(data));
            selected = selectedObject;
            Execute<ISelectHandler>(selected, h => h.OnSelect(data));
            alreadySelecting = false;
        }

        // Unity's ExecuteEvents: the handlers of an active object, only enabled Behaviours; an exception is logged.
        internal static void Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) Engine.Call(() => { call(h); return null; });
        }

        // An open dropdown list is modal (Unity puts a blocker over the screen): other objects cannot take the selection.
        internal bool BlockedByOpenList(GameObject go) =>
            openList != null && openList.isActiveAndEnabled && openList.gameObject != go;

        internal override void EngineOnEnable() { systems.Add(this); Listen(); }
        internal override void EngineOnDisable()
        {
            systems.Remove(this);
            if (textSource != null) textSource.onTextInput -= OnText;
            textSource = null;
        }

        void Listen()
        {
            if (textSource == Keyboard.current) return;
            if (textSource != null) textSource.onTextInput -= OnText;
            textSource = Keyboard.current;
            if (textSource != null) textSource.onTextInput += OnText;
        }

        void OnText(char c)
        {
            if (this == current && currentSelectedGameObject != null && currentSelectedGameObject.activeInHierarchy)
                currentSelectedGameObject.GetComponent<TMP_InputField>()?.Type(c);
        }

        internal override void EngineUpdate()
        {
            Listen();
            var kb = Keyboard.current;
            if (this != current || kb == null) return;
            if (openList != null)
            {
                if (!openList.isActiveAndEnabled || currentSelectedGameObject != openList.gameObject) openList.Hide();
                else
                {
                    if (kb.WasPressedThisFrame("upArrow")) openList.MoveHighlight(-1);
                    if (kb.WasPressedThisFrame("downArrow")) openList.MoveHighlight(1);
                    if (kb.WasPressedThisFrame("enter")) openList.PickHighlighted();
                    else if (kb.WasPressedThisFrame("escape")) openList.Hide();
                    return;
                }
            }
            var go = currentSelectedGameObject;
            if (go == null) return;
            if (kb.WasPressedThisFrame("enter")) Execute<ISubmitHandler>(go, h => h.OnSubmit(new BaseEventData(this)));
            // Only Left and Right reach the selection here, as a horizontal move for a Slider; in
            // Unity the input module also sends Up and Down, and navigation can move the selection
            // to another Selectable.
            int dx = (kb.WasPressedThisFrame("rightArrow") ? 1 : 0) - (kb.WasPressedThisFrame("leftArrow") ? 1 : 0);
            if (dx != 0) Execute<Selectable>(go, s => s.OnMoveHorizontal(dx));
        }
    }
}
