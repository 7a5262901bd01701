/*
 * Keeps one atlas per level and module at EditorPath/Levels/<level>/Minimaps/MinimapAtlas.mmxml.
 * It opens that file if it can, and otherwise creates and saves an empty atlas.
 */
using EditorFramework.Documents;
using LSCSharpCore;
using LSFrameworkPluginCSharp.FrameworkPlugin;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Documents
{
	public class MinimapDocumentManager : DocumentManager
	{
		private const string Filename = "MinimapAtlas.mmxml";

		private static string GetSaveDirectory(string levelName, IModule mod)
		{
			return Path.Combine(mod.EditorPath, "Levels", levelName, "Minimaps");
		}

		private string GetSavePath(string level, IModule mod)
		{
			return Path.Combine(GetSaveDirectory(level, mod), Filename);
		}

		public MinimapAtlasDocument CreateMinimapAtlas(string levelName, IModule mod)
		{
			var doc = (MinimapAtlasDocument) this.NewDocument(new MinimapAtlasDocument(this));
			doc.FileName = GetSavePath(levelName, mod);
			doc.ReadOnly = false;
			// Saving at once tries to put the new empty atlas file at the level's path for later
			// loads.
			doc.Save();

			return doc;
		}

		public MinimapAtlasDocument LoadMinimapAtlas(string levelName, IModule mod)
		{
			var doc = this.OpenDocument(GetSavePath(levelName, mod), true) as MinimapAtlasDocument;
			if (doc == null)
			{
				// A null result, from a failed open or from a document of another type, falls back
				// to creating a new atlas.
				return CreateMinimapAtlas(levelName, mod);
			}
			doc.ReadOnly = false;

			return doc;
		}
	}
}
