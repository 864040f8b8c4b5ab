// Stand-in for the Beebyte Obfuscator attributes the project marks classes with: plain markers,
// nothing is obfuscated here.
using System;

namespace Beebyte.Obfuscator
{
    /// <summary>Keeps the marked class and its members unrenamed.</summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class SkipAttribute : Attribute { }
}
