// Stand-in for the Unity engine: AnimationCurve and Keyframe (cubic Hermite evaluation).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        readonly List<Keyframe> k = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => k.ToArray();
            set { k.Clear(); if (value != null) k.AddRange(value); Sort(); }
        }
        public int length => k.Count;

        void Sort()
        {
            // Stable by time, like Unity keeps keys ordered.
            var sorted = new List<Keyframe>(k);
            k.Clear();
            foreach (var key in sorted) { int i = k.Count; while (i > 0 && k[i - 1].time > key.time) i--; k.Insert(i, key); }
        }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        // A key at an existing time is not added (-1).
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < k.Count && k[i].time < key.time) i++;
            if (i < k.Count && k[i].time == key.time) return -1;
            k.Insert(i, key);
            return i;
        }

        public int MoveKey(int index, Keyframe key)
        {
            k.RemoveAt(index);
            int i = AddKey(key);
            if (i < 0) { k.Insert(index, key); Sort(); i = k.IndexOf(key); }
            return i;
        }

        // Clamped outside the keys; cubic Hermite with the keys' tangents in between.
        public float Evaluate(float time)
        {
            if (k.Count == 0) return 0;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Count - 1].time) return k[k.Count - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent) || dt <= 0) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
                 + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }

        // Like Unity: the tangent is the slope towards the neighbours; inner keys blend the left and
        // right slopes by weight (0 = even), end keys take the slope to their single neighbour.
        public void SmoothTangents(int index, float weight)
        {
            if (k.Count < 2 || index < 0 || index >= k.Count) return;
            float m;
            if (index == 0) m = Slope(k[0], k[1]);
            else if (index == k.Count - 1) m = Slope(k[index - 1], k[index]);
            else m = (1f + weight) * 0.5f * Slope(k[index - 1], k[index]) + (1f - weight) * 0.5f * Slope(k[index], k[index + 1]);
            var key = k[index];
            key.inTangent = key.outTangent = m;
            k[index] = key;
        }

        static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return Mathf.Abs(dx) < 1e-4f ? 0 : (b.value - a.value) / dx;
        }
    }
}
