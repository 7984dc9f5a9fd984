// Part of the engine stand-in: legacy Animation, AnimationState and AnimationClip; values are kept, nothing plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip()
        {
        }
    }

    public class AnimationState
    {
        public AnimationState()
        {
            normalizedTime = Animator.FinishedTime;
        }

        public string name { get; set; }

        public float normalizedTime { get; set; }
    }

    public class Animation : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, AnimationState> animationStates = new Dictionary<string, AnimationState>();
        private AnimationClip defaultClip;

        public Animation()
        {
        }

        // A blank component stands for prefab content, so it has a blank default clip.
        public AnimationClip clip
        {
            get
            {
                if ((object)defaultClip == null)
                    defaultClip = new AnimationClip { name = "" };
                return defaultClip;
            }
            set { defaultClip = value; }
        }

        public AnimationState this[string name]
        {
            get
            {
                string key = name ?? "";
                AnimationState state;
                // Any name gets a new state here, stored and already finished; Unity's indexer
                // gives null for a name the component has no state for.
                if (!animationStates.TryGetValue(key, out state))
                {
                    state = new AnimationState { name = key };
                    animationStates[key] = state;
                }
                return state;
            }
        }
    }
}
