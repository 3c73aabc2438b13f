using UnityEngine;
using UnityEngine.UI;

// you can use this component to init scrollrect instead of using "InitAtEnable"
[RequireComponent(typeof(LoopScrollRect))]
[DisallowMultipleComponent]
public class InitOnStart : MonoBehaviour {

	/// <summary>
	/// Start runs after every Awake and OnEnable, so cells fill from index 0.
	/// </summary>
	void Start () {
		GetComponent<LoopScrollRect>().RefillCells(0);
	}

}
