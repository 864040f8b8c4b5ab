// The C# class the Input System generates from the project's Input.inputactions asset (one map,
// Player): the asset is embedded as JSON, as the generator does, and each action is reached
// through Player. Pointer paths serve both a finger and a mouse.
using UnityEngine.InputSystem;

public partial class @Input
{
    /// <summary>
    /// The action asset parsed from the embedded JSON; every action below belongs to it, so
    /// enabling or disabling it switches all of them together.
    /// </summary>
    public InputActionAsset asset { get; }

    /// <summary>
    /// Builds the asset and looks up each action once, so each property afterwards returns the same
    /// InputAction object without a search by name.
    /// </summary>
    public @Input()
    {
        // Action types decide how values arrive. Value actions pick one driving control and go
        // through started, performed and canceled. PassThrough actions report every change of any
        // bound control. Button actions fire through their interaction: here a tap, a multi-tap or
        // a one-second hold. Drag uses a OneModifier composite, so the pointer delta counts only
        // while the press is down.
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""Input"",
    ""maps"": [
        {
            ""name"": ""Player"",
            ""actions"": [
                { ""name"": ""Move"", ""type"": ""Value"", ""expectedControlType"": ""Vector2"", ""interactions"": """" },
                { ""name"": ""Look"", ""type"": ""Value"", ""expectedControlType"": ""Vector2"", ""interactions"": """" },
                { ""name"": ""Position"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"", ""interactions"": """" },
                { ""name"": ""Click"", ""type"": ""Button"", ""expectedControlType"": ""Button"", ""interactions"": ""Tap"" },
                { ""name"": ""DoubleClick"", ""type"": ""Button"", ""expectedControlType"": ""Button"", ""interactions"": ""MultiTap"" },
                { ""name"": ""DoubleTouch"", ""type"": ""Button"", ""expectedControlType"": ""Button"", ""interactions"": """" },
                { ""name"": ""MouseScroll"", ""type"": ""Value"", ""expectedControlType"": ""Axis"", ""interactions"": """" },
                { ""name"": ""Contact"", ""type"": ""Button"", ""expectedControlType"": ""Button"", ""interactions"": """" },
                { ""name"": ""Drag"", ""type"": ""Value"", ""expectedControlType"": ""Vector2"", ""interactions"": """" },
                { ""name"": ""Hold"", ""type"": ""Button"", ""expectedControlType"": ""Button"", ""interactions"": ""Hold(duration=1)"" },
                { ""name"": ""TouchPos1"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"", ""interactions"": """" },
                { ""name"": ""TouchPos2"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"", ""interactions"": """" },
                { ""name"": ""TouchDelta1"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"", ""interactions"": """" },
                { ""name"": ""TouchDelta2"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"", ""interactions"": """" }
            ],
            ""bindings"": [
                { ""name"": ""WASD"", ""path"": ""2DVector"", ""action"": ""Move"", ""isComposite"": true, ""isPartOfComposite"": false },
                { ""name"": ""up"", ""path"": ""<Keyboard>/w"", ""action"": ""Move"", ""isComposite"": false, ""isPartOfComposite"": true },
                { ""name"": ""down"", ""path"": ""<Keyboard>/s"", ""action"": ""Move"", ""isComposite"": false, ""isPartOfComposite"": true },
                { ""name"": ""left"", ""path"": ""<Keyboard>/a"", ""action"": ""Move"", ""isComposite"": false, ""isPartOfComposite"": true },
                { ""name"": ""right"", ""path"": ""<Keyboard>/d"", ""action"": ""Move"", ""isComposite"": false, ""isPartOfComposite"": true },
                { ""name"": """", ""path"": ""<Mouse>/delta"", ""action"": ""Look"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Pointer>/position"", ""action"": ""Position"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Pointer>/press"", ""action"": ""Click"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Pointer>/press"", ""action"": ""DoubleClick"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Touchscreen>/touch1/press"", ""action"": ""DoubleTouch"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Mouse>/scroll/y"", ""action"": ""MouseScroll"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Pointer>/press"", ""action"": ""Contact"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": ""PressedDelta"", ""path"": ""OneModifier"", ""action"": ""Drag"", ""isComposite"": true, ""isPartOfComposite"": false },
                { ""name"": ""modifier"", ""path"": ""<Pointer>/press"", ""action"": ""Drag"", ""isComposite"": false, ""isPartOfComposite"": true },
                { ""name"": ""binding"", ""path"": ""<Pointer>/delta"", ""action"": ""Drag"", ""isComposite"": false, ""isPartOfComposite"": true },
                { ""name"": """", ""path"": ""<Pointer>/press"", ""action"": ""Hold"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Touchscreen>/touch0/position"", ""action"": ""TouchPos1"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Touchscreen>/touch1/position"", ""action"": ""TouchPos2"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Touchscreen>/touch0/delta"", ""action"": ""TouchDelta1"", ""isComposite"": false, ""isPartOfComposite"": false },
                { ""name"": """", ""path"": ""<Touchscreen>/touch1/delta"", ""action"": ""TouchDelta2"", ""isComposite"": false, ""isPartOfComposite"": false }
            ]
        }
    ]
}");
        // Player
        m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
        // Each lookup throws when the name is absent, so an action renamed or removed in the JSON
        // fails here, at construction, rather than later as a null action.
        m_Player_Move = m_Player.FindAction("Move", throwIfNotFound: true);
        m_Player_Look = m_Player.FindAction("Look", throwIfNotFound: true);
        m_Player_Position = m_Player.FindAction("Position", throwIfNotFound: true);
        m_Player_Click = m_Player.FindAction("Click", throwIfNotFound: true);
        // DoubleClick shares the pointer press with Click and Contact; its MultiTap interaction
        // performs only on a second tap, while Click's Tap interaction performs on each short
        // press.
        m_Player_DoubleClick = m_Player.FindAction("DoubleClick", throwIfNotFound: true);
        m_Player_DoubleTouch = m_Player.FindAction("DoubleTouch", throwIfNotFound: true);
        m_Player_MouseScroll = m_Player.FindAction("MouseScroll", throwIfNotFound: true);
        m_Player_Contact = m_Player.FindAction("Contact", throwIfNotFound: true);
        m_Player_Drag = m_Player.FindAction("Drag", throwIfNotFound: true);
        // Hold performs only after the press has lasted the one second set in its interaction; a
        // shorter press cancels it.
        m_Player_Hold = m_Player.FindAction("Hold", throwIfNotFound: true);
        m_Player_TouchPos1 = m_Player.FindAction("TouchPos1", throwIfNotFound: true);
        m_Player_TouchPos2 = m_Player.FindAction("TouchPos2", throwIfNotFound: true);
        m_Player_TouchDelta1 = m_Player.FindAction("TouchDelta1", throwIfNotFound: true);
        m_Player_TouchDelta2 = m_Player.FindAction("TouchDelta2", throwIfNotFound: true);
    }

    /// <summary>
    /// Until this is called no action reports values or fires events; it enables every map in the
    /// asset.
    /// </summary>
    public void Enable()
    {
        asset.Enable();
    }

    /// <summary>
    /// Stops every action in the asset; an action in progress is canceled, so its listeners get
    /// their canceled callbacks.
    /// </summary>
    public void Disable()
    {
        asset.Disable();
    }

    // Player
    private readonly InputActionMap m_Player;
    /// <summary>
    /// These fields are readonly and set only in the constructor, so the actions live as long as
    /// this object and its asset.
    /// </summary>
    private readonly InputAction m_Player_Move;
    private readonly InputAction m_Player_Look;
    private readonly InputAction m_Player_Position;
    private readonly InputAction m_Player_Click;
    private readonly InputAction m_Player_DoubleClick;
    /// <summary>
    /// DoubleTouch has no interaction, so it performs as soon as a second finger touches down.
    /// </summary>
    private readonly InputAction m_Player_DoubleTouch;
    private readonly InputAction m_Player_MouseScroll;
    private readonly InputAction m_Player_Contact;
    /// <summary>
    /// Drag yields the pointer delta while the press modifier is held and zero otherwise.
    /// </summary>
    private readonly InputAction m_Player_Drag;
    private readonly InputAction m_Player_Hold;
    private readonly InputAction m_Player_TouchPos1;
    private readonly InputAction m_Player_TouchPos2;
    private readonly InputAction m_Player_TouchDelta1;
    private readonly InputAction m_Player_TouchDelta2;
    /// <summary>
    /// A view over the map that holds only the wrapper reference; copying it is cheap, and every
    /// copy points at the same actions.
    /// </summary>
    public struct PlayerActions
    {
        private @Input m_Wrapper;
        public PlayerActions(@Input wrapper) { m_Wrapper = wrapper; }
        /// <summary>
        /// Each property reads the wrapper's field, so it returns the same action that Enable and
        /// Disable switch.
        /// </summary>
        public InputAction @Move => m_Wrapper.m_Player_Move;
        public InputAction @Look => m_Wrapper.m_Player_Look;
        public InputAction @Position => m_Wrapper.m_Player_Position;
        public InputAction @Click => m_Wrapper.m_Player_Click;
        public InputAction @DoubleClick => m_Wrapper.m_Player_DoubleClick;
        public InputAction @DoubleTouch => m_Wrapper.m_Player_DoubleTouch;
        public InputAction @MouseScroll => m_Wrapper.m_Player_MouseScroll;
        public InputAction @Contact => m_Wrapper.m_Player_Contact;
        public InputAction @Drag => m_Wrapper.m_Player_Drag;
        public InputAction @Hold => m_Wrapper.m_Player_Hold;
        /// <summary>
        /// The numeral in these names is one above the touch index they read: 1 reads touch0, the
        /// first finger, and 2 reads touch1.
        /// </summary>
        public InputAction @TouchPos1 => m_Wrapper.m_Player_TouchPos1;
        public InputAction @TouchPos2 => m_Wrapper.m_Player_TouchPos2;
        public InputAction @TouchDelta1 => m_Wrapper.m_Player_TouchDelta1;
        public InputAction @TouchDelta2 => m_Wrapper.m_Player_TouchDelta2;
        /// <summary>
        /// Returns the map itself, for enabling, disabling or subscribing to the Player actions as
        /// a group.
        /// </summary>
        public InputActionMap Get() { return m_Wrapper.m_Player; }
    }
    /// <summary>
    /// A new struct on each access; it needs no heap allocation, and every instance shares this
    /// wrapper's actions.
    /// </summary>
    public PlayerActions @Player => new PlayerActions(this);
}
