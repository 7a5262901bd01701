namespace MoonGlasses.Utils;

/// <summary>
/// Gives a reference to a pointer field of an instance of <typeparamref name="TType"/>
/// (made by <see cref="SnagTools.PointerFieldRefAccess{TType, TField}(System.Reflection.FieldInfo)"/>).
/// </summary>
/// <typeparam name="TType"> The type holding the field. </typeparam>
/// <typeparam name="TField"> The type the field points at. </typeparam>
public unsafe delegate ref TField* PointerFieldRef<TType, TField>(TType instance) where TField : unmanaged;

/// <summary>
/// Gives a reference to a pointer field of an instance known only as an object
/// (made by <see cref="SnagTools.PointerFieldRefAccess{TField}(System.Type, System.Reflection.FieldInfo)"/>).
/// </summary>
/// <typeparam name="TField"> The type the field points at. </typeparam>
public unsafe delegate ref TField* PointerFieldRef<TField>(object instance) where TField : unmanaged;
