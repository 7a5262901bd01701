using System;
using System.Reflection;
using HarmonyLib;
using JetBrains.Annotations;
using MoonGlasses.Utils;

namespace MoonGlasses.Snag;

/// <summary>
/// A class used for reading and writing field information.
/// </summary>
public abstract class FieldAccessor
{
    /// <summary>
    /// The type of the instance being read from.
    /// </summary>
    public readonly System.Type inType;
    
    /// <summary>
    /// Reflection info which is being accessed. 
    /// </summary>
    public readonly FieldInfo info;

    /// <summary>
    /// If the field is static.
    /// </summary>
    public bool IsStatic => info.IsStatic;

    protected FieldAccessor(FieldInfo info, System.Type inType)
    {
        this.inType = inType;
        this.info = info;
    }

    /// <summary>
    /// Get this value as a generic accessor.
    /// </summary>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessor<object, TField>? AsGeneric<TField>()
    {
        // A plain type test that returns null unless this object was created with exactly these
        // type arguments; nothing is converted.
        return this as FieldAccessor<object, TField>;
    }

    /// <summary>
    /// Get this value as a generic accessor.
    /// </summary>
    /// <typeparam name="TType"> The type to read from. </typeparam>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessor<TType, TField>? AsGeneric<TType, TField>()
    {
        return this as FieldAccessor<TType, TField>;
    }

    /// <summary>
    /// Get this value as a field ref accessor.
    /// </summary>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessorFieldRef<object, TField>? AsFieldRef<TField>()
    {
        // When the exact type test fails, an untyped <object, object> instance is rebuilt with the
        // requested type arguments through the explicit operator. The cast via
        // FieldAccessor<object, object> is what selects that operator. The result is a new
        // accessor on the same FieldInfo, not this object.
        return this as FieldAccessorFieldRef<object, TField>
               ?? (this is FieldAccessorFieldRef<object, object> other ? (FieldAccessorFieldRef<object, TField>)(FieldAccessor<object, object>)other : null);
    }

    /// <summary>
    /// Get this value as a field ref accessor.
    /// </summary>
    /// <typeparam name="TType"> The type to read from. </typeparam>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessorFieldRef<TType, TField>? AsFieldRef<TType, TField>()
    {
        // Same fallback as the single-argument form, with TType as the instance type.
        return this as FieldAccessorFieldRef<TType, TField>
               ?? (this is FieldAccessorFieldRef<object, object> other ? (FieldAccessorFieldRef<TType, TField>)(FieldAccessor<object, object>)other : null);
    }

    /// <summary>
    /// Get this value as a field accessor.
    /// </summary>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessorField<object, TField>? AsField<TField>()
    {
        // Same rebuild fallback as AsFieldRef, applied to untyped field accessors.
        return this as FieldAccessorField<object, TField>
               ?? (this is FieldAccessorField<object, object> other ? (FieldAccessorField<object, TField>)(FieldAccessor<object, object>)other : null);
    }

    /// <summary>
    /// Get this value as a field accessor.
    /// </summary>
    /// <typeparam name="TType"> The type to read from. </typeparam>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessorField<TType, TField>? AsField<TType, TField>()
    {
        return this as FieldAccessorField<TType, TField> ?? (this is FieldAccessorField<object, object> other ? (FieldAccessorField<TType, TField>)(FieldAccessor<object, object>)other : null);
    }

    /// <summary>
    /// Get this value as a struct field ref accessor.
    /// </summary>
    /// <typeparam name="TType"> The type to read from. </typeparam>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessorStructFieldRef<TType, TField>? AsStructFieldRef<TType, TField>() where TType : struct
    {
        // Unlike AsFieldRef, the fallback here tests for an untyped FieldAccessorField.
        return this as FieldAccessorStructFieldRef<TType, TField> ?? (this is FieldAccessorField<object, object> other ? (FieldAccessorStructFieldRef<TType, TField>)(FieldAccessor<object, object>)other : null);
    }

    /// <summary>
    /// Get this value as a pointer field ref accessor.
    /// </summary>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessorPointerFieldRef<object, TField>? AsPointerFieldRef<TField>() where TField : unmanaged
    {
        // Pointer accessors convert to an untyped FieldAccessorField, so the fallback looks for
        // that type and rebuilds a pointer accessor from its FieldInfo.
        return this as FieldAccessorPointerFieldRef<object, TField> ?? (this is FieldAccessorField<object, object> other ? (FieldAccessorPointerFieldRef<object, TField>)(FieldAccessor<object, object>)other : null);
    }
    
