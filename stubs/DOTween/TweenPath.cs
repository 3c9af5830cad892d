// Stand-in for DOTween's path (DG.Tweening.Plugins.Core.PathCore.Path): the way through a list of
// waypoints, straight or Catmull-Rom, walked at constant speed.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class TweenPath
    {
        readonly Vector3[] wps;
        readonly PathType type;
        readonly int samplesPerSegment;
        // Cumulative length at each sample point (segment-major).
        readonly float[] lengths;
        readonly float totalLength;

        internal Vector3 Start => wps[0];
        internal Vector3 End => wps[wps.Length - 1];

        internal TweenPath(Vector3[] waypoints, PathType pathType, int resolution)
        {
            wps = waypoints;
            type = pathType;
            samplesPerSegment = type == PathType.Linear ? 1 : Math.Max(resolution, 10) * 2;
            int segments = Math.Max(wps.Length - 1, 0);
            lengths = new float[segments * samplesPerSegment + 1];
            Vector3 prev = wps[0];
            int n = 1;
            for (int s = 0; s < segments; s++)
            {
                for (int k = 1; k <= samplesPerSegment; k++)
                {
                    Vector3 p = Point(s, (float)k / samplesPerSegment);
                    lengths[n] = lengths[n - 1] + Vector3.Distance(prev, p);
                    prev = p;
                    n++;
                }
            }
            totalLength = lengths[lengths.Length - 1];
        }

        /// <summary>The point at fraction f (0..1) of the path's length.</summary>
        internal Vector3 Evaluate(float f)
        {
            int segments = wps.Length - 1;
            if (segments <= 0) return wps[0];
            if (f <= 0f) return wps[0];
            if (f >= 1f || totalLength <= 0f) return End;
            float want = f * totalLength;
            int lo = 0, hi = lengths.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (lengths[mid] < want) lo = mid; else hi = mid;
            }
            float span = lengths[hi] - lengths[lo];
            float within = span > 0f ? (want - lengths[lo]) / span : 0f;
            float sample = lo + within;
            int seg = Math.Min((int)(sample / samplesPerSegment), segments - 1);
            float t = (sample - seg * samplesPerSegment) / samplesPerSegment;
            return Point(seg, t);
        }

        Vector3 Point(int seg, float t)
        {
            Vector3 p1 = wps[seg];
            Vector3 p2 = wps[seg + 1];
            if (type == PathType.Linear) return Vector3.Lerp(p1, p2, t);
            // The ends use their own waypoint as the outer control point.
            Vector3 p0 = seg > 0 ? wps[seg - 1] : p1;
            Vector3 p3 = seg + 2 < wps.Length ? wps[seg + 2] : p2;
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }
    }
}
