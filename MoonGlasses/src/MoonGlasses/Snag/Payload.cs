/*
 * Wraps a Payload instance and exposes two of its fields by reflection: a WPF Dispatcher and the
 * ModDataMoverVM. The ModDataMoverVM is returned in its own wrapper, so callers keep using typed
 * members.
 */
using LSCSharpCore;
using LSFrameworkPlugin;
using System;
using System.Reflection;
using ModUtilities.Utilities;
using ModUtilities.MVVM.ViewModels;
using System.Windows.Threading;


#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "ModUtilities, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" :: "ModUtilities.Utilities.Payload" ("ModUtilities", "ModUtilities.Utilities.Payload")
    /// </summary>
    public static class Snag_Payload
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("ModUtilities, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ModUtilities.Utilities.Payload");
        public static System.Reflection.FieldInfo FieldInfo_Dispatcher = HarmonyLib.AccessToolsExtensions.Field(Snag_Payload.InnerType, "Dispatcher");
        public static System.Reflection.FieldInfo FieldInfo_VM = HarmonyLib.AccessToolsExtensions.Field(Snag_Payload.InnerType, "VM");
        public class Payload : SnagBox<Snag_Payload.Payload>
        {
            public override System.Type BoxedType { get { return Snag_Payload.InnerType; } }
            /// <summary>
            /// This is a field, so no accessor logic runs on a read or a write.
            /// </summary>
            public System.Windows.Threading.Dispatcher Dispatcher { get { return (System.Windows.Threading.Dispatcher)Snag_Payload.FieldInfo_Dispatcher.GetValue(this.Inner) ; } set { Snag_Payload.FieldInfo_Dispatcher.SetValue(this.Inner, value); } }
            /// <summary>
            /// The getter passes the raw field value to SnagBox.Box for the ModDataMoverVM wrapper.
            /// The setter stores value.Inner, so it needs a non-null wrapper and writes the
            /// unwrapped object into the field.
            /// </summary>
            public Snag_ModDataMoverVM.ModDataMoverVM VM { get { return (Snag_ModDataMoverVM.ModDataMoverVM)(SnagBox<Snag_ModDataMoverVM.ModDataMoverVM>.Box(Snag_Payload.FieldInfo_VM.GetValue(this.Inner))) ; } set { Snag_Payload.FieldInfo_VM.SetValue(this.Inner, value.Inner); } }
        }
    }
}
