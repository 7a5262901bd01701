using System;
using EoCPluginCSharp;
using LSCSharpCore;
using LSCSharpCore.Xml;
using LSFrameworkPlugin;
using MoonGlasses.Utils;

namespace MoonGlasses.CustomUI.NewWorldMapRenderer.Documents
{
	/// <summary>
	/// One minimap of an atlas: a named map texture rendered over the area of a trigger of the level.
	/// </summary>
	public class MinimapModel : IVisitable
	{
		/// <summary>
		/// Texture pixels per world unit (metre) of a new minimap.
		/// </summary>
		public const float DefaultPixelsPerMeter = 8.0f;

		private string m_Name = "";
		private Guid m_Guid;
		private Guid m_TriggerId;
		private float m_PixelsPerMeter = DefaultPixelsPerMeter;

		/// <summary>
		/// An empty minimap, filled by <see cref="Visit"/> when an atlas is read.
		/// </summary>
		public MinimapModel()
		{
		}

		/// <summary>
		/// A new minimap over the area of a trigger.
		/// </summary>
		public MinimapModel(string name, Guid triggerId)
		{
			m_Name = name;
			m_Guid = Guid.NewGuid();
			m_TriggerId = triggerId;
		}

		public string Name => m_Name;

		/// <summary>
		/// Names the minimap's metadata file and render folder.
		/// </summary>
		public Guid Guid => m_Guid;

		/// <summary>
		/// The trigger whose area the minimap covers.
		/// </summary>
		public Guid TriggerId => m_TriggerId;

		public float PixelsPerMeter => m_PixelsPerMeter;

		/// <summary>
		/// The world box the minimap covers now: the bounding box of its trigger.
		/// </summary>
		public Bound CurrentBounds()
		{
			// Throws rather than returning an empty box when the trigger is missing or is not an
			// ITriggerPhysics.
			if (!(EntityHelpers.GetTrigger(m_TriggerId) is ITriggerPhysics trigger))
			{
				throw new InvalidOperationException($"Minimap '{m_Name}': the level has no trigger '{m_TriggerId}' with a shape.");
			}

			return TriggerUtils.GetTriggerBoundingBox(trigger);
		}

		/// <summary>
		/// The texture size, in pixels, that renders a world span (in world units) at this minimap's resolution.
		/// </summary>
		public uint TextureSizeForWorldSpan(float span)
		{
			// Rounds up so the texture never covers less than the span, and gives at least one
			// pixel for a zero or negative span. E.g. a span of 10.1 at 8 px/m gives ceil(80.8) =
			// 81.
			return (uint)Math.Max(1.0, Math.Ceiling(span * m_PixelsPerMeter));
		}

		/// <summary>
		/// Writes or reads the minimap's values; a minimap read without a resolution keeps the default one.
		/// </summary>
		public bool Visit(XmlVisitor visitor)
		{
			// Name, Guid and TriggerId short-circuit: after the first one that fails, the rest are
			// not visited and the result is false.
			bool complete = visitor.Visit("Name", ref m_Name)
				&& visitor.Visit("Guid", ref m_Guid)
				&& visitor.Visit("TriggerId", ref m_TriggerId);
			// Kept out of the chain, so it is always visited and never decides the result; a
			// missing value leaves the default in place.
			visitor.Visit("PixelsPerMeter", ref m_PixelsPerMeter);
			return complete;
		}
	}
}
