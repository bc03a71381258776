// Stand-in for DigitalRuby's FastLineRenderer. It renders nothing: it keeps the points appended
// since the last Reset, so a run can read the line.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.FastLineRenderer
{
    public class FastLineRendererProperties
    {
        public Vector3 Start;
        public float Radius;
        public Color Color;
        public Vector3 Velocity;
        public float AngularVelocity;
    }

    public class FastLineRenderer : MonoBehaviour
    {
        public Color TintColor;
        public float Turbulence;
        public List<Vector3> Points = new List<Vector3>();

        public void Reset() { Points.Clear(); }
        public void AppendLine(FastLineRendererProperties properties) { Points.Add(properties.Start); }
        public void Apply(bool keepLines) { }
    }
}
