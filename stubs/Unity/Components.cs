// Stand-in for the Unity engine's built-in components that the scripts set: Animator and
// RuntimeAnimatorController, AudioSource, LineRenderer. Nothing is animated, heard or drawn here;
// they keep what is set, and an animator controller runs the host's action for a trigger.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// What a trigger leads to (its transition and the animation's events) belongs to the
    /// controller asset, so the host registers an action per trigger.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<string, Action<Animator>> mActions = new Dictionary<string, Action<Animator>>();

        public void on(string trigger, Action<Animator> action) { mActions[trigger] = action; }
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, int> mTriggers = new Dictionary<string, int>();

        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetTrigger(string name) { if (!mTriggers.ContainsKey(name)) mTriggers[name] = Time.frameCount; }

        public void ResetTrigger(string name) { mTriggers.Remove(name); }

        /// <summary>
        /// Host, each frame: a trigger set before this frame that the controller has an action for
        /// is used up and its action runs; any other trigger stays set, as one that no transition
        /// takes does in Unity.
        /// </summary>
        internal void fire()
        {
            Action<Animator> action;
            foreach (var trigger in mTriggers.ToArray())
                if (trigger.Value < Time.frameCount && runtimeAnimatorController != null && runtimeAnimatorController.mActions.TryGetValue(trigger.Key, out action))
                {
                    mTriggers.Remove(trigger.Key);
                    try { action(this); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume = 1f;
    }

    public sealed class LineRenderer : Component
    {
        private readonly Vector3[] mPositions = new Vector3[2];

        public Color startColor = new Color(1, 1, 1, 1);

        public void SetPosition(int index, Vector3 position) { mPositions[index] = position; }
    }
}
