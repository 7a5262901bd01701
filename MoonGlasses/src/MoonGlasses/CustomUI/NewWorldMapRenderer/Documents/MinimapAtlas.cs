using System.Collections.ObjectModel;
using LSCSharpCore.Xml;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Documents
{
	/// <summary>
	/// The minimaps of a level, as a minimap atlas document (<c>.mmxml</c>) holds them.
	/// </summary>
	public class MinimapAtlas : IVisitable
	{
		public ObservableCollection<MinimapModel> Minimaps { get; } = new ObservableCollection<MinimapModel>();

		/// <summary>
		/// Writes or reads the atlas: a <c>Minimap</c> element per minimap.
		/// </summary>
		public bool Visit(XmlVisitor visitor)
		{
			// The factory makes an empty MinimapModel for each Minimap element read, which its own
			// Visit then fills.
			return visitor.VisitList("Minimap", Minimaps, () => new MinimapModel());
		}
	}
}
