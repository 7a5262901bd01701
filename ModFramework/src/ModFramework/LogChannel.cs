/*
 * Bit flags naming log channels; All combines the five named ones.
 */
using System;

namespace ModFramework
{
    [Flags]
    public enum LogChannel
    {
        None = 0,
        Info = 1 << 1,
        IL = 1 << 2,
        Warn = 1 << 3,
        Error = 1 << 4,
        Debug = 1 << 5,
        All = Info | IL | Warn | Error | Debug
    }
}
