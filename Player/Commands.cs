// The typed commands that stand in for the screen and touch: show, click, type, wait, quit; and for
// the world's pointer and keys: tap, press, move, release (a finger at a screen point), wheel, key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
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
                    input.onSelect.Invoke(input.text);
                    input.text = parts.Length > 2 ? parts[2] : "";
                    input.onEndEdit.Invoke(input.text);
                    return "typed";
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
                    return "commands: show [PATH], click PATH, type PATH TEXT, wait SECONDS, quit, tap X Y, press X Y [2], move X Y [2], release [2], wheel DELTA, key KEY[+KEY] SECONDS";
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
                current = children.FirstOrDefault(c => c.name == name && c.activeInHierarchy) ?? children.FirstOrDefault(c => c.name == name);
            }
            return current;
        }

        public static string Show(string path = null)
        {
            var text = new StringBuilder();
            var start = path == null ? Roots() : new[] { Find(path) }.Where(g => g != null);
            foreach (var root in start)
                Describe(root, 0, text, path != null);
            return text.ToString();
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
            if (gameObject.GetComponent<TMP_InputField>() is { } input)
                text.Append(" [input: \"").Append(input.inputType == TMP_InputField.InputType.Password ? new string('*', input.text.Length) : input.text).Append("\"]");
            else if (gameObject.GetComponent<TMP_Text>() is { } label)
                text.Append(" \"").Append(label.text).Append('"');
            if (gameObject.GetComponent<Button>() is { } button)
                text.Append(button.interactable ? " [button]" : " [button, off]");
            if (gameObject.GetComponent<Toggle>() is { } toggle)
                text.Append(toggle.isOn ? " [toggle: on]" : " [toggle: off]");
            text.AppendLine();
            if (gameObject.GetComponent<TMP_InputField>() != null)
                return;
            for (var i = 0; i < gameObject.transform.childCount; i++)
                Describe(gameObject.transform.GetChild(i).gameObject, depth + 1, text);
        }
    }
}