    /// <summary>
    /// Get this value as a pointer field ref accessor.
    /// </summary>
    /// <typeparam name="TType"> The type to read from. </typeparam>
    /// <typeparam name="TField"> The field type. </typeparam>
    public FieldAccessorPointerFieldRef<TType, TField>? AsPointerFieldRef<TType, TField>() where TField : unmanaged
    {
        return this as FieldAccessorPointerFieldRef<TType, TField> ?? (this is FieldAccessorField<object, object> other ? (FieldAccessorPointerFieldRef<TType, TField>)(FieldAccessor<object, object>)other : null);
    }
}

/// <summary>
/// A class used for reading and writing field information.
/// </summary>
/// <typeparam name="TType"> The type used in a instance field. </typeparam>
/// <typeparam name="TField"> The field type. </typeparam>
public abstract class FieldAccessor<TType, TField> : FieldAccessor
{
    /// <summary>
    ///  Gets the underlying value of this field.
    /// </summary>
    /// <param name="instance"> The instance containing this value. </param>
    /// <returns> The value of the field. </returns>
    public abstract TField Get(ref TType instance);

    /// <summary>
    /// Sets the underlying value of this field.
    /// </summary>
    /// <param name="instance"> The instance containing this value. </param>
    /// <param name="value"> The value to set on the field. </param>
    public abstract void Set(ref TType instance, TField value);

    /// <summary>
    /// Gets the underlying reference of this field.
    /// </summary>
    /// <param name="instance"> The instance containing this value. </param>
    /// <returns> The reference to a field. </returns>
    public abstract ref TField TryGetRef(ref TType instance);
    
    /// <summary>
    /// Tries to get ptr this field.
    /// </summary>
    /// <param name="instance"> The instance containing this value. </param>
    /// <returns> The reference to the field's pointer. </returns>
    [MustUseReturnValue]
    public abstract unsafe ref TField* TryGetPtr(TType instance);

    /// <summary>
    /// Gets the underlying value of this field.
    /// </summary>
    /// <returns> The value of the field. </returns>
    public abstract TField Get();

    /// <summary>
    /// Sets the underlying value of this field.
    /// </summary>
    /// <param name="value"> The value to set on the field. </param>
    public abstract void Set(TField value);

    /// <summary>
    /// Gets the underlying reference of this field.
    /// </summary>
    /// <returns> The reference to a field. </returns>
    public abstract ref TField TryGetRef();

    /// <summary>
    /// A struct getter.
    /// </summary>
    public FieldAccessorValue Value => (ref TType instance) => TryGetRef(ref instance);

    /// <summary>
    /// A ref getter. 
    /// </summary>
    public FieldAccessorReference Reference => TryGetRef;

    /// <summary>
    /// Equivalent of <see cref="Value"/>.
    /// </summary>
    public TField this[TType instance]
    {
        // The instance is taken by value, so for a struct TType the setter changes only a copy and
        // the caller's value is unchanged. Use Set(ref ...) to write back.
        get => Get(ref instance);
        set => Set(ref instance, value);
    }

    /// <summary>
    /// Static version of <see cref="Value"/>.
    /// </summary>
    public TField Static
    {
        get
        {
            // Only this property checks IsStatic; calling Get() or Set(value) directly performs no
            // such check.
            if (!IsStatic)
            {
                throw new Exception("Field is not static.");
            }

            return Get();
        }
        set
        {
            if (!IsStatic)
            {
                throw new Exception("Field is not static.");
            }

            Set(value);
        }
    }

    /// <summary>
    /// A ref getter.
    /// </summary>
    public delegate ref TField FieldAccessorReference(ref TType instance);

    /// <summary>
    /// A struct getter.
    /// </summary>
    public delegate TField FieldAccessorValue(ref TType instance);

    /// <summary>
    /// When no type is given, TType is used, so accessors made by the conversion operators report
    /// object.
    /// </summary>
    protected FieldAccessor(FieldInfo info, System.Type? inType = null) : base(info, inType ?? typeof(TType)) { } 
}

