// The start: does the engine's part and no more. It registers the scenes that Scenes builds,
// loads the boot scene, runs frames and reads typed commands (one a line) from standard input;
// with no more input it ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Every frame advances by this fixed step, whether it comes from wait, a touch or a click.
        /// </summary>
        const float Step = Engine.FixedStep;
        static readonly List<Text> watched = new List<Text>();
        /// <summary>
        /// Last printed text per watched label, so a label is printed only when its text changes.
        /// </summary>
        static readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();

        public static void Main()
        {
            // Run's result already ends in its own newline when non-empty, so Write adds none;
            // blank lines are skipped and end of input stops the loop.
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
                if (line.Trim().Length > 0) Console.Write(Run(line));
        }

        // Loads the boot scene and runs the frames of the start: loading, login and the menu.
        public static void Start()
        {
            Engine.Reset();
            // Cleared before the boot scene loads, because building a scene's loading canvas calls
            // Watch.
            watched.Clear();
            shown.Clear();
            Scenes.Register();
            Engine.LoadScene(Scenes.Boot);
            // Nine seconds of fixed steps to pass the loading, login and menu stages.
            Frames(9f);
        }

        // Prints the loading screen's text as it changes.
        public static void Watch(Text text) => watched.Add(text);

        static void Frames(float seconds)
        {
            // The 1e-4 margin keeps float drift from adding a frame: Frames(Step) runs exactly one
            // frame.
            for (float t = 0; t < seconds - 1e-4f; t += Step)
            {
                Engine.Frame(Step);
                foreach (Text text in watched.Where(x => x != null && x.gameObject.activeInHierarchy))
                {
                    // A text keeps its last printed value while hidden, so it is not printed again
                    // if it shows up unchanged.
                    if (shown.TryGetValue(text, out string last) && last == text.text) continue;
                    shown[text] = text.text;
                    Console.WriteLine("[loading] " + text.text);
                }
            }
        }

        static void Touch(Vector2 at, Vector2 to)
        {
            // Began at the start point, then Ended at the end point, one frame each, so every
            // touch costs two frames.
            Input.touches = new[] { new UnityEngine.Touch { phase = TouchPhase.Began, position = at } };
            Frames(Step);
            Input.touches = new[] { new UnityEngine.Touch { phase = TouchPhase.Ended, position = to } };
            Frames(Step);
        }

        // Finds an object by the end of its path, inactive ones too; active ones first.
        static GameObject Find(string path)
        {
            GameObject active = GameObject.Find(path);
            if (active != null) return active;
            // Matches the whole path or any tail after a slash: "Block" matches
            // "BlocksContainer/Blue Block/Block"; the first match in AllObjects order wins.
            return Engine.AllObjects().FirstOrDefault(o => PathOf(o.transform) == path || PathOf(o.transform).EndsWith("/" + path));
        }

        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        static string Describe(GameObject o)
        {
            StringBuilder s = new StringBuilder(PathOf(o.transform) + (o.activeInHierarchy ? "" : " (inactive)"));
            // UI objects show their size only when it is nonzero; other objects show world
            // position and rotation instead.
            if (o.transform is RectTransform rect) { if (rect.sizeDelta != Vector2.zero) s.Append(" size " + rect.sizeDelta); }
            else s.Append(" at " + o.transform.position + " turned " + o.transform.rotation.eulerAngles);
            if (o.GetComponent<Text>() is Text text) s.Append(" text \"" + text.text + "\"");
            if (o.GetComponent<Image>() is Image image)
            {
                if (image.sprite != null) s.Append(" sprite " + image.sprite.name);
                if (!image.color.Equals(Color.white)) s.Append(" color " + image.color);
            }
            if (o.GetComponent<Slider>() is Slider slider) s.Append(" value " + slider.value.ToString(CultureInfo.InvariantCulture));
            if (o.GetComponent<InputField>() is InputField input) s.Append(" input \"" + input.text + "\"");
            if (o.GetComponent<Animator>() is Animator animator && animator.currentState != null) s.Append(" playing " + animator.currentState);
            if (o.GetComponent<Button>() is Button button) s.Append(button.interactable ? " button" : " button (not interactable)");
            return s.ToString();
        }

        // What a player sees: the active texts, buttons, sliders and fields, hidden groups left out.
        static IEnumerable<string> Screen(Transform t)
        {
            // Pruning at an inactive object or an alpha-0 group drops its whole subtree, so only
            // what is reachable from an active root is listed.
            if (!t.gameObject.activeSelf || (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha == 0f)) yield break;
            if (t.GetComponent<Text>() != null || t.GetComponent<Button>() != null || t.GetComponent<Slider>() != null || t.GetComponent<InputField>() != null)
                yield return Describe(t.gameObject);
            foreach (Transform c in t)
                foreach (string line in Screen(c)) yield return line;
        }

        // A tap lands on the active LOCKED panel over a button, and passes through a group that is
        // hidden or doesn't block raycasts.
        static bool Reached(Transform t)
        {
            // Only a direct child named LockedPanel blocks; after that the button and every
            // ancestor are checked for a hidden or non-blocking group.
            if (t.Find("LockedPanel") is Transform locked && locked.gameObject.activeSelf) return false;
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && (g.alpha == 0f || !g.blocksRaycasts)) return false;
            return true;
        }

        static T Need<T>(string path) where T : Component
        {
            GameObject o = Find(path);
            // Both failures throw ArgumentException, which Run turns into an "error:" line.
            if (o == null) throw new ArgumentException("no object " + path);
            T c = o.GetComponent<T>();
            if (c == null) throw new ArgumentException(path + " has no " + typeof(T).Name);
            return c;
        }

        // Runs one typed command and returns what it prints.
        public static string Run(string line)
        {
            // Splits only at the first space, so the argument may contain spaces, as object paths
            // do.
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                switch (words[0])
                {
                    case "wait": Frames(float.Parse(arg, CultureInfo.InvariantCulture)); return string.Empty;
                    case "scene": return "scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n";
                    case "show": return Find(arg) is GameObject o ? Describe(o) + "\n" : "no object " + arg + "\n";
                    case "screen": return string.Concat(Engine.Roots.SelectMany(r => Screen(r.transform)).Select(l => l + "\n"));
                    case "tap":
                        // The object's world position goes through Camera.main to screen space;
                        // with no main camera this throws NullReferenceException, which is caught
                        // below.
                        Vector3 p = Camera.main.WorldToScreenPoint(Need<Transform>(arg).position);
                        Touch(p, p);
                        return string.Empty;
                    case "tapat":
                        string[] xy = arg.Split(' ');
                        Vector2 at = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                        Touch(at, at);
                        return string.Empty;
                    case "swipe":
                        Vector2 from = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
                        // Starts at the screen centre and moves 400 pixels; any argument other
                        // than left, right or up counts as down.
                        Vector2 by = arg == "left" ? new Vector2(-400, 0) : arg == "right" ? new Vector2(400, 0) : arg == "up" ? new Vector2(0, 400) : new Vector2(0, -400);
                        Touch(from, from + by);
                        return string.Empty;
                    case "click":
                        Button b = Need<Button>(arg);
                        // Refused unless the button is active, interactable, enabled and Reached;
                        // otherwise its listeners run directly, followed by one frame.
                        if (!b.gameObject.activeInHierarchy || !b.interactable || !b.enabled || !Reached(b.transform)) return "not clickable " + arg + "\n";
                        b.onClick.Invoke();
                        Frames(Step);
                        return string.Empty;
                    case "press": Need<PointerTrigger>(arg).down.Invoke(); Frames(Step); return string.Empty;
                    case "release": Need<PointerTrigger>(arg).up.Invoke(); Frames(Step); return string.Empty;
                    case "slide":
                        // The last space separates path from value: "ZoomSlider 1" sets ZoomSlider
                        // to 1; with no space the Substring call throws, and the catch below
                        // reports it.
                        int cut = arg.LastIndexOf(' ');
                        Need<Slider>(arg.Substring(0, cut)).value = float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture);
                        Frames(Step);
                        return string.Empty;
                    case "type":
                        string[] pt = arg.Split(' ', 2);
                        // Sets the field text with no frame run after it, unlike the other input
                        // commands.
                        Need<InputField>(pt[0]).text = pt.Length > 1 ? pt[1] : string.Empty;
                        return string.Empty;
                    default: return "unknown command " + words[0] + "\n";
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
            {
                // Only the four filtered exception types become an error line; any other exception
                // still propagates out of Run.
                return "error: " + e.Message + "\n";
            }
        }
    }
}
