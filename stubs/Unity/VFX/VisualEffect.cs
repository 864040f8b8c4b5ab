// Stand-in for UnityEngine.VFX (Visual Effect Graph): VisualEffect is plain, nothing is simulated
// or drawn; it keeps the exposed property values set on it.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public sealed class VisualEffect : Behaviour
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetFloat(string name, float f) => m_Values[name] = f;
        public void SetVector3(string name, Vector3 v) => m_Values[name] = v;
        public float GetFloat(string name) => m_Values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public Vector3 GetVector3(string name) => m_Values.TryGetValue(name, out var v) && v is Vector3 x ? x : Vector3.zero;
    }
}
