/*
 * Defines a parameter attribute marker that is hidden from editor browsing and excluded from code
 * coverage.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.CompilerServices;

[AttributeUsage( AttributeTargets.Parameter, Inherited = false )]
[ExcludeFromCodeCoverage]
[EditorBrowsable( EditorBrowsableState.Never )]
public sealed class RequiresLocationAttribute : Attribute {
    public RequiresLocationAttribute() { }
}
