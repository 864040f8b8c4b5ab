// Stand-in for Unity UI (uGUI): UnityEngine.Canvas, CanvasGroup and RectTransformUtility;
// UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, handler interfaces); and
// UnityEngine.UI components as the project calls them. Nothing is drawn: components keep their
// values, Button / Toggle react to OnPointerClick as Unity's do, value setters raise their events.
// The EventSystem hit-tests the raycast-target graphics of screen-space canvases by their rects and,
// as the Input System's UI module does, sends each finger's press, drag, release and click to the
// handlers under it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    /// <summary>Screen-space canvases are laid out in pixels with the root canvas spanning the screen, so screen points are world points when no camera is given.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            if (cam == null) return true;
            var ray = cam.ScreenPointToRay(screenPoint);
            var n = rect.rotation * Vector3.back;
            var denom = Vector3.Dot(ray.direction, n);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            worldPoint = ray.GetPoint(Vector3.Dot(rect.position - ray.origin, n) / denom);
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }

    /// <summary>Sends an event to the handlers of an object, as the event system does for a pointer over it.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag((PointerEventData)d);

        /// <summary>Calls every enabled handler of T on the first object, from root up through its parents, that has one; returns that object, or null.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (!t.gameObject.activeInHierarchy || handlers.Count == 0)
                    continue;
                foreach (var handler in handlers)
                    functor(handler, eventData);
                return t.gameObject;
            }
            return null;
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current { get => systems.FirstOrDefault(); set { if (value != null) { systems.Remove(value); systems.Insert(0, value); } } }
        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }
        /// <summary>The active raycast-target graphics of screen-space canvases whose rect holds the point, the one drawn last (on top) first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var corners = new Vector3[4];
            // Hits come from every Graphic found, with the reverse of the FindObjects order
            // standing in for drawing order, rather than from GraphicRaycaster components and
            // canvas sorting as in Unity; GraphicRaycaster below is empty, and CanvasGroup
            // settings do not block hits here.
            foreach (var g in Object.FindObjects(typeof(UI.Graphic), false).Cast<UI.Graphic>().Reverse())
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.transform.root.GetComponent<Canvas>() is not Canvas c || c.renderMode == RenderMode.WorldSpace) continue;
                g.rectTransform.GetWorldCorners(corners);
                var p = eventData.position;
                if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }

        // Per finger: whether it was down at the last update, and the objects that took its press, click and drag.
        readonly Dictionary<int, (bool pressed, GameObject down, GameObject click, GameObject drag, bool dragging)> m_Fingers = new Dictionary<int, (bool, GameObject, GameObject, GameObject, bool)>();

        void Update()
        {
            var touches = InputSystem.Touchscreen.current.touches;
            for (int i = 0; i < touches.Length; i++)
            {
                var t = touches[i];
                var data = new PointerEventData(this) { position = t.position.ReadValue(), delta = t.delta.ReadValue() };
                m_Fingers.TryGetValue(i, out var f);
                if (t.press.isPressed && !f.pressed)
                {
                    var hit = Hit(data);
                    f = (true, Handler<IPointerDownHandler>(hit), Handler<IPointerClickHandler>(hit), Handler<IDragHandler>(hit), false);
                    Send<IPointerDownHandler>(f.down, h => h.OnPointerDown(data));
                }
                else if (t.press.isPressed && f.drag != null && data.delta != Vector2.zero)
                {
                    // Any non-zero delta on a held finger starts a drag; Unity's event system
                    // waits until the pointer has moved past pixelDragThreshold (10 pixels by
                    // default) before sending OnBeginDrag.
                    if (!f.dragging) Send<IBeginDragHandler>(f.drag, h => h.OnBeginDrag(data));
                    f.dragging = true;
                    Send<IDragHandler>(f.drag, h => h.OnDrag(data));
                }
                if (!t.press.isPressed && f.pressed)
                {
                    Send<IPointerUpHandler>(f.down, h => h.OnPointerUp(data));
                    if (f.click != null && Handler<IPointerClickHandler>(Hit(data)) == f.click) Send<IPointerClickHandler>(f.click, h => h.OnPointerClick(data));
                    if (f.dragging) Send<IEndDragHandler>(f.drag, h => h.OnEndDrag(data));
                    f = default;
                }
                m_Fingers[i] = f;
            }
        }

        GameObject Hit(PointerEventData data)
        {
            var results = new List<RaycastResult>();
            RaycastAll(data, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }
        /// <summary>The first object from this one up its parents with an active handler of the kind.</summary>
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go?.transform; t != null; t = t.parent)
                if (t.GetComponents<MonoBehaviour>().Any(b => b is T && b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
        static void Send<T>(GameObject go, Action<T> send)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var h in go.GetComponents<MonoBehaviour>().Where(b => b is T && b.isActiveAndEnabled).Cast<T>().ToList())
                try { send(h); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        /// <summary>The material set on the graphic, else the default UI material.</summary>
        public virtual Material material { get => materialForRendering; set => m_Material = value; }
        static Material s_DefaultMaterial;
        /// <summary>The material set on the graphic, else the default UI material all graphics share.</summary>
        public virtual Material materialForRendering => m_Material != null ? m_Material : s_DefaultMaterial ??= new Material { name = "Default UI Material" };
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>Interactable and not blocked by a parent CanvasGroup, as in Unity.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                }
            return true;
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (notify) onValueChanged.Invoke(m_IsOn);
        }
        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
    }

    /// <summary>A drag sets the value from the pointer's x across the slider's rect, as a horizontal slider does.</summary>
    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>Between 0 and 1 (the default range); a change raises onValueChanged.</summary>
        public float value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        /// <summary>
        /// Only a drag sets the value here; in Unity, Slider also handles pointer down, so a press
        /// on the track jumps the handle at once, and it honours direction, minValue, maxValue and
        /// wholeNumbers.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            var corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);
            value = Mathf.InverseLerp(corners[0].x, corners[2].x, eventData.position.x);
        }
        void Set(float input, bool notify)
        {
            var v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Normalized = new Vector2(0f, 1f);
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>Plain: keeps the position (1 = top); a change raises onValueChanged.</summary>
        public float verticalNormalizedPosition
        {
            get => m_Normalized.y;
            set { if (m_Normalized.y == value) return; m_Normalized.y = value; m_OnValueChanged.Invoke(m_Normalized); }
        }
    }

    /// <summary>
    /// CanvasScaler does nothing in this stub, so canvases stay in screen pixels; Unity's scales
    /// the canvas by its UI scale mode.
    /// </summary>
    public class CanvasScaler : UIBehaviour { }
    public class GraphicRaycaster : UIBehaviour { }

    /// <summary>No layout engine: rebuilds are no-ops.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
