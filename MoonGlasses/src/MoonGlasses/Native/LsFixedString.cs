using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MoonGlasses.Native
{
    /// <summary>
    /// The engine's interned string (ls::FixedString): an index into the engine's string table.
    /// A string made with <see cref="FromString"/> holds a reference in that table until it is disposed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LsFixedString : IDisposable
    {
        /// <summary>
        /// The C++ constructor runs in place on the struct's memory and writes Index.
        /// </summary>
        [DllImport("GameEngine.dll", EntryPoint = "??0FixedString@ls@@QEAA@PEBD@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void ϞConstruct(LsFixedString* self, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

        [DllImport("GameEngine.dll", EntryPoint = "??1FixedString@ls@@QEAA@XZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void ϞDestruct(LsFixedString* self);

        [DllImport("GameEngine.dll", EntryPoint = "?GetString@FixedString@ls@@QEBAPEBDXZ", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe byte* ϞGetString(LsFixedString* self);

        /// <summary>
        /// Index is the whole native object, so the struct must stay exactly this one uint at
        /// offset 0.
        /// </summary>
        [AssertOffset(0)]
        public uint Index;

        public static unsafe LsFixedString FromString(string value)
        {
            LsFixedString fixedString = default;
            // A null value becomes the empty string, so the constructor never receives a null
            // pointer.
            ϞConstruct(&fixedString, value ?? "");
            return fixedString;
        }

        public override unsafe string ToString()
        {
            // Copies of this struct share the same Index. Each Dispose runs the destructor, so
            // only one copy may be disposed.
            fixed (LsFixedString* self = &this)
            {
                byte* chars = ϞGetString(self);
                // A null native string is returned as the empty string.
                if (chars == null)
                {
                    return "";
                }

                // The bytes are scanned up to the terminating zero and then decoded as UTF-8.
                int length = 0;
                while (chars[length] != 0)
                {
                    length++;
                }

                return Encoding.UTF8.GetString(chars, length);
            }
        }

        public unsafe void Dispose()
        {
            fixed (LsFixedString* self = &this)
            {
                ϞDestruct(self);
            }
        }
    }
} // namespace MoonGlasses.Native
