// Stand-in for the bought spline plug-in (Dreamteck.Splines): a SplineComputer holds the line's
// world points, and a SplineProjector moves its target object each frame to the point of that line
// nearest to its own position.
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineComputer : MonoBehaviour
    {
        public Vector3[] points = new Vector3[0];
    }

    public class SplineProjector : MonoBehaviour
    {
        public SplineComputer computer;
        public GameObject targetObject;

        void Update()
        {
            if (computer == null || targetObject == null)
            {
                return;
            }

            Vector3 here = transform.position;
            Vector3[] points = computer.points;
            Vector3 nearest = points[0];

            for (int i = 1; i < points.Length; i++)
            {
                Vector3 segment = points[i] - points[i - 1];
                float along = Mathf.Clamp01(Vector3.Dot(here - points[i - 1], segment) / segment.sqrMagnitude);
                Vector3 candidate = points[i - 1] + segment * along;

                if (Vector3.Distance(here, candidate) < Vector3.Distance(here, nearest))
                {
                    nearest = candidate;
                }
            }

            targetObject.transform.position = nearest;
        }
    }
}
