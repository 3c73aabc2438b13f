// Stand-in for Unity's UI layout (engine, UnityEngine.UI): layout groups hold their settings (no layout pass runs); LayoutUtility reads sizes.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		public Vector2 cellSize = new Vector2(100f, 100f);
		public Constraint constraint;
	}

	public static class LayoutUtility
	{
		/// <summary>No layout engine here: the preferred width is the rectangle's current width.</summary>
		public static float GetPreferredWidth(RectTransform rect) => rect.rect.width;
	}
}
