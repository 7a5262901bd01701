using System;

namespace MoonGlasses.Native
{
    /// <summary>
    /// A managed handle on an engine object: <typeparamref name="TSelf"/> is the binding class,
    /// <typeparamref name="TNative"/> the engine's type it points at.
    /// </summary>
    public abstract unsafe class RefNativeABI<TSelf, TNative>
        where TSelf : RefNativeABI<TSelf, TNative>, new()
        where TNative : unmanaged
    {
        /// <summary>
        /// The engine object this binding stands for.
        /// </summary>
        public TNative* pThis { get; private set; }

        /// <summary>
        /// Binds an engine object; the pointer must not be null.
        /// </summary>
        public static TSelf From(TNative* pointer)
        {
            if (pointer == null)
            {
                throw new ArgumentNullException(nameof(pointer), $"No native {typeof(TNative).Name} to bind {typeof(TSelf).Name} to.");
            }

            return new TSelf { pThis = pointer };
        }

        /// <summary>
        /// Binds an engine object, or gives null when there is none.
        /// </summary>
        public static TSelf? TryFrom(TNative* pointer)
        {
            return pointer == null ? null : From(pointer);
        }

        /// <summary>
        /// The engine pointer, for the toolkit's members that take one.
        /// </summary>
        public TNative* AsLsPtr() => pThis;
    }
} // namespace MoonGlasses.Native
