// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (engine): UI containers that only hold their values.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class CanvasRenderer : Component
	{
		float alpha = 1f;

		public float GetAlpha() => alpha;
		public void SetAlpha(float alpha) { this.alpha = alpha; }
	}
}
