using UnityEngine;

/// <summary>
/// Places its object along a smooth (Catmull-Rom) path through points, given in its parent's
/// space: 0 is the first point, 1 the last.
/// </summary>
public class SplineWalker : MonoBehaviour
{
    public Vector3[] points;

    public void SetToPercent(float percent)
    {
        int last = points.Length - 1;
        float t = Mathf.Clamp01(percent) * last;
        int i = Mathf.Min((int)t, Mathf.Max(last - 1, 0));
        t -= i;

        Vector3 p0 = points[Mathf.Max(i - 1, 0)];
        Vector3 p1 = points[i];
        Vector3 p2 = points[Mathf.Min(i + 1, last)];
        Vector3 p3 = points[Mathf.Min(i + 2, last)];
        transform.localPosition = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t)
            + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
    }
}
