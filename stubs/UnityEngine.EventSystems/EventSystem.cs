// Stand-in for Unity's UI event system (engine, UnityEngine.EventSystems): the UI base behaviour, the current EventSystem, pointer event data and the handler interfaces.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components; its messages are virtual so widgets can extend them.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
	}

	public class EventSystem : UIBehaviour
	{
		/// <summary>The most recently enabled event system.</summary>
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		protected override void OnEnable() { current = this; }

		protected override void OnDisable()
		{
			if (current == this) current = null;
		}

		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		/// <summary>
		/// Graphics that take raycasts and whose screen rectangle (world corners of an overlay canvas are
		/// screen pixels) holds the pointer position, topmost (latest in the hierarchy) first.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var corners = new Vector3[4];
			foreach (var g in FindObjectsOfType<Graphic>())
			{
				if (!g.raycastTarget || !g.IsActive() || g.rectTransform == null) continue;
				g.rectTransform.GetWorldCorners(corners);
				var p = eventData.position;
				if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
					raycastResults.Insert(0, new RaycastResult { gameObject = g.gameObject, screenPosition = p });
			}
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public Vector2 screenPosition;
	}

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		public GameObject selectedObject
		{
			get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
			set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
}
