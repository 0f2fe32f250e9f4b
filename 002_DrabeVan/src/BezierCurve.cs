/*
 * Samples a Bézier curve built from any number of control points. UpdateCurve refills a list owned
 * by the caller with evenly spaced samples. Each sample comes from GetPointByList, which keeps
 * blending neighbouring points with GetPoint until one point is left. Create calls UpdateCurve on
 * a fresh list.
 */
namespace DrabeVan
{
    using System.Collections.Generic;
    using UnityEngine;

    public class BezierCurve
    {
        public static List<Vector3> Create(List<Vector3> points, int numOfPathPoints)
        {
            List<Vector3> result = new List<Vector3>();
            UpdateCurve(ref result, points, numOfPathPoints);
            return result;
        }

        /// <summary>
        /// The list is passed by ref so that a null argument can be replaced; a list that already
        /// exists is cleared and reused. Samples run from t = 0 to t = 1 inclusive. For 3 samples
        /// the step is 1/(3-1) = 0.5, giving t = 0, 0.5 and 1. One sample uses t = 0 alone, and
        /// zero or fewer leaves the list empty.
        /// </summary>
        public static void UpdateCurve(ref List<Vector3> pathPoints, List<Vector3> points, int numOfPathPoints)
        {
            if (pathPoints == null)
            {
                pathPoints = new List<Vector3>();
            }
            pathPoints.Clear();

            if (numOfPathPoints < 1)
            {
                return;
            }

            float t = numOfPathPoints > 1 ? 1.0f / (numOfPathPoints - 1) : 0f;
            for (int i = 0; i < numOfPathPoints; i++)
            {
                pathPoints.Add(GetPointByList(points, i * t));
            }
        }

        /// <summary>
        /// Each pass turns n points into the n-1 blends of adjacent pairs, then recurses until one
        /// point remains. Example at t = 0.5 with (0,0,0), (2,0,0), (2,2,0): the first pass gives
        /// (1,0,0) and (2,1,0), the second gives (1.5,0.5,0). A list of zero or one point forms no
        /// pair, so the error is logged and Vector3.zero is returned.
        /// </summary>
        private static Vector3 GetPointByList(List<Vector3> points, float t)
        {
            List<Vector3> nextPoints = new List<Vector3>();
            for (int i = 0; i < points.Count; i++)
            {
                int nextIndex = i + 1;
                if (nextIndex < points.Count)
                {
                    nextPoints.Add(GetPoint(points[i], points[nextIndex], t));
                }
            }

            if (nextPoints.Count <= 0)
            {
                Debug.Log("[BezierCurve] GetPoint ERROR");
                return Vector3.zero;
            }

            if (nextPoints.Count == 1)
            {
                return nextPoints[0];
            }

            return GetPointByList(nextPoints, t);
        }

        /// <summary>
        /// Computes p0 + (p1 - p0) * t on each axis. t is not clamped, so values outside 0..1
        /// extrapolate past the ends.
        /// </summary>
        public static Vector3 GetPoint(Vector3 p0, Vector3 p1, float t)
        {
            Vector3 B;

            float dx = p1.x - p0.x;
            float dy = p1.y - p0.y;
            float dz = p1.z - p0.z;

            B.x = dx * t + p0.x;
			B.y = dy * t + p0.y;
            B.z = dz * t + p0.z;
            return B;
        }
    }
}
