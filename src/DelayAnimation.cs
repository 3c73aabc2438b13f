using System.Collections;
using UnityEngine;

public class DelayAnimation : MonoBehaviour
{
	private Animator animator;

	private WaitForSeconds waitingTime;

	public float startDelay = 1f;

	private void Start()
	{
		// The wait is built once here, so changing startDelay after Start has no effect.
		waitingTime = new WaitForSeconds(startDelay);
		animator = GetComponent<Animator>();
		StartCoroutine(DelayedAnimation());
	}

	private IEnumerator DelayedAnimation()
	{
		yield return waitingTime;
		animator.Play("loading_brick_anim");
	}

	private void Update()
	{
	}
}
