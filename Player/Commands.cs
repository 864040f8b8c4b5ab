// The typed commands that stand in for the screen and touch: show, click, type, pick, hold, drag,
// wait, quit; and for the world's pointer and keys: tap, press, move, release (a finger at a
// screen point), wheel, key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        /// <summary>
        /// Runs one command line and returns what it prints; wait advances the frames itself.
        /// </summary>
        public static string Run(string line, Action<float> wait)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            switch (parts[0])
            {
                case "show":
                    return Show(parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : null);
                case "click":
                    var toggle = Find(string.Join(" ", parts.Skip(1)))?.GetComponent<Toggle>();
                    if (toggle != null && toggle.gameObject.activeInHierarchy)
                    {
                        toggle.isOn = !toggle.isOn;
                        return "toggled";
                    }
                    if (parts.Length > 2 && Find(parts[1])?.GetComponent<TMP_Text>() is { } linked)
                        return ClickLink(linked, parts[2]);
                    if (Find(string.Join(" ", parts.Skip(1)))?.GetComponent<TMP_InputField>() is { } field && field.gameObject.activeInHierarchy)
                    {
                        // A locked field takes no tap, so it raises no select.
                        if (!field.interactable)
                            return "input not interactable";
                        field.OnSelect(null);
                        return field.isFocused ? "selected" : "input not interactable";
                    }
                    var button = Find(string.Join(" ", parts.Skip(1)))?.GetComponent<Button>();
                    if (button == null || !button.gameObject.activeInHierarchy)
                        return "no active button at " + string.Join(" ", parts.Skip(1));
                    if (!button.interactable)
                        return "button not interactable";
                    button.onClick.Invoke();
                    return "clicked";
                case "type":
                    var input = parts.Length > 1 ? Find(parts[1])?.GetComponent<TMP_InputField>() : null;
                    if (input == null || !input.gameObject.activeInHierarchy)
                        return "no active input field at " + (parts.Length > 1 ? parts[1] : "");
                    if (!input.interactable)
                        return "input not interactable";
                    if (!input.isFocused)
                        input.onSelect.Invoke(input.text);
                    input.text = parts.Length > 2 ? parts[2] : "";
                    if (input.isFocused)
                        input.DeactivateInputField();
                    else
                        input.onEndEdit.Invoke(input.text);
                    return "typed";
                case "pick":
                    SFB.StandaloneFileBrowser.PathsToPick = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
                    return "picked " + SFB.StandaloneFileBrowser.PathsToPick.Length;
                case "hold":
                    return Hold(parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 2f, wait);
                case "drag":
                    return Drag(parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 0f, wait);
                case "wait":
                    wait(parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
                    return "";
                case "tap":
                case "press":
                case "move":
                case "release":
                    return Pointer(line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), wait);
                case "wheel":
                    var mouse = Mouse.current ?? InputSystem.AddDevice<Mouse>();
                    InputSystem.QueueValue(mouse.scroll, new Vector2(0, parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 120f));
                    return "scrolled";
                case "key":
                    var keys = parts.Length > 1 ? parts[1].Split('+').Select(k => InputSystem.FindControl("<Keyboard>/" + k) as ButtonControl).ToList() : null;
                    if (keys == null || keys.Contains(null))
                        return "key KEY[+KEY] SECONDS, e.g. key shift+w 2";
                    keys.ForEach(k => InputSystem.QueueValue(k, 1f));
                    wait(parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 1f);
                    keys.ForEach(k => InputSystem.QueueValue(k, 0f));
                    return "released " + parts[1];
                default:
                    return "commands: show [PATH], click PATH, type PATH TEXT, pick FILE..., hold PATH [SECONDS], drag PATH DX, wait SECONDS, quit, tap X Y, press X Y [2], move X Y [2], release [2], wheel DELTA, key KEY[+KEY] SECONDS";
            }
        }

        /// <summary>
        /// A tap on the middle of a link of the text, as a touch the next frame reads.
        /// </summary>
        private static string ClickLink(TMP_Text text, string link)
        {
            var index = Array.FindIndex(text.textInfo.linkInfo, l => l.GetLinkID() == link);
            if (index < 0 || !text.gameObject.activeInHierarchy)
                return "no link " + link;
            var (start, length) = TMP_TextUtilities.LinkSpans(text.text)[index];
            var visible = System.Text.RegularExpressions.Regex.Replace(text.text, "<[^>]*>", "").Length;
            var corners = new Vector3[4];
            text.rectTransform.GetWorldCorners(corners);
            var x = corners[0].x + (corners[2].x - corners[0].x) * (start + length / 2f) / visible;
            var touch = Touchscreen.current.primaryTouch;
            InputSystem.QueueValue(touch.position, new Vector2(x, (corners[0].y + corners[2].y) / 2));
            InputSystem.QueueValue(touch.press, 1f);
            InputSystem.QueueValue(touch.press, 0f);
            return "clicked";
        }

        /// <summary>
        /// A long press: the pointer goes down on the object, stays for the seconds while the
        /// program runs, and comes up.
        /// </summary>
        private static string Hold(string path, float seconds, Action<float> wait)
        {
            var target = Find(path);
            if (target == null || !target.activeInHierarchy)
                return "no active object at " + path;
            var data = new PointerEventData(EventSystem.current) { position = Center(target) };
            var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
                return "nothing to press at " + path;
            wait(seconds);
            ExecuteEvents.ExecuteHierarchy(pressed, data, ExecuteEvents.pointerUpHandler);
            return "held";
        }

        /// <summary>
        /// A horizontal drag from the middle of the object by DX screen pixels (negative to the
        /// left), in ten steps a frame each. As the event system does, the press goes to the
        /// first object up the hierarchy that takes presses, the drag to the first that takes
        /// drags, and the release to both.
        /// </summary>
        private static string Drag(string path, float dx, Action<float> wait)
        {
            var target = Find(path);
            if (target == null || !target.activeInHierarchy)
                return "no active object at " + path;
            var start = Center(target);
            var data = new PointerEventData(EventSystem.current) { position = start };
            var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            var dragged = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.beginDragHandler)
                ?? target.GetComponentsInParent<IDragHandler>().OfType<Component>().FirstOrDefault()?.gameObject;
            if (dragged == null)
                return "nothing to drag at " + path;
            for (var i = 1; i <= 10; i++)
            {
                var position = start + new Vector2(dx * i / 10f, 0);
                data.delta = position - data.position;
                data.position = position;
                ExecuteEvents.ExecuteHierarchy(dragged, data, ExecuteEvents.dragHandler);
                wait(0.02f);
            }
            if (pressed != null)
                ExecuteEvents.ExecuteHierarchy(pressed, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(dragged, data, ExecuteEvents.endDragHandler);
            return "dragged";
        }

        private static Vector2 Center(GameObject target)
        {
            if (!(target.transform is RectTransform rect))
                return target.transform.position;
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return (corners[0] + corners[2]) / 2;
        }

        /// <summary>
        /// A finger at a screen point in pixels (the first one, or the second with a last argument 2):
        /// tap X Y, press X Y, move X Y, release. The next frame reads it.
        /// </summary>
        private static string Pointer(string[] parts, Action<float> wait)
        {
            var numbers = parts.Skip(1).Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToList();
            var second = numbers.Count == (parts[0] == "release" ? 1 : 3) && numbers.Last() == 2;
            var touch = Touchscreen.current.touches[second ? 1 : 0];
            if (parts[0] != "release")
            {
                if (numbers.Count < 2)
                    return parts[0] + " X Y";
                InputSystem.QueueValue(touch.position, new Vector2(numbers[0], numbers[1]));
            }
            if (parts[0] == "tap" || parts[0] == "press")
                InputSystem.QueueValue(touch.press, 1f);
            // A tap lifts the finger a frame after it touched.
            if (parts[0] == "tap")
                wait(0.02f);
            if (parts[0] == "tap" || parts[0] == "release")
                InputSystem.QueueValue(touch.press, 0f);
            return parts[0] == "tap" ? "tapped" : parts[0] == "press" ? "pressed" : parts[0] == "move" ? "moved" : "released";
        }

        public static IEnumerable<GameObject> Roots() =>
            Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
                .SelectMany(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects())
                .Concat(PlayerLoopRunner.DontDestroyOnLoadRoots)
                .Where(go => go != null);

        /// <summary>
        /// An object by its path of names from a root, e.g. Canvas/Login/Button.
        /// </summary>
        public static GameObject Find(string path)
        {
            var names = path.Trim('/').Split('/');
            var current = Roots().FirstOrDefault(r => r.name == names[0] && r.activeInHierarchy) ?? Roots().FirstOrDefault(r => r.name == names[0]);
            foreach (var name in names.Skip(1))
            {
                if (current == null)
                    return null;
                var children = Enumerable.Range(0, current.transform.childCount).Select(i => current.transform.GetChild(i).gameObject).ToList();
                // NAME#N: the N-th active child of that name (the cards of a list share one name).
                var nth = System.Text.RegularExpressions.Regex.Match(name, @"^(.+)#(\d+)$");
                current = nth.Success && !children.Any(c => c.name == name)
                    ? children.Where(c => c.name == nth.Groups[1].Value && c.activeInHierarchy).ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1)
                    : children.FirstOrDefault(c => c.name == name && c.activeInHierarchy) ?? children.FirstOrDefault(c => c.name == name);
            }
            return current;
        }

        public static string Show(string path = null)
        {
            var text = new StringBuilder();
            var start = path == null ? Roots() : new[] { Find(path) }.Where(g => g != null);
            foreach (var root in start)
                Describe(root, 0, text, path != null);
            if (path == null)
                text.Append(Entities());
            if (TouchScreenKeyboard.visible)
                text.Append("[on-screen keyboard over the bottom ").Append(TouchScreenKeyboard.area.height).AppendLine(" px]");
            return text.ToString();
        }

        /// <summary>
        /// The star field as the default world holds it: the stars, those hidden (turned into
        /// panels or kept in reserve) and those that drift, and the media entities.
        /// </summary>
        private static string Entities()
        {
            var world = Unity.Entities.World.DefaultGameObjectInjectionWorld;
            if (world == null || !world.IsCreated)
                return "";
            int Count(params Unity.Entities.ComponentType[] types) => world.EntityManager.CreateEntityQuery(types).CalculateEntityCount();
            var (star, disabled) = (typeof(Components.Star), typeof(Unity.Entities.Disabled));
            return $"[entities] stars: {Count(star) + Count(star, disabled)} ({Count(star, disabled)} hidden, " +
                   $"{Count(star, typeof(Components.Movable)) + Count(star, typeof(Components.Movable), disabled)} movable), " +
                   $"media: {Count(typeof(Components.Tags.Media), disabled)}\n";
        }

        private static void Describe(GameObject gameObject, int depth, StringBuilder text, bool pose = false)
        {
            if (!gameObject.activeInHierarchy)
                return;
            text.Append(' ', depth * 2).Append(gameObject.name);
            // A 3D object's world pose, where it is not at the origin unturned (always for the one asked for).
            var transform = gameObject.transform;
            if (!(transform is RectTransform) && gameObject.GetComponentInParent<Canvas>(true) == null && gameObject.GetComponent<UnityEngine.EventSystems.UIBehaviour>() == null && (pose || transform.position != Vector3.zero || transform.rotation != Quaternion.identity))
                text.Append(" at ").Append(transform.position).Append(" turned ").Append(transform.rotation.eulerAngles);
            // A UI object's place on the screen (pixels from the bottom left), for the one asked for.
            if (pose && transform is RectTransform rect)
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                text.Append(" on screen from ").Append((Vector2)corners[0]).Append(" to ").Append((Vector2)corners[2]);
            }
            if (gameObject.GetComponent<TMP_InputField>() is { } input)
                text.Append(input.interactable ? " [input: \"" : " [input, off: \"").Append(input.inputType == TMP_InputField.InputType.Password ? new string('*', input.text.Length) : input.text).Append("\"]");
            else if (gameObject.GetComponent<TMP_Text>() is { } label)
                text.Append(" \"").Append(label.text).Append('"');
            else if (gameObject.GetComponent<Text>() is { } legacyLabel)
                text.Append(" \"").Append(legacyLabel.text).Append('"');
            if (gameObject.GetComponent<RawImage>() is { } picture && picture.texture != null)
                text.Append(" [picture ").Append(picture.texture.width).Append('x').Append(picture.texture.height).Append(']');
            if (gameObject.GetComponent<AudioSource>() is { isPlaying: true })
                text.Append(" [playing]");
            if (gameObject.GetComponent<Button>() is { } button)
                text.Append(button.interactable ? " [button]" : " [button, off]");
            // A button's colour, where its picture is tinted.
            if (gameObject.GetComponent<Button>() != null && gameObject.GetComponent<Image>() is { } tint && tint.color != Color.white)
                text.Append($" [colour #{(int)(tint.color.r * 255):X2}{(int)(tint.color.g * 255):X2}{(int)(tint.color.b * 255):X2}]");
            if (gameObject.GetComponent<Toggle>() is { } toggle)
                text.Append(toggle.isOn ? " [toggle: on]" : " [toggle: off]");
            // What a 3D object shows: the picture on its material, or its video.
            if (gameObject.GetComponent<Renderer>()?.materials.Select(m => m?.GetTexture("_BaseMap")).FirstOrDefault(t => t != null) is { } mapped)
                text.Append($" [picture {mapped.width}x{mapped.height}]");
            if (gameObject.GetComponent<UnityEngine.Video.VideoPlayer>() is { enabled: true } video && video.url.Length > 0)
                text.Append($" [video {video.url}{(video.isPlaying ? ", playing" : video.isPaused ? ", paused" : "")}]");
            text.AppendLine();
            if (gameObject.GetComponent<TMP_InputField>() != null)
                return;
            for (var i = 0; i < gameObject.transform.childCount; i++)
                Describe(gameObject.transform.GetChild(i).gameObject, depth + 1, text);
        }
    }
}