/// <summary>
/// A field accessor usable for gaining either struct or class fields.
/// </summary>
/// <typeparam name="TType"> The type used in a instance field. </typeparam>
/// <typeparam name="TField"> The field type. </typeparam>
public class FieldAccessorField<TType, TField> : NoPointerFieldAccessor<TType, TField>
{
    public FieldAccessorField(FieldInfo info, System.Type? inType = null) : base(info, inType) { }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Get(ref TType)"/>
    public override TField Get(ref TType instance)
    {
        // For a struct TType the instance is boxed for reflection; a read is unaffected by that
        // copy.
        return (TField)info.GetValue(instance);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Set(ref TType,TField)"/>
    public override void Set(ref TType instance, TField value)
    {
        // Boxing once and unboxing back into the ref keeps the write. Passing a struct straight to
        // SetValue would box a temporary copy and lose the change. For reference types the box is
        // the same object.
        object boxed = instance!;
        info.SetValue(boxed, value);
        instance = (TType)boxed;
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.TryGetRef(ref TType)"/>
    public override ref TField TryGetRef(ref TType instance)
    {
        // The Harmony FieldRef delegate is built on every call here, whereas FieldAccessorFieldRef
        // builds it once in its constructor.
        return ref AccessTools.FieldRefAccess<TType, TField>(info).Invoke(instance);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Get()"/>
    public override TField Get()
    {
        // Reflection ignores the target for a static field, so null is passed.
        return (TField)info.GetValue(null);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Set(TField)"/>
    public override void Set(TField value)
    {
        info.SetValue(null, value);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.TryGetRef()"/>
    public override ref TField TryGetRef()
    {
        return ref AccessTools.StaticFieldRefAccess<TType, TField>(info);
    }

    /// <summary>
    /// Gets the underlying value of this static field.
    /// </summary>
    /// <returns> The value of the field. </returns>
    public TField GetValue()
    {
        return (TField)info.GetValue(null);
    }

    /// <summary>
    /// Gets the underlying value of this non-static field.
    /// </summary>
    /// <param name="instance"> The instance containing the field. </param>
    /// <returns> The value of the field. </returns>
    public TField GetValue(TType instance)
    {
        return (TField)info.GetValue(instance);
    }

    /// <summary>
    /// Sets the underlying value of this field.
    /// </summary>
    /// <param name="value"> The value to set on the field. </param>
    public void SetValue(TField value)
    {
        info.SetValue(null, value);
    }

    /// <summary>
    /// Sets the underlying value of this field.
    /// </summary>
    /// <param name="instance"> The instance containing this value. </param>
    /// <param name="value"> The value to set on the field. </param>
    public void SetValue(TType instance, TField value)
    {
        info.SetValue(instance, value);
    }

    /// <summary>
    /// Implicit generic converter.
    /// </summary>
    /// <param name="self"> Instance to cast from. </param>
    /// <returns> New generic instance </returns>
    public static implicit operator FieldAccessor<object, object>(FieldAccessorField<TType, TField> self)
    {
        // The new accessor shares the FieldInfo but gets object as its instance type; the original
        // inType is not carried over.
        return new FieldAccessorField<object, object>(self.info);
    }

    /// <summary>
    /// Implicit generic converter.
    /// </summary>
    /// <param name="self"> Instance to cast from. </param>
    /// <returns> New generic instance </returns>
    public static implicit operator FieldAccessor<object, TField>(FieldAccessorField<TType, TField> self)
    {
        return new FieldAccessorField<object, TField>(self.info);
    }

    /// <summary>
    /// Explicit generic converter.
    /// </summary>
    /// <param name="other"> Instance to cast from. </param>
    /// <returns> New generic instance. </returns>
    /// <exception cref="InvalidCastException"> Attempted to cast to a mismatch type. </exception>
    public static explicit operator FieldAccessorField<TType, TField>(FieldAccessor<object, object> other)
    {
        // Only an accessor of the same kind converts. Any other kind throws InvalidCastException,
        // even if it wraps the same field.
        if (other is FieldAccessorField<object, object> field)
        {
            return new FieldAccessorField<TType, TField>(field.info);
        }

        throw new InvalidCastException();
    }

    /// <summary>
    /// Explicit generic converter.
    /// </summary>
    /// <param name="other"> Instance to cast from. </param>
    /// <returns> New generic instance. </returns>
    /// <exception cref="InvalidCastException"> Attempted to cast to a mismatch type. </exception>
    public static explicit operator FieldAccessorField<TType, TField>(FieldAccessor<object, TField> other)
    {
        if (other is FieldAccessorField<object, TField> field)
        {
            return new FieldAccessorField<TType, TField>(field.info);
        }

        throw new InvalidCastException();
    }
}

/// <summary>
/// A FieldRef accessor capable of accessing reference values.
/// </summary>
/// <typeparam name="TType"> The type used in a instance field. </typeparam>
/// <typeparam name="TField"> The field type. </typeparam>
public class FieldAccessorFieldRef<TType, TField> : NoPointerFieldAccessor<TType, TField>
{
    private readonly AccessTools.FieldRef<TType, TField> fieldRef;

    public FieldAccessorFieldRef(FieldInfo info, System.Type? inType = null) : base(info, inType)
    {
        // Built once and reused by every read, write and ref access.
        fieldRef = AccessTools.FieldRefAccess<TType, TField>(info);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Get(ref TType)"/>
    public override TField Get(ref TType instance)
    {
        return fieldRef(instance);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Set(ref TType,TField)"/>
    public override void Set(ref TType instance, TField value)
    {
        fieldRef(instance) = value;
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.TryGetRef(ref TType)"/>
    public override ref TField TryGetRef(ref TType instance)
    {
        return ref fieldRef(instance);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Get()"/>
    public override TField Get()
    {
        // Static members pass default(TType) where the instance would go.
        return fieldRef(default!);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Set(TField)"/>
    public override void Set(TField value)
    {
        fieldRef(default!) = value;
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.TryGetRef()"/>
    public override ref TField TryGetRef()
    {
        return ref fieldRef(default!);
    }

    /// <summary>
    /// Gets the field ref from the value given.
    /// </summary>
    /// <returns> The field its ref. </returns>
    public ref TField GetRef()
    {
        return ref fieldRef(default!);
    }

    /// <summary>
    /// Gets the field ref from the value given.
    /// </summary>
    /// <param name="instance"> The instance to get a ref from. </param>
    /// <returns> The field its ref. </returns>
    public ref TField GetRef(TType instance)
    {
        return ref fieldRef(instance);
    }

    /// <summary>
    /// Implicit generic converter.
    /// </summary>
    /// <param name="self"> Instance to cast from. </param>
    /// <returns> New generic instance </returns>
    public static implicit operator FieldAccessor<object, object>(FieldAccessorFieldRef<TType, TField> self)
    {
        return new FieldAccessorFieldRef<object, object>(self.info);
    }

    /// <summary>
    /// Implicit generic converter.
    /// </summary>
    /// <param name="self"> Instance to cast from. </param>
    /// <returns> New generic instance </returns>
    public static implicit operator FieldAccessor<object, TField>(FieldAccessorFieldRef<TType, TField> self)
    {
        return new FieldAccessorFieldRef<object, TField>(self.info);
    }

    /// <summary>
    /// Explicit generic converter.
    /// </summary>
    /// <param name="other"> Instance to cast from. </param>
    /// <returns> New generic instance. </returns>
    /// <exception cref="InvalidCastException"> Attempted to cast to a mismatch type. </exception>
    public static explicit operator FieldAccessorFieldRef<TType, TField>(FieldAccessor<object, object> other)
    {
        if (other is FieldAccessorFieldRef<object, object> fieldRef)
        {
            return new FieldAccessorFieldRef<TType, TField>(fieldRef.info);
        }

        throw new InvalidCastException();
    }

    /// <summary>
    /// Explicit generic converter.
    /// </summary>
    /// <param name="other"> Instance to cast from. </param>
    /// <returns> New generic instance. </returns>
    /// <exception cref="InvalidCastException"> Attempted to cast to a mismatch type. </exception>
    public static explicit operator FieldAccessorFieldRef<TType, TField>(FieldAccessor<object, TField> other)
    {
        if (other is FieldAccessorFieldRef<object, TField> fieldRef)
        {
            return new FieldAccessorFieldRef<TType, TField>(fieldRef.info);
        }

        throw new InvalidCastException();
    }
}

/// <summary>
/// A FieldRef accessor capable of accessing pointer values.
/// </summary>
/// <typeparam name="TType"> The type used in a instance field. </typeparam>
/// <typeparam name="TField"> The field type. </typeparam>
public class FieldAccessorPointerFieldRef<TType, TField> : FieldAccessor<TType, TField>
    where TField : unmanaged
{
    private readonly PointerFieldRef<TType, TField> fieldRef;

    public FieldAccessorPointerFieldRef(FieldInfo info, System.Type? inType = null) : base(info, inType)
    {
        // Built once at construction. Each call yields a ref to the pointer stored in the field of
        // the given instance.
        fieldRef = SnagTools.PointerFieldRefAccess<TType, TField>(info);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Get(ref TType)"/>
    public override unsafe TField Get(ref TType instance)
    {
        // Reads through the stored pointer, not the pointer itself, so the field must hold a valid
        // address; dereferencing a null pointer throws here.
        return *fieldRef(instance);
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.Set(ref TType,TField)"/>
    public override unsafe void Set(ref TType instance, TField value)
    {
        *fieldRef(instance) = value;
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.TryGetRef(ref TType)"/>
    [MustUseReturnValue]
    public override ref TField TryGetRef(ref TType instance)
    {
        // Only instance access through the pointer is supported; refs and all static members
        // throw.
        throw new Exception("TryGetRef not supported for pointer fields.");
    }

    /// <inheritdoc cref="FieldAccessor{TType,TField}.TryGetPtr"/>
    [MustUseReturnValue]
    public override unsafe ref TField* TryGetPtr(TType instance)
    {
        // Returns a ref to the pointer itself, so a caller can repoint the field as well as read
        // through it.
        return ref fieldRef(instance);
    }

    [MustUseReturnValue]
    /// <inheritdoc cref="FieldAccessor{TType,TField}.Get()"/>
    public override TField Get()
    {
        throw new Exception("Static Get not supported for pointer fields.");
    }

    [MustUseReturnValue]
    /// <inheritdoc cref="FieldAccessor{TType,TField}.Set(TField)"/>
    public override void Set(TField value)
    {
        throw new Exception("Static Set not supported for pointer fields.");
    }

    [MustUseReturnValue]
    /// <inheritdoc cref="FieldAccessor{TType,TField}.TryGetRef()"/>
    public override ref TField TryGetRef()
    {
        throw new Exception("Static TryGetRef not supported for pointer fields.");
    }

    /// <summary>
    /// Implicit generic converter.
    /// </summary>
    /// <param name="self"> Instance to cast from. </param>
    /// <returns> New generic instance </returns>
    public static implicit operator FieldAccessor<object, object>(FieldAccessorPointerFieldRef<TType, TField> self)
    {
        // Converting to the generic form yields a plain FieldAccessorField on the same FieldInfo.
        // The explicit operators below accept that form, so a round trip rebuilds a pointer
        // accessor.
        return new FieldAccessorField<object, object>(self.info);
    }

    /// <summary>
    /// Implicit generic converter.
    /// </summary>
    /// <param name="self"> Instance to cast from. </param>
    /// <returns> New generic instance </returns>
    public static implicit operator FieldAccessor<object, TField>(FieldAccessorPointerFieldRef<TType, TField> self)
    {
        return new FieldAccessorField<object, TField>(self.info);
    }

    /// <summary>
    /// Explicit generic converter.
    /// </summary>
    /// <param name="other"> Instance to cast from. </param>
    /// <returns> New generic instance. </returns>
    /// <exception cref="InvalidCastException"> Attempted to cast to a mismatch type. </exception>
    public static explicit operator FieldAccessorPointerFieldRef<TType, TField>(FieldAccessor<object, object> other)
    {
        // Matches the implicit conversions above, which produce a FieldAccessorField rather than a
        // pointer accessor.
        if (other is FieldAccessorField<object, object> field)
        {
            return new FieldAccessorPointerFieldRef<TType, TField>(field.info);
        }

        throw new InvalidCastException();
    }

    /// <summary>
    /// Explicit generic converter.
    /// </summary>
    /// <param name="other"> Instance to cast from. </param>
    /// <returns> New generic instance. </returns>
    /// <exception cref="InvalidCastException"> Attempted to cast to a mismatch type. </exception>
    public static explicit operator FieldAccessorPointerFieldRef<TType, TField>(FieldAccessor<object, TField> other)
    {
        if (other is FieldAccessorField<object, TField> field)
        {
            return new FieldAccessorPointerFieldRef<TType, TField>(field.info);
        }

        throw new InvalidCastException();
    }
}
