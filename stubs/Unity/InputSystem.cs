// Stand-in for Unity's Input System package: only what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>
    /// Imitates the parts of Unity's Input System the game calls. A host or test queues key changes
    /// on Keyboard.current, and each InputSystem.Update applies one batch of them. It then
    /// evaluates the enabled actions in creation order, and an action raises performed when its
    /// bindings cross the press point or change value. Actions and their bindings are built from
    /// .inputactions JSON by InputActionAsset.FromJson.
    /// </summary>
    public struct ReadOnlyArray<TValue>
    {
        readonly TValue[] array;
        public ReadOnlyArray(TValue[] array) { this.array = array; }
        public int Count => array.Length;
        public TValue this[int index] => array[index];
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)array).GetEnumerator();
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The Input System's update: runs once per frame, before the scripts' Update (called by the player loop).
    /// </summary>
    public static class InputSystem
    {
        internal static int updateCount;
        internal static bool dispatching;
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        /// <summary>Queued key changes become control state, then every enabled action is evaluated.</summary>
        internal static void Update()
        {
            updateCount++;
            Keyboard.current.Apply(updateCount);
            // Actions enabled while callbacks run (not in this snapshot) first see input at the next update.
            var snapshot = enabledActions.OrderBy(a => a.order).ToArray();
            dispatching = true;
            try
            {
                foreach (var action in snapshot)
                    if (action.enabled && action.enabledDuring != updateCount) action.Evaluate();
            }
            finally { dispatching = false; }
        }

        /// <summary>Fresh state for a new run: keys up, nothing queued, every action disabled without callbacks.</summary>
        internal static void Reset()
        {
            Keyboard.current.Reset();
            foreach (var action in enabledActions.ToArray()) action.ResetSilently();
            enabledActions.Clear();
        }

        /// <summary>The value a binding's control has now ("&lt;Keyboard&gt;/space"); mouse and gamepad controls stay at rest.</summary>
        internal static float ReadControl(string path)
        {
            const string prefix = "<Keyboard>/";
            return path != null && path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                ? Keyboard.current.ReadValue(path.Substring(prefix.Length)) : 0f;
        }

        internal static void Invoke<T>(Action<T> handlers, T arg)
        {
            if (handlers == null) return;
            foreach (Action<T> handler in handlers.GetInvocationList())
            {
                try { handler(arg); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>
    /// The keyboard, driven by the host or a test. Key changes are queued and take effect at the next
    /// input update, so each press is seen by exactly one update.
    /// </summary>
    public class Keyboard
    {
        /// <summary>
        /// Always an instance here, so current is never null; in Unity it is null when no keyboard
        /// is present.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();

        internal event Action<char> onTextInput;

        static readonly HashSet<string> controlNames = new HashSet<string>(
            ("space enter tab backquote quote semicolon comma period slash backslash leftbracket rightbracket minus equals " +
             "leftshift rightshift leftalt rightalt leftctrl rightctrl leftmeta rightmeta contextmenu escape " +
             "leftarrow rightarrow uparrow downarrow backspace pagedown pageup home end insert delete capslock numlock " +
             "printscreen scrolllock pause numpadenter numpaddivide numpadmultiply numpadplus numpadminus numpadperiod numpadequals")
            .Split(' ')
            .Concat(Enumerable.Range('a', 26).Select(c => ((char)c).ToString()))
            .Concat(Enumerable.Range(0, 10).SelectMany(d => new[] { d.ToString(), "numpad" + d }))
            .Concat(Enumerable.Range(1, 12).Select(f => "f" + f)));

        class KeyState { public bool down; public int downUpdate = -1; }

        readonly Dictionary<string, KeyState> keys = new Dictionary<string, KeyState>();
        // batches[0] is applied at the next update, batches[1] at the one after, ...
        readonly List<List<(string control, bool down)>> batches = new List<List<(string, bool)>>();
        readonly List<char> pendingText = new List<char>();

        /// <summary>Each control goes down at the next input update and up at the one after.</summary>
        public void Press(params string[] controls)
        {
            foreach (var control in controls ?? Array.Empty<string>())
            {
                string c = Normalize(control);
                if (c == null) continue;
                int slot = NextSlot(c);
                Queue(slot, c, true);
                Queue(slot + 1, c, false);
            }
        }

        public void Hold(string control) { string c = Normalize(control); if (c != null) Queue(NextSlot(c), c, true); }

        public void Release(string control) { string c = Normalize(control); if (c != null) Queue(NextSlot(c), c, false); }

        /// <summary>Raises onTextInput for each character at the next input update (no key presses).</summary>
        public void TypeText(string text) { if (text != null) pendingText.AddRange(text); }

        internal bool WasPressedThisFrame(string control) => keys.TryGetValue(Normalize(control) ?? "", out var k) && k.downUpdate == InputSystem.updateCount;
        internal float ReadValue(string control) => keys.TryGetValue(control.ToLowerInvariant(), out var k) && k.down ? 1f : 0f;

        internal void Apply(int update)
        {
            if (batches.Count > 0)
            {
                var batch = batches[0];
                batches.RemoveAt(0);
                foreach (var (control, down) in batch)
                {
                    if (!keys.TryGetValue(control, out var k)) keys[control] = k = new KeyState();
                    if (k.down == down) continue;
                    k.down = down;
                    if (down) k.downUpdate = update;
                }
            }
            if (pendingText.Count == 0) return;
            var text = pendingText.ToArray();
            pendingText.Clear();
            foreach (char ch in text) InputSystem.Invoke(onTextInput, ch);
        }

        internal void Reset() { keys.Clear(); batches.Clear(); pendingText.Clear(); }

        static string Normalize(string control)
        {
            if (string.IsNullOrWhiteSpace(control)) return null;
            string c = control.Trim().ToLowerInvariant();
            if (controlNames.Contains(c)) return c;
            Debug.LogWarning($"Keyboard has no control named '{control}'.");
            return null;
        }

        // The first batch after the last queued change of this control, so no change of it is lost.
        int NextSlot(string control)
        {
            for (int i = batches.Count - 1; i >= 0; i--)
                if (batches[i].Any(e => e.control == control)) return i + 1;
            return 0;
        }

        void Queue(int slot, string control, bool down)
        {
            while (batches.Count <= slot) batches.Add(new List<(string, bool)>());
            batches[slot].Add((control, down));
        }
    }

    internal enum InputActionType { Value, Button }

    internal enum InputActionPhase { Disabled, Waiting, Performed }

    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string groups { get; set; }
        public bool isPartOfComposite { get; set; }
        internal string action;
        internal bool isComposite;
    }

    public struct InputControlScheme
    {
        internal InputControlScheme(string name) { this.name = name; }
        public string name { get; }
    }

    /// <summary>
    /// An action: Button actions perform when a bound control crosses the press point and end on
    /// release; Value actions perform whenever their value changes to a non-zero one and end when it
    /// returns to zero (and check the controls' state at the first update after being enabled).
    /// </summary>
    public sealed class InputAction
    {
        const float PressPoint = 0.5f;
        static int created;

        internal readonly int order = created++;
        internal InputBinding[] m_Bindings = Array.Empty<InputBinding>();
        internal int enabledDuring = -1;
        int pressedUpdate = -1, performedUpdate = -1;
        Vector2 lastVector, vector;
        float lastMagnitude, magnitude;
        InputActionPhase phase = InputActionPhase.Disabled;

        internal readonly string name;
        readonly InputActionType type;

        internal InputAction(string name, InputActionType type)
        {
            this.name = name;
            this.type = type;
        }

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings);
        public bool enabled => phase != InputActionPhase.Disabled;
        /// <summary>Performed during this frame's input update (even if disabled since).</summary>
        public bool triggered => performedUpdate == InputSystem.updateCount;

        /// <summary>
        /// Only performed exists here. Unity's started and canceled callbacks and its Started and
        /// Canceled phases are absent, so no callback reports a release or an end.
        /// </summary>
        public event Action<CallbackContext> performed;

        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(vector, magnitude);
        public bool WasPressedThisFrame() => pressedUpdate == InputSystem.updateCount;

        public void Enable()
        {
            if (enabled) return;
            phase = InputActionPhase.Waiting;
            vector = Vector2.zero; magnitude = 0;
            enabledDuring = InputSystem.dispatching ? InputSystem.updateCount : -1;
            // A Button ignores a control already held; a Value action starts from rest, so the next
            // update reports a control already actuated (initial state check).
            if (type == InputActionType.Button) (lastVector, lastMagnitude) = Current();
            else { lastVector = Vector2.zero; lastMagnitude = 0; }
            InputSystem.enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            InputSystem.enabledActions.Remove(this);
            phase = InputActionPhase.Disabled;
            vector = Vector2.zero; magnitude = 0;
        }

        internal void ResetSilently()
        {
            phase = InputActionPhase.Disabled;
            vector = lastVector = Vector2.zero; magnitude = lastMagnitude = 0;
            pressedUpdate = performedUpdate = enabledDuring = -1;
        }

        internal void Evaluate()
        {
            int update = InputSystem.updateCount;
            var (v, m) = Current();
            bool was = lastMagnitude >= PressPoint, now = m >= PressPoint;
            bool changed = v != lastVector || m != lastMagnitude;
            lastVector = v; lastMagnitude = m;
            if (!was && now) pressedUpdate = update;
            bool performing = phase == InputActionPhase.Performed;

            if (type == InputActionType.Button)
            {
                if (now && !was && phase == InputActionPhase.Waiting) Perform(v, m);
                else if (!now && performing) End();
                else if (performing) { vector = v; magnitude = m; }
            }
            else if (changed)
            {
                if (m > 0) Perform(v, m);
                else if (performing) End();
            }
        }

        void Perform(Vector2 v, float m)
        {
            vector = v; magnitude = m;
            phase = InputActionPhase.Performed;
            performedUpdate = InputSystem.updateCount;
            InputSystem.Invoke(performed, new CallbackContext(v, m));
        }

        void End()
        {
            phase = InputActionPhase.Waiting;
            vector = Vector2.zero; magnitude = 0;
        }

        /// <summary>The action's value from its bindings now: the most actuated binding wins.</summary>
        internal (Vector2, float) Current()
        {
            Vector2 best = Vector2.zero;
            float bestMagnitude = 0;
            var b = m_Bindings;
            for (int i = 0; i < b.Length; i++)
            {
                Vector2 v = Vector2.zero;
                float m;
                // Every composite is read as a 2DVector with up, down, left and right parts,
                // whatever its path names. Unity also has other composites, such as 1DAxis, whose
                // positive and negative parts read nothing here.
                if (b[i].isComposite)
                {
                    // "2DVector" (parts up/down/left/right), digital and normalized.
                    float up = 0, down = 0, left = 0, right = 0;
                    int j = i + 1;
                    for (; j < b.Length && b[j].isPartOfComposite; j++)
                    {
                        float p = InputSystem.ReadControl(b[j].path);
                        switch ((b[j].name ?? "").ToLowerInvariant())
                        {
                            case "up": up = Math.Max(up, p); break;
                            case "down": down = Math.Max(down, p); break;
                            case "left": left = Math.Max(left, p); break;
                            case "right": right = Math.Max(right, p); break;
                        }
                    }
                    i = j - 1;
                    v = new Vector2(right - left, up - down).normalized;
                    m = v.magnitude;
                }
                else if (b[i].isPartOfComposite) continue;
                else m = InputSystem.ReadControl(b[i].path);
                if (m > bestMagnitude) { best = v; bestMagnitude = m; }
            }
            return (best, bestMagnitude);
        }

        /// <summary>
        /// Any type other than Vector2 or float gives default here, and float gives the magnitude
        /// of a 2D value; Unity throws when the requested type does not match the action's value
        /// type.
        /// </summary>
        static TValue Convert<TValue>(Vector2 v, float m) where TValue : struct
        {
            if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)v;
            if (typeof(TValue) == typeof(float)) return (TValue)(object)m;
            return default;
        }

        public struct CallbackContext
        {
            readonly Vector2 vector;
            readonly float magnitude;

            internal CallbackContext(Vector2 vector, float magnitude) { this.vector = vector; this.magnitude = magnitude; }

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(vector, magnitude);
        }
    }

    public sealed class InputActionMap
    {
        internal InputAction[] m_Actions = Array.Empty<InputAction>();

        internal readonly string name;

        internal InputActionMap(string name) { this.name = name; }

        /// <summary>True while any action of the map is enabled.</summary>
        public bool enabled => m_Actions.Any(a => a.enabled);

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Matches names only, ignoring case, where Unity also accepts ids and the "map/action"
            // form. With throwIfNotFound set, Unity throws ArgumentException; here the error is
            // only logged and null is returned.
            var action = m_Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound) Debug.LogError($"Cannot find action '{actionNameOrId}' in map '{name}'");
            return action;
        }

        public void Enable() { foreach (var action in m_Actions) action.Enable(); }
        public void Disable() { foreach (var action in m_Actions) action.Disable(); }
    }

    /// <summary>An .inputactions asset: action maps and control schemes, read from its JSON form.</summary>
    public class InputActionAsset : ScriptableObject
    {
        internal InputActionMap[] m_ActionMaps = Array.Empty<InputActionMap>();
        internal InputControlScheme[] m_ControlSchemes = Array.Empty<InputControlScheme>();

        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(m_ControlSchemes);

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = m_ActionMaps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            // With throwIfNotFound set, Unity throws; here the error is only logged and null is
            // returned. Ids are not matched.
            if (map == null && throwIfNotFound) Debug.LogError($"Cannot find action map '{nameOrId}' in '{name}'");
            return map;
        }

        public void Disable() { foreach (var map in m_ActionMaps) map.Disable(); }

        /// <summary>
        /// Reads the .inputactions JSON format: {"name", "maps": [{"name", "actions": [{"name", "type"}],
        /// "bindings": [{"name", "path", "groups", "action", "isComposite", "isPartOfComposite"}]}],
        /// "controlSchemes": [{"name"}]}. Other fields are ignored.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            // Malformed JSON is logged, and the asset comes back with no name, maps or schemes,
            // where Unity throws.
            try
            {
                using var doc = JsonDocument.Parse(json, new JsonDocumentOptions
                    { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                var root = doc.RootElement;
                asset.name = Str(root, "name");
                asset.m_ActionMaps = Arr(root, "maps").Select(m =>
                {
                    var map = new InputActionMap(Str(m, "name"));
                    var bindings = Arr(m, "bindings").Select(b => new InputBinding
                    {
                        name = Str(b, "name"), path = Str(b, "path"), groups = Str(b, "groups"), action = Str(b, "action"),
                        isComposite = Bool(b, "isComposite"), isPartOfComposite = Bool(b, "isPartOfComposite"),
                    }).ToArray();
                    map.m_Actions = Arr(m, "actions").Select(a =>
                    {
                        string actionName = Str(a, "name");
                        // A type that fails to parse, such as PassThrough, leaves the default
                        // Value, so PassThrough actions behave as Value actions here.
                        Enum.TryParse(Str(a, "type"), true, out InputActionType type);
                        return new InputAction(actionName, type)
                        {
                            m_Bindings = bindings.Where(b => string.Equals(b.action, actionName, StringComparison.OrdinalIgnoreCase)).ToArray(),
                        };
                    }).ToArray();
                    return map;
                }).ToArray();
                asset.m_ControlSchemes = Arr(root, "controlSchemes")
                    .Select(s => new InputControlScheme(Str(s, "name"))).ToArray();
            }
            catch (JsonException e) { Debug.LogException(e); }
            return asset;
        }

        static string Str(JsonElement e, string key) =>
            e.TryGetProperty(key, out var p) && p.ValueKind == JsonValueKind.String ? p.GetString() : "";
        static bool Bool(JsonElement e, string key) =>
            e.TryGetProperty(key, out var p) && p.ValueKind == JsonValueKind.True;
        static JsonElement[] Arr(JsonElement e, string key) =>
            e.TryGetProperty(key, out var p) && p.ValueKind == JsonValueKind.Array
                ? p.EnumerateArray().ToArray() : Array.Empty<JsonElement>();
    }
}
