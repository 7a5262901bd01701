/*
 * Calls the static ResolveDuplicates method of the dialog localization type by reflection and
 * returns its boolean result.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using LSDialogPlugin;
using LocaService;
using LSFramework.Common;

namespace MoonGlasses.Snag {
	public static class Snag_DialogLocalization {
		public static System.Type InnerType = Snag.GetTypeFromAssembly("LocaService, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LocaService.DialogLocalization");

		public static MethodInfo MethodInfo_ResolveDuplicates = InnerType.Method("ResolveDuplicates", null, null);
		public static bool ResolveDuplicates(List<(MBaseTaggedNode, MTaggedText, MTaggedTextLine)> lines) {
			// The target is null because the method is static, and the list is passed as the
			// single argument.
			return (bool)MethodInfo_ResolveDuplicates.Invoke(null, new object[]{ lines });
		}
	}
}
