// The typed commands that stand in for the screen and touch: show, click, type, wait, quit.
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
                default:
                    return "commands: show [PATH], click PATH, type PATH TEXT, wait SECONDS, quit";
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
                Describe(root, 0, text);
            if (path == null)
                text.Append(Entities());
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

        private static void Describe(GameObject gameObject, int depth, StringBuilder text)
        {
            if (!gameObject.activeInHierarchy)
                return;
            text.Append(' ', depth * 2).Append(gameObject.name);
            if (gameObject.GetComponent<TMP_InputField>() is { } input)
                text.Append(" [input: \"").Append(input.inputType == TMP_InputField.InputType.Password ? new string('*', input.text.Length) : input.text).Append("\"]");
            else if (gameObject.GetComponent<TMP_Text>() is { } label)
                text.Append(" \"").Append(label.text).Append('"');
            if (gameObject.GetComponent<Button>() is { } button)
                text.Append(button.interactable ? " [button]" : " [button, off]");
            if (gameObject.GetComponent<Toggle>() is { } toggle)
                text.Append(toggle.isOn ? " [toggle: on]" : " [toggle: off]");
            // What a 3D object shows: the picture on its material, or its video.
            if (gameObject.GetComponent<Renderer>()?.materials.Select(m => m?.GetTexture("_BaseMap")).FirstOrDefault(t => t != null) is { } picture)
                text.Append($" [picture {picture.width}x{picture.height}]");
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
