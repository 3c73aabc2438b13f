// Stand-in for Unity's UI graphics (engine, UnityEngine.UI): Graphic, MaskableGraphic, Image and Text hold their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public bool raycastTarget = true;

		public virtual Color color
		{
			get => m_Color;
			set => m_Color = value;
		}

		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite;
		public Type type;
		float m_FillAmount = 1f;

		/// <summary>Share of a Filled image shown, kept within 0..1.</summary>
		public float fillAmount
		{
			get => m_FillAmount;
			set => m_FillAmount = Mathf.Clamp01(value);
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text
		{
			get => m_Text;
			set => m_Text = value ?? "";
		}
	}
}
