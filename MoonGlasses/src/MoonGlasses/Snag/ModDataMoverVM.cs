/*
 * Exposes two properties of a ModDataMoverVM instance through a wrapper whose getters and setters
 * forward by reflection to the wrapped Inner object. The PropertyInfos are looked up once, below
 * InnerType, which they depend on.
 */
using LSCSharpCore;
using LSFrameworkPlugin;
using System;
using System.Reflection;
using ModUtilities.MVVM.ViewModels;
using ModUtilities.Utilities;
using System.Windows.Forms;
using EditorFramework.VersionControl;
using EditorFramework.VersionControl.DTO;

#pragma warning disable CS0618, CS1591

namespace MoonGlasses.Snag
{
    /// <summary>
    /// Reflection shortcuts for "ModUtilities, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null" :: "ModUtilities.MVVM.ViewModels.ModDataMoverVM" ("ModUtilities", "ModUtilities.MVVM.ViewModels.ModDataMoverVM")
    /// </summary>
    public static class Snag_ModDataMoverVM
    {
        public static System.Type InnerType = Snag.GetTypeFromAssembly("ModUtilities, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ModUtilities.MVVM.ViewModels.ModDataMoverVM");
        public static System.Reflection.PropertyInfo PropertyInfo_IsMovingData = HarmonyLib.AccessToolsExtensions.Property(Snag_ModDataMoverVM.InnerType, "IsMovingData");
        public static System.Reflection.PropertyInfo PropertyInfo_MovingDataCount = HarmonyLib.AccessToolsExtensions.Property(Snag_ModDataMoverVM.InnerType, "MovingDataCount");
        public class ModDataMoverVM : SnagBox<Snag_ModDataMoverVM.ModDataMoverVM>
        {
            public override System.Type BoxedType { get { return Snag_ModDataMoverVM.InnerType; } }
            /// <summary>
            /// The getter unboxes the object from GetValue to a bool, and the setter boxes value
            /// back. Both act on whatever object Inner holds at the time of the call.
            /// </summary>
            public System.Boolean IsMovingData { get { return (System.Boolean)Snag_ModDataMoverVM.PropertyInfo_IsMovingData.GetValue(this.Inner) ; } set { Snag_ModDataMoverVM.PropertyInfo_IsMovingData.SetValue(this.Inner, value); } }
            /// <summary>
            /// Works the same way as IsMovingData but with an int. A write goes through the
            /// reflected property's own setter, so any logic that setter runs on assignment still
            /// runs.
            /// </summary>
            public System.Int32 MovingDataCount { get { return (System.Int32)Snag_ModDataMoverVM.PropertyInfo_MovingDataCount.GetValue(this.Inner) ; } set { Snag_ModDataMoverVM.PropertyInfo_MovingDataCount.SetValue(this.Inner, value); } }
        }
    }
}
