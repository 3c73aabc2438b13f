/*
 * Plays the opponent-search intro as a chain of LeanTween steps. Play resets the pieces and scales
 * the VS mark from zero to 1.7. When that finishes, SlidePlayerPanels moves both player panels to
 * their end points, and the opponent slide's completion starts the roulette loop sound and the
 * image flicker. Start subscribes to screen changes so that leaving the searching screen cancels
 * all three tweens, cutting the chain wherever it is.
 */
using ZenleRix;
using UnityEngine;

//-------------------------------------------------------------------------------------------------
public class UIScreenSearchingOpponentAnimator : MonoBehaviour 
{
	//---------------------------------------------------------------------------------------------
	#region Fields
	[SerializeField] Transform _vsTransform = null;
	[SerializeField] AnimationCurve _vsAnimationCurve = null;
	[SerializeField] float _vsAnimationTime = 0.75f;
	
	[SerializeField] AnimationCurve _playerPanelAnimationCurve = null;
	[SerializeField] float _panelSlideAnimationTime = 0.5f;
	
	[SerializeField] Transform _opponentTransform = null;
	[SerializeField] Transform _opponentStartTransform = null;
	[SerializeField] Transform _opponentEndTransform = null;
	
	[SerializeField] Transform _localTransform = null;
	[SerializeField] Transform _localStartTransform = null;
	[SerializeField] Transform _localEndTransform = null;
    [SerializeField] ImageFlicker _imageFlicker = null;
	#endregion
	
	private void Start()
	{
		UIScreenManager.instance.onUIScreenChange += (previous, current) =>
		{
			// Only a change away from SearchingOpponent cancels; cancelling by GameObject drops
			// the tweens on it together with their pending completion steps.
			if (previous != UIScreenId.SearchingOpponent) { return; }
			
			LeanTween.cancel(_vsTransform.gameObject);
			LeanTween.cancel(_opponentTransform.gameObject);
			LeanTween.cancel(_localTransform.gameObject);
		};
	}
	
	//---------------------------------------------------------------------------------------------
	public void Play()
    {
        // Resets scale and positions before tweening, so every Play starts from the same state.
        _vsTransform.localScale = Vector3.zero;
        _opponentTransform.position = _opponentStartTransform.position;
        _localTransform.position = _localStartTransform.position;

        _imageFlicker.Init();
        LeanTween.scale(_vsTransform.gameObject, Vector3.one * 1.7f, _vsAnimationTime).setEase(_vsAnimationCurve).setOnComplete(SlidePlayerPanels);
    }

    private void SlidePlayerPanels()
    {
	    LeanTween.move(_localTransform.gameObject, _localEndTransform.position, _panelSlideAnimationTime).setEase(_playerPanelAnimationCurve);
	    // Only the opponent slide carries the completion callback; both slides start together with
	    // the same duration, so the roulette begins when both have finished.
	    LeanTween.move(_opponentTransform.gameObject, _opponentEndTransform.position, _panelSlideAnimationTime).setEase(_playerPanelAnimationCurve).setOnComplete(StartRoulette);
    }

    private void StartRoulette()
    {
	    SoundManager.instance.PlayLoop(SoundId.Roulette_Loop);
	    _imageFlicker.Play();
    }
}
