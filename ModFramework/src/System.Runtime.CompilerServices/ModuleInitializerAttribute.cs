/*
 * Declares the attribute the C# compiler recognises by name on module initializer methods.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
