/*
 * Reads and writes one field inside a struct through a by-reference accessor, so changes land in
 * the caller's struct rather than in a copy. The accessor delegate is built once in the
 * constructor and reused by every call. Static-style calls and pointer access throw, and the
 * conversion operators switch between this accessor and a FieldAccessorField over the same
 * FieldInfo.
 */
using HarmonyLib;
using System;
using System.Reflection;

namespace MoonGlasses.Snag {

    /// <summary>
    /// Base for accessors that refuse pointer access: TryGetPtr always throws.
    /// </summary>
    public abstract class NoPointerFieldAccessor<TType,TField> : FieldAccessor<TType,TField>
    {
        protected NoPointerFieldAccessor(FieldInfo info, Type inType = null) : base(info, inType)
        {
        }

        public override unsafe ref TField* TryGetPtr(TType instance) => throw new Exception("TryGetPtr is not allowed for this FieldAccessor.");
    }

    public class FieldAccessorStructFieldRef<TType,TField> : NoPointerFieldAccessor<TType,TField> where TType : struct
    {
        private readonly AccessTools.StructFieldRef<TType, TField> fieldRef;

        public FieldAccessorStructFieldRef(FieldInfo info, Type inType = null) : base(info, inType)
        {
            // Built once per accessor; every Get, Set and TryGetRef call reuses this delegate.
            fieldRef = AccessTools.StructFieldRefAccess<TType, TField>(info);
        }

        public override TField Get(ref TType instance) => fieldRef(ref instance);

        /// <summary>
        /// Assigns through the returned reference, so the struct held in the caller's variable
        /// changes in place.
        /// </summary>
        public override void Set(ref TType instance, TField value) => fieldRef(ref instance) = value;

        public override ref TField TryGetRef(ref TType instance) => ref fieldRef(ref instance);

        public override TField Get() => throw new Exception("Static Get not supported for struct types.");

        public override void Set(TField value) => throw new Exception("Static Set not supported for struct types.");

        public override ref TField TryGetRef() => throw new Exception("Static TryGetRef not supported for struct types.");

        /// <summary>
        /// Each conversion builds a new accessor from the same FieldInfo, and nothing else is
        /// shared with this instance.
        /// </summary>
        public static implicit operator FieldAccessor< object, object >(FieldAccessorStructFieldRef<TType,TField> self) 
            => new FieldAccessorField< object, object >(self.info);

        public static implicit operator FieldAccessor< object, TField >(FieldAccessorStructFieldRef<TType,TField> self) 
            => new FieldAccessorField< object, TField >(self.info);

        public static explicit operator FieldAccessorStructFieldRef<TType,TField>(FieldAccessor< object, object > other) {
            // Only a FieldAccessorField can be converted back this way; any other accessor throws
            // InvalidCastException.
            if (other is FieldAccessorField<object,object> field)
                return new FieldAccessorStructFieldRef<TType,TField>(field.info);
            throw new InvalidCastException();
        }

        public static explicit operator FieldAccessorStructFieldRef<TType,TField>(FieldAccessor< object, TField > other) {
            if (other is FieldAccessorField< object, TField > field)
                return new FieldAccessorStructFieldRef<TType,TField>(field.info);
            throw new InvalidCastException();
        }
    }
}
