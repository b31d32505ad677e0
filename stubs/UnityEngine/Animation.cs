// Stand-in for Unity's time and animation: curves, clips and the Animation component, moved on by Engine.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0, 0)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // Hermite between the keys around time with their tangents, clamped at the ends.
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe k0 = keys[i - 1], k1 = keys[i];
                    float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
                    return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent
                        + (3 * s2 - 2 * s3) * k1.value + (s3 - s2) * dt * k1.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        public string name;
        public float time, length;
        public bool enabled;
    }

    // Plays one clip at a time: the default clip when it wakes, or one whose name Play is given.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        AnimationState state;

        public bool isPlaying
        {
            get { return state != null && state.enabled; }
        }

        public AnimationState this[string name]
        {
            // Gives a state only for the clip last played, where Unity has a state for every clip
            // on the component.
            get { return state != null && state.name == name ? state : null; }
        }

        /// <summary>
        /// Only the clip in clip can play, where Unity plays any clip added to the component by its
        /// name.
        /// </summary>
        public bool Play(string animation)
        {
            if (clip == null || clip.name != animation)
            {
                return false;
            }
            state = new AnimationState { name = animation, length = clip.length, enabled = true };
            return true;
        }

        internal override void OnWake()
        {
            if (playAutomatically && clip != null)
            {
                Play(clip.name);
            }
        }

        internal override void OnFrame()
        {
            if (isPlaying)
            {
                state.time += Time.deltaTime;
                state.enabled = state.time < state.length;
            }
        }
    }
}
