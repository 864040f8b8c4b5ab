// Stand-in for the Input System package's devices and controls (UnityEngine.InputSystem): the
// InputSystem class, InputDevice, Pointer, Touchscreen (ten touches), Mouse, Keyboard, Gyroscope
// and their controls. The simulated phone has a Touchscreen, a Keyboard (Android's back button is
// its escape key) and a Gyroscope; AddDevice adds others (e.g. a Mouse). Nothing reads hardware:
// the start and tests feed values with InputSystem.QueueValue, and each frame's input update (after
// FixedUpdate, before Update) applies them in order, as Unity applies queued input events: deltas
// and scroll go back to zero first, a pointer or touch position that moves adds the move to its
// delta (a touch only while pressed), buttons note the frame they were pressed or released, and the
// enabled InputActions see every change (see InputAction.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        static readonly Queue<(InputControl control, object value)> s_Queue = new Queue<(InputControl, object)>();
        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();

        static InputSystem()
        {
            AddDevice<Touchscreen>();
            AddDevice<Keyboard>();
            AddDevice<Gyroscope>();
            PlayerLoopRunner.PreUpdating += Update;
        }
        internal static void Init() { }

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var d = new T();
            s_Devices.Add(d);
            d.MakeCurrent();
            return d;
        }
        public static void EnableDevice(InputDevice device) => device.enabled = true;
        public static void DisableDevice(InputDevice device) => device.enabled = false;
        internal static IEnumerable<InputDevice> Devices => s_Devices;

        /// <summary>Stand-in for the touches, clicks and key presses of a real device: queues a new value
        /// for the control, applied in the next frame's input update in the order queued. Set a touch's
        /// position before its press, so the press lands where the finger is.</summary>
        public static void QueueValue<TValue>(InputControl<TValue> control, TValue value) where TValue : struct
        {
            lock (s_Queue) s_Queue.Enqueue((control, value));
        }

        /// <summary>The first control a path such as "&lt;Keyboard&gt;/w" names on the enabled devices, or null.</summary>
        public static InputControl FindControl(string path) => InputAction.Controls(path).FirstOrDefault();

        static void Update()
        {
            foreach (var d in s_Devices) d.ResetDeltas();
            Evaluate();
            while (true)
            {
                (InputControl control, object value) e;
                lock (s_Queue) { if (s_Queue.Count == 0) break; e = s_Queue.Dequeue(); }
                e.control.device.MakeCurrent();
                e.control.Apply(e.value);
                Evaluate();
            }
        }
        static void Evaluate() { foreach (var a in s_EnabledActions.ToArray()) a.Evaluate(); }
    }

    // ---------------- controls ----------------

    public abstract class InputControl
    {
        public InputDevice device { get; internal set; }
        internal abstract object Value { get; }
        /// <summary>How far the control is actuated (0 at rest): |value| or the vector's length.</summary>
        internal abstract float Magnitude { get; }
        internal abstract void Apply(object value);
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal TValue m_Value;
        public TValue ReadValue() => m_Value;
        internal override object Value => m_Value;
        internal override void Apply(object value) => Set((TValue)value);
        internal virtual void Set(TValue value) => m_Value = value;
    }

    public class AxisControl : InputControl<float>
    {
        internal override float Magnitude => Mathf.Abs(m_Value);
    }

    public class ButtonControl : AxisControl
    {
        int m_PressedFrame = -1, m_ReleasedFrame = -1;
        public bool isPressed => m_Value >= 0.5f;
        public bool wasPressedThisFrame => m_PressedFrame == Time.frameCount;
        public bool wasReleasedThisFrame => m_ReleasedFrame == Time.frameCount;
        internal override void Set(float value)
        {
            bool was = isPressed;
            base.Set(value);
            if (isPressed && !was) m_PressedFrame = Time.frameCount;
            if (!isPressed && was) m_ReleasedFrame = Time.frameCount;
        }
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl<Vector2>
    {
        public readonly AxisControl x = new AxisControl(), y = new AxisControl();
        internal Vector2Control m_Delta;          // a position's delta, which its moves add to
        internal ButtonControl m_DeltaWhilePressed; // a touch position moves its delta only while this is pressed
        internal bool m_ResetsEachFrame;           // a delta or scroll
        internal override float Magnitude => m_Value.magnitude;
        internal override void Set(Vector2 value)
        {
            var old = m_Value;
            base.Set(value);
            x.Set(value.x); y.Set(value.y);
            if (m_Delta != null && (m_DeltaWhilePressed == null || m_DeltaWhilePressed.isPressed) && value != old)
                m_Delta.Set(m_Delta.m_Value + value - old);
        }
    }

    public class Vector3Control : InputControl<Vector3>
    {
        internal override float Magnitude => m_Value.magnitude;
    }

    /// <summary>One finger's controls.</summary>
    public class TouchControl
    {
        public ButtonControl press { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control { m_ResetsEachFrame = true };
        internal TouchControl() { position.m_Delta = delta; position.m_DeltaWhilePressed = press; }
    }

    // ---------------- devices ----------------

    public abstract class InputDevice
    {
        readonly Dictionary<string, InputControl> m_Controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        public bool enabled { get; internal set; } = true;
        internal void Add(string path, InputControl control)
        {
            control.device = this;
            m_Controls[path] = control;
            if (control is Vector2Control v) { Add(path + "/x", v.x); Add(path + "/y", v.y); }
        }
        /// <summary>The control at a path inside the device ("touch0/press", "scroll/y"), or null.</summary>
        internal virtual InputControl Find(string path) => m_Controls.TryGetValue(path, out var c) ? c : null;
        internal void ResetDeltas()
        {
            foreach (var c in m_Controls.Values.OfType<Vector2Control>().Where(v => v.m_ResetsEachFrame && v.m_Value != Vector2.zero).ToList()) c.Set(Vector2.zero);
        }
        internal abstract void MakeCurrent();
    }

    public class Pointer : InputDevice
    {
        public static Pointer current { get { InputSystem.Init(); return s_Current; } private set => s_Current = value; }
        static Pointer s_Current;
        public ButtonControl press { get; protected set; }
        public Vector2Control position { get; protected set; }
        public Vector2Control delta { get; protected set; }
        protected void AddPointerControls() { Add("press", press); Add("position", position); Add("delta", delta); }
        internal override void MakeCurrent() => current = this;
    }

    public class Touchscreen : Pointer
    {
        public static new Touchscreen current { get { InputSystem.Init(); return s_Current; } private set => s_Current = value; }
        static Touchscreen s_Current;
        public TouchControl[] touches { get; } = Enumerable.Range(0, 10).Select(_ => new TouchControl()).ToArray();
        /// <summary>The first finger (touch0).</summary>
        public TouchControl primaryTouch => touches[0];
        public Touchscreen()
        {
            for (int i = 0; i < touches.Length; i++)
                foreach (var part in new[] { "", "primaryTouch/" }.Take(i == 0 ? 2 : 1))
                {
                    var prefix = part == "" ? $"touch{i}/" : part;
                    Add(prefix + "press", touches[i].press); Add(prefix + "position", touches[i].position); Add(prefix + "delta", touches[i].delta);
                }
            press = touches[0].press; position = touches[0].position; delta = touches[0].delta;
            AddPointerControls();
        }
        internal override void MakeCurrent() { base.MakeCurrent(); current = this; }
    }

    public class Mouse : Pointer
    {
        public static new Mouse current { get { InputSystem.Init(); return s_Current; } private set => s_Current = value; }
        static Mouse s_Current;
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public Vector2Control scroll { get; } = new Vector2Control { m_ResetsEachFrame = true };
        public Mouse()
        {
            press = leftButton; position = new Vector2Control(); delta = new Vector2Control { m_ResetsEachFrame = true };
            position.m_Delta = delta;
            AddPointerControls();
            Add("leftButton", leftButton); Add("rightButton", rightButton); Add("scroll", scroll);
        }
        internal override void MakeCurrent() { base.MakeCurrent(); current = this; }
    }

    /// <summary>Keys are named as in binding paths ("escape", "shift", "g", "w").</summary>
    public class Keyboard : InputDevice
    {
        public static Keyboard current { get { InputSystem.Init(); return s_Current; } private set => s_Current = value; }
        static Keyboard s_Current;
        internal override InputControl Find(string path) { if (base.Find(path) == null) Add(path, new KeyControl()); return base.Find(path); }
        KeyControl Key(string name) => (KeyControl)Find(name);
        public KeyControl escapeKey => Key("escape");
        public KeyControl shiftKey => Key("shift");
        public KeyControl gKey => Key("g");
        public KeyControl hKey => Key("h");
        internal override void MakeCurrent() => current = this;
    }

    /// <summary>Plain: no sensor; angularVelocity keeps the value queued for it.</summary>
    public class Gyroscope : InputDevice
    {
        public static Gyroscope current { get { InputSystem.Init(); return s_Current; } private set => s_Current = value; }
        static Gyroscope s_Current;
        public Vector3Control angularVelocity { get; } = new Vector3Control();
        public float samplingFrequency { get; set; }
        public Gyroscope() { enabled = false; Add("angularVelocity", angularVelocity); }
        internal override void MakeCurrent() => current = this;
    }
}
