// The engine's part of the start: small helpers that build a scene's objects in code, with blank
// placeholder art (sprites, meshes, materials) and the animator clips the scripts rely on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    // Pointer down and up on an object, as the scene wires them (the engine's event trigger).
    public class PointerTrigger : MonoBehaviour
    {
        /// <summary>
        /// Listeners on these two events are run only by whoever invokes them; in Program the press
        /// and release commands call down.Invoke and up.Invoke directly, and in the tutorial scene
        /// they are wired to the hammer stat indicator.
        /// </summary>
        public UnityEvent down = new UnityEvent();
        public UnityEvent up = new UnityEvent();
    }

    /// <summary>
    /// Each helper returns the object it made or changed, so calls nest inside one another, as in
    /// Inactive(UI(...)) or Transition(Animator(...), ...).
    /// </summary>
    static class Build
    {
        /// <summary>
        /// Cache of placeholder sprites keyed by name; nothing in these files clears it, so it
        /// lasts across scene builds and restarts of the start.
        /// </summary>
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        // A blank placeholder sprite, one per name.
        public static Sprite Sprite(string name)
        {
            // A second request for a name returns the very same Sprite object, so two calls to
            // Sprite("GlassPanel") give one instance and reference comparisons between them hold.
            if (!sprites.TryGetValue(name, out Sprite s))
            {
                // A 1 by 1 texture with the pivot at the zero corner; only the name matters to the
                // scripts.
                s = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                s.name = name;
                sprites[name] = s;
            }
            return s;
        }

        /// <summary>
        /// Unlike sprites, materials are not cached: every call makes a new one, so two calls with
        /// the same name give two distinct materials.
        /// </summary>
        public static Material Material(string name) => new Material(Shader.Find("Mobile/Diffuse")) { name = name };

        /// <summary>
        /// The given component types are attached when the object is made; SetParent with false
        /// keeps the local transform values instead of the world ones.
        /// </summary>
        public static GameObject Node(string name, Transform parent, params Type[] types)
        {
            GameObject o = new GameObject(name, types);
            if (parent != null) o.transform.SetParent(parent, false);
            return o;
        }

        /// <summary>
        /// The position is set after parenting, so it is local to the parent, or a world position
        /// when parent is null.
        /// </summary>
        public static GameObject Node(string name, Transform parent, Vector3 position, params Type[] types)
        {
            GameObject o = Node(name, parent, types);
            o.transform.localPosition = position;
            return o;
        }

        /// <summary>
        /// RectTransform is put first in the type list, so a UI call with no types gives an object
        /// holding only a RectTransform.
        /// </summary>
        public static GameObject UI(string name, Transform parent, params Type[] types) =>
            Node(name, parent, new[] { typeof(RectTransform) }.Concat(types).ToArray());

        /// <summary>
        /// Returns the same object so it can wrap a creation call; objects made this way start
        /// hidden until a script activates them.
        /// </summary>
        public static GameObject Inactive(GameObject o) { o.SetActive(false); return o; }

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text t = UI(name, parent, typeof(Text)).GetComponent<Text>();
            t.text = text;
            return t;
        }

        public static Button Button(string name, Transform parent, UnityAction onClick = null)
        {
            Button b = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        /// <summary>
        /// The value is set before the listener is added, so the starting value does not call
        /// onChange.
        /// </summary>
        public static Slider Slider(string name, Transform parent, float value, UnityAction<float> onChange)
        {
            Slider s = UI(name, parent, typeof(Slider)).GetComponent<Slider>();
            s.value = value;
            s.onValueChanged.AddListener(onChange);
            return s;
        }

        public static AnimationEvent Event(float time, string function, string text = null, UnityEngine.Object reference = null) =>
            new AnimationEvent { time = time, functionName = function, stringParameter = text, objectReferenceParameter = reference };

        public static AnimationClip Clip(string name, float length, params AnimationEvent[] events) =>
            new AnimationClip { name = name, length = length, events = events };

        public static AnimationClip Fade(AnimationClip clip, string path, float alpha)
        {
            // Later alphas for the same path overwrite earlier ones within this clip.
            clip.alphas[path] = alpha;
            return clip;
        }

        // An animator with its clips; the first is played when the object becomes active.
        public static Animator Animator(GameObject o, params AnimationClip[] clips)
        {
            // An existing Animator is reused, so a second call adds clips to it; a clip whose name
            // is already present replaces the older one.
            Animator a = o.GetComponent<Animator>() ?? o.AddComponent<Animator>();
            foreach (AnimationClip c in clips) a.clips[c.name] = c;
            // An existing default is kept: Animator(o, A, B) then Animator(o, C) still starts on
            // A; with no clips at all the default stays null.
            a.defaultState = a.defaultState ?? clips.FirstOrDefault()?.name;
            return a;
        }

        public static Animator Transition(Animator a, string flag, string whenTrue, string whenFalse)
        {
            // Keys are the flag name plus "=True" or "=False", so Transition(a, "Last5SecondFlag",
            // "StopwatchWarning", "StopwatchIdle") stores "Last5SecondFlag=True" mapped to
            // "StopwatchWarning".
            a.transitions[flag + "=True"] = whenTrue;
            a.transitions[flag + "=False"] = whenFalse;
            return a;
        }

        // A menu panel that a close clip turns off again.
        public static Animator Panel(string name, Transform parent, params AnimationEvent[] onOpen)
        {
            // Deactivated before the animator is added, so the open clip, being first and thus the
            // default, plays when a script turns the panel on; the close clip fires
            // GameMenuPanelDeactivate at 0.3 s, its very end.
            GameObject o = Inactive(UI(name, parent, typeof(GameMenuAnimationScript)));
            return Animator(o, Clip("OpenAnimation", 0.3f, onOpen), Clip("CloseAnimation", 0.3f, Event(0.3f, "GameMenuPanelDeactivate")));
        }

        // A dialog whose close button plays the close clip of its background.
        public static GameObject Dialog(string name, Transform parent, out Transform background)
        {
            // The outer dialog object starts inactive while the background holds the animator and
            // the close event, which fires GameMenuPanelParentDeactivate at the close clip's end
            // (0.2 s).
            GameObject dialog = Inactive(UI(name, parent));
            GameObject bg = UI("DialogBackground", dialog.transform, typeof(GameMenuAnimationScript));
            Animator a = Animator(bg, Clip("DialogOpenAnimation", 0.2f), Clip("DialogCloseAnimation", 0.2f, Event(0.2f, "GameMenuPanelParentDeactivate")));
            // The lambda captures this background's animator, so each dialog's close button plays
            // only its own close clip.
            Button("CloseButton", bg.transform, () => a.Play("DialogCloseAnimation"));
            background = bg.transform;
            return dialog;
        }

        // The loading screen that each scene's LoadLevelManager shows.
        public static void LoadingCanvas(LoadLevelManager llm, Transform parent)
        {
            // Every loading field of llm is assigned here, with the canvas kept inactive until
            // LoadLevelManager shows it.
            GameObject canvas = Inactive(UI("LoadingCanvas", parent));
            llm.loadingCanvas = canvas;
            llm.loadingBar = UI("LoadingBar", canvas.transform);
            llm.loadingBar.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 40);
            llm.loadingAnimation = UI("LoadingAnimation", canvas.transform, typeof(Image));
            llm.loadingText = Label("LoadingText", canvas.transform);
            llm.loadingDescription = Label("LoadingDescription", canvas.transform);
            // Only the loading text is registered, so Program prints its changes while the canvas
            // is active; the description label is not watched.
            Program.Watch(llm.loadingText);
        }
    }
}
