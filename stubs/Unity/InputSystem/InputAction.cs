// Stand-in for the Input System's actions (UnityEngine.InputSystem): InputAction with its bindings
// (control paths such as "<Touchscreen>/touch0/press", "<Pointer>/delta", "<Mouse>/scroll/y", the
// OneModifier and 2DVector composites), its started / performed / canceled callbacks and ReadValue;
// InputActionMap; InputActionAsset (read from the .inputactions JSON that a generated C# class
// embeds); and the Tap, Hold and MultiTap interactions (UnityEngine.InputSystem.Interactions).
// An enabled action looks at its bound controls on every input change (see InputSystem.cs); the
// most actuated control drives it. Without an interaction: a Button starts and performs when pressed
// and cancels on release; a Value starts and performs when it leaves its default value, performs on
// each change and cancels when back at the default; a PassThrough performs on every change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Interactions;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value = 0, Button = 1, PassThrough = 2 }
    internal enum InputActionPhase { Waiting, Started, Performed }

    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string interactions { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
    }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            readonly object m_Value;
            /// <summary>
            /// In this stub, asking ReadValue below for a type other than the value's gives
            /// default; Unity throws InvalidOperationException instead.
            /// </summary>
            internal CallbackContext(object value) => m_Value = value;
            /// <summary>The action's value when the callback was raised (default if it holds another type).</summary>
            public TValue ReadValue<TValue>() where TValue : struct => m_Value is TValue v ? v : default;
        }

        readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        readonly string m_Interactions;
        Interaction m_Interaction;
        bool m_InteractionParsed, m_WasActuated;
        object m_Value;
        internal InputActionPhase m_Phase;

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> started, performed, canceled;

        /// <summary>
        /// The processors and expectedControlType arguments are ignored in this stub, so no
        /// processor changes a value; Unity applies the processors that are named.
        /// </summary>
        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name; this.type = type; m_Interactions = interactions;
            if (!string.IsNullOrEmpty(binding)) AddBinding(new InputBinding { path = binding });
        }

        public void AddBinding(InputBinding binding) { m_Bindings.Add(binding); m_InteractionParsed = false; }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            m_Phase = InputActionPhase.Waiting;
            m_Interaction?.Reset();
            // Values check their initial state (an actuated control starts them at once); buttons wait for the next press.
            m_WasActuated = type != InputActionType.Value && Read().magnitude >= Threshold;
            m_Value = null;
            InputSystem.s_EnabledActions.Add(this);
        }
        /// <summary>An action in progress is canceled first.</summary>
        public void Disable()
        {
            if (!enabled) return;
            InputSystem.s_EnabledActions.Remove(this);
            enabled = false;
            if (m_Phase != InputActionPhase.Waiting) { m_Phase = InputActionPhase.Waiting; Raise(canceled, null); }
        }

        /// <summary>The value of the most actuated bound control, or default when none is (or the action is disabled).</summary>
        public TValue ReadValue<TValue>() where TValue : struct => enabled && m_Value is TValue v ? v : default;

        float Threshold => type == InputActionType.Button ? 0.5f : 1e-6f;

        internal void Evaluate()
        {
            var (value, magnitude) = Read();
            bool actuated = magnitude >= Threshold, changed = !Equals(value, m_Value);
            bool pressedNow = actuated && !m_WasActuated, releasedNow = !actuated && m_WasActuated;
            m_Value = value; m_WasActuated = actuated;
            if (!m_InteractionParsed) { m_Interaction = Interaction.Parse(m_Interactions, m_Bindings); m_InteractionParsed = true; }
            if (m_Interaction != null) { m_Interaction.Process(this, actuated, pressedNow, releasedNow); return; }

            if (type == InputActionType.PassThrough) { if (changed) Raise(performed, value); return; }
            if (m_Phase == InputActionPhase.Waiting && (type == InputActionType.Value ? actuated : pressedNow)) { Start(); Perform(); }
            else if (m_Phase == InputActionPhase.Performed && actuated && changed && type == InputActionType.Value) Raise(performed, value);
            else if (m_Phase != InputActionPhase.Waiting && !actuated) Cancel();
        }

        internal void Start() { m_Phase = InputActionPhase.Started; Raise(started, m_Value); }
        internal void Perform() { m_Phase = InputActionPhase.Performed; Raise(performed, m_Value); }
        internal void Cancel() { m_Phase = InputActionPhase.Waiting; Raise(canceled, m_Value); }
        /// <summary>Performs and goes back to waiting, as a completed tap does.</summary>
        internal void PerformAndEnd() { Perform(); m_Phase = InputActionPhase.Waiting; }
        void Raise(Action<CallbackContext> callbacks, object value)
        {
            var ctx = new CallbackContext(value);
            foreach (Action<CallbackContext> c in callbacks?.GetInvocationList() ?? new Delegate[0])
                try { c(ctx); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---------------- bindings ----------------

        (object value, float magnitude) Read()
        {
            object best = null; float max = 0f;
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                var b = m_Bindings[i];
                if (b.isPartOfComposite) continue;
                if (b.isComposite)
                {
                    var parts = m_Bindings.Skip(i + 1).TakeWhile(p => p.isPartOfComposite).ToList();
                    var (v, m) = ReadComposite(b.path, parts);
                    if (best == null || m > max) { best = v; max = m; }
                    continue;
                }
                foreach (var c in Controls(b.path))
                    if (best == null || c.Magnitude > max) { best = c.Value; max = c.Magnitude; }
            }
            return (best, max);
        }

        (object value, float magnitude) ReadComposite(string composite, List<InputBinding> parts)
        {
            float Part(string n) => parts.Where(p => string.Equals(p.name, n, StringComparison.OrdinalIgnoreCase)).SelectMany(p => Controls(p.path)).Select(c => c.Magnitude).DefaultIfEmpty(0f).Max();
            switch (composite.Split('(')[0].ToLowerInvariant())
            {
                case "onemodifier":
                    if (Part("modifier") < 0.5f) return (null, 0f);
                    var bound = parts.Where(p => string.Equals(p.name, "binding", StringComparison.OrdinalIgnoreCase)).SelectMany(p => Controls(p.path)).OrderByDescending(c => c.Magnitude).FirstOrDefault();
                    return bound == null ? (null, 0f) : (bound.Value, bound.Magnitude);
                case "2dvector":
                case "dpad":
                    var v = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
                    if (v.sqrMagnitude > 1f) v.Normalize();
                    return (v, v.magnitude);
                // Only the OneModifier, 2DVector and Dpad composites are read here. Any other,
                // such as 1DAxis, throws NotSupportedException in this stub, while Unity supports
                // them.
                default:
                    throw new NotSupportedException($"Input System stand-in: composite '{composite}' is not supported.");
            }
        }

        /// <summary>The controls a path such as "&lt;Touchscreen&gt;/touch0/press" names on the enabled devices.</summary>
        internal static IEnumerable<InputControl> Controls(string path)
        {
            // Only paths of the form "<Layout>/control" match in this stub. Wildcards and usage
            // paths yield no controls, unlike Unity, which resolves them.
            if (string.IsNullOrEmpty(path) || path[0] != '<') yield break;
            int close = path.IndexOf('>');
            string layout = path.Substring(1, close - 1), inner = path.Substring(close + 1).TrimStart('/');
            foreach (var d in InputSystem.Devices)
            {
                if (!d.enabled) continue;
                bool match = false;
                for (var t = d.GetType(); t != typeof(InputDevice) && !match; t = t.BaseType) match = string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase);
                if (match && d.Find(inner) is InputControl c) yield return c;
            }
        }

        // ---------------- asset ----------------

        internal static InputAction FromJson(JObject a, JArray bindings)
        {
            var type = Enum.TryParse((string)a["type"], true, out InputActionType t) ? t : InputActionType.Value;
            var action = new InputAction((string)a["name"], type, interactions: (string)a["interactions"]);
            foreach (JObject b in bindings.Where(b => (string)b["action"] == action.name))
                action.AddBinding(new InputBinding
                {
                    name = (string)b["name"], path = (string)b["path"], interactions = (string)b["interactions"], action = action.name,
                    isComposite = (bool?)b["isComposite"] ?? false, isPartOfComposite = (bool?)b["isPartOfComposite"] ?? false,
                });
            return action;
        }
    }

    public sealed class InputActionMap : IEnumerable<InputAction>
    {
        readonly List<InputAction> m_Actions;
        internal InputActionMap(string name, IEnumerable<InputAction> actions) { this.name = name; m_Actions = actions.ToList(); }
        public string name { get; }
        public IReadOnlyList<InputAction> actions => m_Actions;
        public bool enabled => m_Actions.Any(a => a.enabled);
        public void Enable() { foreach (var a in m_Actions) a.Enable(); }
        public void Disable() { foreach (var a in m_Actions) a.Disable(); }
        /// <summary>
        /// Actions are matched by name only in this stub; Unity also accepts an action's ID.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
            m_Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'") : (InputAction)null);
        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        readonly List<InputActionMap> m_Maps = new List<InputActionMap>();
        public IReadOnlyList<InputActionMap> actionMaps => m_Maps;

        /// <summary>Reads the .inputactions JSON: maps, their actions (name, type, interactions) and bindings (path, action, name, interactions, composite flags).</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            var root = JObject.Parse(json);
            asset.name = (string)root["name"] ?? "";
            foreach (JObject m in root["maps"] ?? new JArray())
            {
                var bindings = (JArray)m["bindings"] ?? new JArray();
                asset.m_Maps.Add(new InputActionMap((string)m["name"], ((JArray)m["actions"] ?? new JArray()).Cast<JObject>().Select(a => InputAction.FromJson(a, bindings))));
            }
            return asset;
        }

        /// <summary>
        /// Maps are matched by name only here; Unity also accepts a map's ID.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            m_Maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'") : (InputActionMap)null);
        /// <summary>By "Map/Action" or by action name alone.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var slash = actionNameOrId.IndexOf('/');
            var found = slash >= 0 ? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
                                   : m_Maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
            return found ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'") : (InputAction)null);
        }
        public void Enable() { foreach (var m in m_Maps) m.Enable(); }
        public void Disable() { foreach (var m in m_Maps) m.Disable(); }
        public bool Contains(InputAction action) => m_Maps.Any(m => m.actions.Contains(action));
        public IEnumerator<InputAction> GetEnumerator() => m_Maps.SelectMany(m => m.actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem.Interactions
{
    /// <summary>An interaction named on an action or its bindings, such as "Hold(duration=1)"; times are in unscaled seconds.</summary>
    internal abstract class Interaction
    {
        protected float m_StartTime;
        protected static float Now => Time.realtimeSinceStartup;
        internal virtual void Reset() { }
        internal abstract void Process(InputAction action, bool actuated, bool pressedNow, bool releasedNow);

        internal static Interaction Parse(string actionInteractions, IEnumerable<InputBinding> bindings)
        {
            // In this stub, the action's interactions, or else those of the first binding that has
            // any, apply to every binding of the action. Unity keeps a binding's interactions to
            // that binding.
            var text = !string.IsNullOrEmpty(actionInteractions) ? actionInteractions : bindings.Select(b => b.interactions).FirstOrDefault(s => !string.IsNullOrEmpty(s));
            if (string.IsNullOrEmpty(text)) return null;
            int depth = 0, end = 0;
            // Only the first interaction of a list such as "Tap,Hold" is used here; Unity runs
            // each listed interaction.
            for (; end < text.Length && (depth > 0 || text[end] != ',' && text[end] != ';'); end++) depth += text[end] == '(' ? 1 : text[end] == ')' ? -1 : 0;
            var first = text.Substring(0, end).Trim();
            int open = first.IndexOf('(');
            var kind = (open < 0 ? first : first.Substring(0, open)).Trim().ToLowerInvariant();
            var args = open < 0 ? new Dictionary<string, float>() : first.Substring(open + 1).TrimEnd(')').Split(',').Select(p => p.Split('='))
                .Where(p => p.Length == 2).ToDictionary(p => p[0].Trim().ToLowerInvariant(), p => float.Parse(p[1], CultureInfo.InvariantCulture));
            float Arg(string n, float d) => args.TryGetValue(n.ToLowerInvariant(), out var v) ? v : d;
            switch (kind)
            {
                // Missing parameters fall back to fixed numbers in this stub. Unity takes them
                // from its input settings (defaultTapTime, defaultHoldTime, multiTapDelayTime).
                case "tap": return new TapInteraction { duration = Arg("duration", 0.2f) };
                case "hold": return new HoldInteraction { duration = Arg("duration", 0.4f) };
                case "multitap": return new MultiTapInteraction { tapCount = (int)Arg("tapCount", 2), tapTime = Arg("tapTime", 0.2f), tapDelay = Arg("tapDelay", 0.75f) };
                // Other interactions, such as Press or SlowTap, throw NotSupportedException in
                // this stub; Unity provides them.
                default: throw new NotSupportedException($"Input System stand-in: interaction '{kind}' is not supported.");
            }
        }
    }

    /// <summary>Press: started; released within duration: performed; held longer: canceled.</summary>
    internal sealed class TapInteraction : Interaction
    {
        public float duration;
        internal override void Process(InputAction a, bool actuated, bool pressedNow, bool releasedNow)
        {
            if (pressedNow && a.m_Phase == InputActionPhase.Waiting) { m_StartTime = Now; a.Start(); }
            else if (a.m_Phase == InputActionPhase.Started && actuated && Now - m_StartTime > duration) a.Cancel();
            else if (a.m_Phase == InputActionPhase.Started && releasedNow) { if (Now - m_StartTime <= duration) a.PerformAndEnd(); else a.Cancel(); }
        }
    }

    /// <summary>Press: started; held for duration: performed; released: canceled.</summary>
    internal sealed class HoldInteraction : Interaction
    {
        public float duration;
        internal override void Process(InputAction a, bool actuated, bool pressedNow, bool releasedNow)
        {
            if (pressedNow && a.m_Phase == InputActionPhase.Waiting) { m_StartTime = Now; a.Start(); }
            if (a.m_Phase == InputActionPhase.Started && actuated && Now - m_StartTime >= duration) a.Perform();
            else if (a.m_Phase != InputActionPhase.Waiting && !actuated) a.Cancel();
        }
    }

    /// <summary>First press: started; tapCount taps, each released within tapTime and the next pressed within tapDelay: performed; else canceled.</summary>
    internal sealed class MultiTapInteraction : Interaction
    {
        public int tapCount;
        public float tapTime, tapDelay;
        int m_Taps;
        float m_ReleaseTime;
        internal override void Reset() => m_Taps = 0;
        internal override void Process(InputAction a, bool actuated, bool pressedNow, bool releasedNow)
        {
            if (pressedNow)
            {
                if (a.m_Phase == InputActionPhase.Waiting) { m_Taps = 0; a.Start(); }
                m_StartTime = Now;
            }
            if (a.m_Phase != InputActionPhase.Started) return;
            if (releasedNow)
            {
                if (Now - m_StartTime > tapTime) { a.Cancel(); return; }
                m_ReleaseTime = Now;
                if (++m_Taps >= tapCount) a.PerformAndEnd();
            }
            else if (actuated ? Now - m_StartTime > tapTime : m_Taps > 0 && Now - m_ReleaseTime > tapDelay) a.Cancel();
        }
    }
}
