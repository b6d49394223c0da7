// Stand-in for the SuperSplines plugin's Spline: a path through its nodes, each with a custom value,
// taken as straight segments of equal share, for a parameter t from 0 to 1.
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour {
  public List<Vector3> nodes = new List<Vector3>();
  public List<float> customValues = new List<float>();

  // The segment that t falls in, and how far along it.
  int Segment(float t, out float along) {
    float s = Mathf.Clamp(t, 0, 1) * (nodes.Count - 1);
    int i = (int)Mathf.Clamp((float)System.Math.Floor(s), 0, nodes.Count - 2);
    along = s - i;
    return i;
  }

  public Vector3 GetPositionOnSpline(float t) {
    int i = Segment(t, out float along);
    return nodes[i] + (nodes[i + 1] - nodes[i]) * along;
  }

  public Quaternion GetOrientationOnSpline(float t) {
    int i = Segment(t, out float _);
    return Quaternion.LookRotation(nodes[i + 1] - nodes[i]);
  }

  public float GetCustomValueOnSpline(float t) {
    int i = Segment(t, out float along);
    return customValues[i] + (customValues[i + 1] - customValues[i]) * along;
  }

  // Samples start..end every step, then narrows around the nearest sample, halving the step each
  // of the iterations.
  public float GetClosestPointParam(Vector3 point, int iterations, float start, float end, float step) {
    float best = start;
    for (int n = 0; n <= iterations; n++) {
      for (float t = start; t <= end + 1e-6f; t += step)
        if ((GetPositionOnSpline(t) - point).magnitude < (GetPositionOnSpline(best) - point).magnitude) best = t;
      start = Mathf.Clamp(best - step, 0, 1);
      end = Mathf.Clamp(best + step, 0, 1);
      step /= 2f;
    }
    return best;
  }
}
