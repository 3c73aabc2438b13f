/*
 * Each time the object is enabled, it waits one frame and then becomes the EventSystem's selected
 * object. An InputField on it first gets a synthetic pointer click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/SelectOnEnable")]
	public class SelectOnEnable : MonoBehaviour
	{
		public bool DisableOnMobile;

		private void OnEnable()
		{
			// When the flag is set on mobile platforms, nothing is selected.
			if (DisableOnMobile && Application.isMobilePlatform)
			{
				return;
			}
	
			StartCoroutine (OnEnableAsync ());
		}

		private IEnumerator OnEnableAsync()
		{
			yield return 1;
			
			EventSystem es = EventSystem.current;
			
			InputField inputfield = gameObject.GetComponent<InputField>();
			
			if(inputfield != null){
				inputfield.OnPointerClick(new PointerEventData(es));
			}
			
			es.SetSelectedGameObject(gameObject);
		}
	}
}
