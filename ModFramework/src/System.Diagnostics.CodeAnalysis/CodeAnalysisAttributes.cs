// ReSharper disable once CheckNamespace

#if ! NET5_0_OR_GREATER
using System;

namespace System.Diagnostics.CodeAnalysis
{
  [AttributeUsage( AttributeTargets.Method, Inherited = false )]
  [ExcludeFromCodeCoverage]
  public sealed class DoesNotReturnAttribute : Attribute { }

  
  [AttributeUsage( AttributeTargets.Parameter, Inherited = false )]
  [ExcludeFromCodeCoverage]
  public sealed class DoesNotReturnIfAttribute : Attribute
  {
    /// <summary>
    /// Gets the condition parameter value.
    /// </summary>
    public bool ParameterValue { get; }
    /// <summary>Initializes the attribute with the specified parameter value.</summary>
    /// <param name="parameterValue">The condition parameter value. Code after the method is considered unreachable by diagnostics if the argument to
    /// the associated parameter matches this value.</param>
    public DoesNotReturnIfAttribute( bool parameterValue ) { ParameterValue = parameterValue; }
  }

  
  [AttributeUsage( AttributeTargets.Parameter, Inherited = false )]
  [ExcludeFromCodeCoverage]
  public sealed class MaybeNullWhenAttribute : Attribute
  {
    /// <summary>
    /// Gets the return value condition.
    /// </summary>
    public bool ReturnValue { get; }

    /// <summary>Initializes the attribute with the specified return value condition.</summary>
    /// <param name="returnValue">The return value condition. If the method returns this value, the associated parameter may be null.</param>
    public MaybeNullWhenAttribute( bool returnValue ) { ReturnValue = returnValue; }
  }


  [AttributeUsage( AttributeTargets.Parameter, Inherited = false )]
  [ExcludeFromCodeCoverage]
  public sealed class NotNullWhenAttribute : Attribute
  {
    /// <summary>
    /// Gets the return value condition.
    /// </summary>
    public bool ReturnValue { get; }

    /// <summary>Initializes the attribute with the specified return value condition.</summary>
    /// <param name="returnValue">The return value condition. If the method returns this value, the associated parameter will not be null.</param>
    public NotNullWhenAttribute( bool returnValue ) { ReturnValue = returnValue; }
  }
  
  
  [AttributeUsage( AttributeTargets.Constructor, AllowMultiple = false, Inherited = false )]
  [ExcludeFromCodeCoverage]
  public sealed class SetsRequiredMembersAttribute : Attribute { }
}
#endif
