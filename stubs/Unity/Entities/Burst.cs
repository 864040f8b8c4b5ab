// Stand-in for Unity.Burst: BurstCompile is a plain marker (the code runs as ordinary C#).
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly | AttributeTargets.Delegate)]
    public sealed class BurstCompileAttribute : Attribute { }
}
