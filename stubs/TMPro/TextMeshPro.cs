// Stand-in for TextMesh Pro (UI text library, namespace TMPro): text components and the input field hold their values; nothing is drawn.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] string m_text = "";

		/// <summary>The text as set, rich-text tags (e.g. &lt;sprite index=0&gt;) included.</summary>
		public virtual string text
		{
			get => m_text;
			set => m_text = value ?? "";
		}

		public void SetText(string text) { this.text = text; }
	}

	/// <summary>Text placed in the world (e.g. on a brick).</summary>
	public class TextMeshPro : TMP_Text { }

	/// <summary>Text on a UI canvas.</summary>
	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }

		public OnChangeEvent onValueChanged = new OnChangeEvent();
		/// <summary>Raised when typing ends, with the text.</summary>
		public SubmitEvent onEndEdit = new SubmitEvent();
		[SerializeField] string m_Text = "";

		/// <summary>A change raises onValueChanged.</summary>
		public string text
		{
			get => m_Text;
			set
			{
				value = value ?? "";
				if (value == m_Text) return;
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
