// Stands in for the Spline asset script: a path through its child transforms in order, taken
// piecewise linear; t runs 0..1 by length along it.
using UnityEngine;

public class Spline : MonoBehaviour
{
    public Vector3 GetPositionOnSpline(float t)
    {
        float u;
        int i = Segment(t, out u);
        return Vector3.Lerp(Node(i), Node(i + 1), u);
    }

    public Quaternion GetOrientationOnSpline(float t)
    {
        float u;
        int i = Segment(t, out u);
        return Quaternion.LookRotation(Node(i + 1) - Node(i));
    }

    /// <summary>t of the nearest point; found exactly segment by segment, so no iterations are needed.</summary>
    public float GetClosestPoint(Vector3 position, int iterations)
    {
        float best = float.MaxValue, bestLength = 0, length = 0;
        for (int i = 0; i + 1 < transform.childCount; i++)
        {
            Vector3 a = Node(i), ab = Node(i + 1) - a;
            float l = ab.magnitude;
            float s = l > 0 ? Mathf.Clamp(Vector3.Dot(position - a, ab) / l, 0, l) : 0;
            float d = (a + ab.normalized * s - position).sqrMagnitude;
            if (d < best) { best = d; bestLength = length + s; }
            length += l;
        }
        return length > 0 ? bestLength / length : 0;
    }

    public Vector3 GetShortestConnection(Vector3 position, int iterations) =>
        GetPositionOnSpline(GetClosestPoint(position, iterations)) - position;

    Vector3 Node(int i) => transform.GetChild(i).position;

    int Segment(float t, out float u)
    {
        float length = 0;
        int last = transform.childCount - 2;
        for (int i = 0; i <= last; i++) length += (Node(i + 1) - Node(i)).magnitude;
        float s = Mathf.Clamp01(t) * length;
        for (int i = 0; ; i++)
        {
            float l = (Node(i + 1) - Node(i)).magnitude;
            if (s <= l || i == last) { u = l > 0 ? s / l : 0; return i; }
            s -= l;
        }
    }
}
