// Stand-in for the engine's animator (UnityEngine): the clips a scene gives it, played by name or
// by a flag's transition, calling the events of each clip on the object's scripts. It moves
// nothing; the clips carry their length, tag, events and the canvas group alphas they hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
        public string tag = string.Empty;
        public AnimationEvent[] events = new AnimationEvent[0];
        // Canvas group alphas the clip holds while it is the current one, by child path ("" for the
        // object).
        public Dictionary<string, float> alphas = new Dictionary<string, float>();
    }

    public struct AnimatorStateInfo
    {
        internal string tag;
        public bool IsTag(string tag) => this.tag == tag;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        // Set by the scene: the clips by state name, the state played on activation, and the
        // state each flag value leads to ("Flag=True").
        public Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public string defaultState;
        public Dictionary<string, string> transitions = new Dictionary<string, string>();

        [NonSerialized] internal bool wasActive;
        [NonSerialized] string state;
        [NonSerialized] float clipTime, lastTime;
        [NonSerialized] Dictionary<string, bool> flags = new Dictionary<string, bool>();

        public string currentState => state;

        internal void PlayDefault()
        {
            flags = new Dictionary<string, bool>();
            state = null;
            if (defaultState != null) Play(defaultState, -1, 0f);
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!clips.TryGetValue(stateName, out AnimationClip clip)) { Debug.LogWarning("Animator.Play: state " + stateName + " not found"); return; }
            if (stateName == state && float.IsNegativeInfinity(normalizedTime)) return;
            state = stateName;
            Hold(clip);
            clipTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * clip.length;
            lastTime = clipTime - 1e-4f;
        }

        // Writes the clip's values, as the engine does on each frame that the clip is current.
        void Hold(AnimationClip clip)
        {
            foreach (var a in clip.alphas)
            {
                CanvasGroup group = (a.Key == string.Empty ? transform : transform.Find(a.Key))?.GetComponent<CanvasGroup>();
                if (group != null) group.alpha = a.Value;
            }
        }

        public void SetBool(string name, bool value)
        {
            flags[name] = value;
            if (transitions.TryGetValue(name + "=" + value, out string next) && next != state) Play(next, -1, 0f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { tag = state != null ? clips[state].tag : string.Empty };

        internal void Advance(float dt)
        {
            if (state == null) return;
            AnimationClip clip = clips[state];
            Hold(clip);
            string playing = state;
            float from = lastTime, to = clipTime + dt * speed;
            if (!clip.isLooping) to = Math.Min(to, clip.length);
            clipTime = to;
            lastTime = to;
            if (to <= from) return;
            foreach (AnimationEvent e in clip.events.Where(e => Passed(e.time, from, to, clip)).ToList())
            {
                if (destroyed || state != playing) return;
                Fire(e);
            }
            if (clip.isLooping && clip.length > 0 && clipTime >= clip.length) { clipTime -= clip.length; lastTime = clipTime; }
        }

        static bool Passed(float t, float from, float to, AnimationClip clip) =>
            (t > from && t <= to) || (clip.isLooping && clip.length > 0 && t + clip.length > from && t + clip.length <= to);

        void Fire(AnimationEvent e)
        {
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo m = b.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object arg = ps.Length == 0 ? null : ps[0].ParameterType == typeof(string) ? e.stringParameter : (object)e.objectReferenceParameter;
                Engine.Guard(() => m.Invoke(b, ps.Length == 0 ? new object[0] : new[] { arg }));
            }
        }
    }
}
