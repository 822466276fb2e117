/*
 * Builds a rectangular extension area from a serialized node: an id attribute plus a "rect" child
 * with x, y, width and height, each parsed with int.Parse.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Extension
{
	public class ExtensionDef
	{
		public string Id{get;set;}

		public Point2D Position{ get; private set;}

		public int Width{ get; private set;}

		public int Height{ get; private set;}

		public ExtensionDef(IGraphSerializer xml)
		{
			Id = xml.GetAttribute("id", string.Empty);

			IGraphSerializer rect = xml.GetChildNode("rect");

			Position = new Point2D (int.Parse(rect.GetAttribute("x", string.Empty)), int.Parse(rect.GetAttribute("y", string.Empty)));
			Width = int.Parse (rect.GetAttribute ("width", string.Empty));
			Height = int.Parse(rect.GetAttribute ("height", string.Empty));
		}

		/// <summary>
		/// Both edges count as inside, so with Position.X 10 and Width 5, x from 10 through 15
		/// returns true.
		/// </summary>
		public bool Contains(int x, int y)
		{
			return Position.X <= x && Position.X + Width >= x && Position.Y <= y && Position.Y + Height >= y;
		}
	}
}
