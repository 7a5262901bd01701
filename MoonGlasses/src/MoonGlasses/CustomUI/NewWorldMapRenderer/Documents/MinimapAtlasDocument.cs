/*
 * Wraps a MinimapAtlas as an editable document. Visit forwards to the atlas, and minimap additions
 * and removals go through the command history. Load resets that history before reading, and Save
 * raises OnSaved only after a successful write. The nested factory binds the type to mmxml files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EditorFramework.Commands;
using EditorFramework.Commands.Collections;
using EditorFramework.Documents;
using EditorFramework.IO;
using EditorFramework.Xml;
using LSCSharpCore;
using LSCSharpCore.Xml;
using LSFrameworkUI.Annotations;
using LSFrameworkPluginCSharp.FrameworkPlugin;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Documents
{
	public class MinimapAtlasDocument : Document, IVisitable
	{
		public override bool AllowMultipleInstances => false;
		
		public MinimapAtlas Atlas { get; } = new MinimapAtlas();

		public event System.EventHandler OnSaved;

		private readonly Guard saveGuard = new Guard();

		public MinimapAtlasDocument(DocumentManager manager) : base(manager)
		{
		}
		
		public bool Visit(XmlVisitor visitor) => Atlas.Visit(visitor);

		public override bool Load(Path filePath, bool readOnly)
		{
			// Clearing the history and marking it clean first keeps undo steps from a previously
			// loaded file out of the new one.
			Commands.Clear();
			Commands.MarkAsClean();
			FileName = filePath.StringPath;

			return this.LoadFile(filePath);
		}

		public override bool Save()
		{
			if (ReadOnly) return false;

			using (saveGuard.Enter())
			{
				if (!FileAccess.Instance.PrepareForSave(FileName, true)) return false;

				if (!this.SaveFile(FileName)) return false;

				// This is reached only when both preparation and the write succeed, so OnSaved
				// never fires for a failed save.
				Commands.MarkAsClean();
				this.OnSaved?.Invoke(this, System.EventArgs.Empty);

				return true;
			}
		}

		[UsedImplicitly]
		public sealed class MinimapDocumentFactory : Factory
		{
			public override string Extension => "mmxml";

			public override string FileDescription => "MoonGlasses minimap definitions (*.mmxml)";

			public override string DefaultName => "MinimapAtlas";

			public override string Name => "MoonGlasses Minimaps";

			public override Document CreateDocument(DocumentManager manager) => new MinimapAtlasDocument(manager);
		}

		public void AddMinimaps(List<MinimapModel> toAdd)
		{
			// Each model becomes its own AddElementToCollectionCommand on Atlas.Minimaps, and all
			// of them go to Commands.Do in one call; DeleteMinimaps mirrors this with removals.
			Commands.Do(toAdd.Select(m => new AddElementToCollectionCommand<MinimapModel>(m, this.Atlas.Minimaps, "Add to collection command")).ToList<Command>());
		}

		public void DeleteMinimaps(List<MinimapModel> toDelete)
		{
			Commands.Do(toDelete.Select(m => new RemoveElementFromCollectionCommand<MinimapModel>(m, this.Atlas.Minimaps, "Remove from collection command")).ToList<Command>());
		}
	}
}
