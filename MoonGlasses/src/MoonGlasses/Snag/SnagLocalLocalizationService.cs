/*
 * Gets and sets the m_LocalLocalizationContext field of the local localization service through
 * reflection, so outside code can read or swap the context object it holds.
 */
using HarmonyLib;
using LocaService.Local;
using LSDialogPlugin;
using LocaService;
using System.Reflection;
using System;

namespace MoonGlasses.Snag {
	public static class Snag_LocalLocalizationService {

		/// <summary>
		/// Loaded with the same assembly identity as the dialog localization lookup.
		/// </summary>
		public static System.Type InnerType = Snag.GetTypeFromAssembly("LocaService, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LocaService.LocalLocalizationService");

		public static FieldInfo FieldInfo_m_LocalLocalizationContext = InnerType.Field("m_LocalLocalizationContext");
		public static LocalLocalizationContext m_LocalLocalizationContext(this LocalLocalizationService self) {
			return (LocalLocalizationContext)FieldInfo_m_LocalLocalizationContext.GetValue(self);
		}
		public static void m_LocalLocalizationContext(this LocalLocalizationService self, LocalLocalizationContext value) {
			FieldInfo_m_LocalLocalizationContext.SetValue(self, value);
		}
	}
}
