/*
 * Shows a bound text in a speech bubble that scales in, sizes its background to the text and can
 * close after a delay. UpdateLabel cancels any earlier showing, stores the formatted text and
 * calls ShowBubble, whose scale tween finishes in ShowText. TextAfterBubble sets the whole text
 * invisibly, tweens the background to the text container's size and then fades the label in.
 * TextWithBubble types one character per step with the background following the container. Both
 * paths end in DelayedClose.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
    [AddComponentMenu("Foundation/Databinding/SpeechBubbleBinder")]
    public class SpeechBubbleBinder : BindingBase
    {
        [SerializeField] private SpeechBubbleType _type;
        [SerializeField] private RectTransform _view;
        [SerializeField] private RectTransform _background;
        [SerializeField] private RectTransform _textContainer;
        [SerializeField] private TextMeshProUGUI _label;
        private bool _isInit;

        protected string _textToShow;
        
        /// <summary>
        /// Durations in seconds for the bubble scale-in, the background resize and the label fade
        /// used by TextAfterBubble.
        /// </summary>
        [SerializeField] private float _bubbleShowSpeed = 0.4f;
        [SerializeField] private float _bubbleAnimationSpeed = 0.4f;
        [SerializeField] private float _letterShowSpeed = 0.1f;
        [SerializeField] private bool _closeAfterShow = true;
        [SerializeField] private float _closeDelay = 3f;
        [SerializeField] private string _formatString = string.Empty;

        [HideInInspector] public BindingInfo LabelBinding = new BindingInfo { BindingName = "Label" };

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (_isInit) return;

            // Without a label or view, the binding action is never assigned and _isInit stays
            // false, so a later Init call checks again.
            if (_label == null) 
            {
                Debug.Log("[SpeechBubbleBinder] Text Not Found", this.gameObject);
                return;
            }

            if (_view == null) 
            {
                Debug.Log("[SpeechBubbleBinder] View Not Found", this.gameObject);
                return;
            }

            // The bubble stays hidden until a non-empty text arrives.
            _view.gameObject.SetActive(false);

            LabelBinding.Action = UpdateLabel;
            LabelBinding.Filters = BindingFilter.Properties;

            _isInit = true;
        }

        private void UpdateLabel(object arg)
        {
            if (_label == null || _view == null) return;

            var text = arg == null ? string.Empty : arg.ToString();

            // Null or empty text hides the bubble at once, without cancelling tweens or a pending
            // close.
            if (string.IsNullOrEmpty(text))
            {
                _view.gameObject.SetActive(false);
                return;
            }

            // Cancels any tween, typing or pending close from the previous text so the two do not
            // mix.
            StopAllCoroutines();
            LeanTween.cancel(_view.gameObject);
            LeanTween.cancel(gameObject);
            // The text fills {0} of _formatString; for example "{0}!" turns "Hi" into "Hi!".
            _textToShow = string.IsNullOrEmpty(_formatString) ? text : string.Format(_formatString, text);
            _label.text = string.Empty;

            ShowBubble();
        }

        private void ShowBubble()
        {
            _view.gameObject.SetActive(true);
            // Scaling starts from zero so the tween grows the bubble to full size; the background
            // begins at the view's size and is resized once the text is known.
            _view.localScale = new Vector3(0, 0);
            _background.sizeDelta = _view.sizeDelta;

            LeanTween.scale(_view.gameObject, new Vector3(1, 1), _bubbleShowSpeed).setOnComplete(ShowText);

            ZenleRix.Singleton<SoundManager>.instance.PlaySound(SoundId.Chat);
        }

        private void ShowText()  
        {
            switch (_type) 
            {
                case SpeechBubbleType.TextAfterBubble:
                    SetLabelAlpha(0);
                    // Coroutines cannot start on an inactive object, so a bubble hidden during the
                    // tween shows no text.
                    if (gameObject.activeInHierarchy)
                        StartCoroutine(TextAfterBubbleCoroutine());
                    break;
                case SpeechBubbleType.TextWithBubble:
                    SetLabelAlpha(1);
                    if (gameObject.activeInHierarchy)
                       StartCoroutine(TextWithBubbleCoroutine());
                    break;

            }
        }

        private System.Collections.IEnumerator TextAfterBubbleCoroutine()
        {
            _label.text = _textToShow;
            // The container's size is read only after the frame has ended and the new text has
            // been laid out.
            yield return new WaitForEndOfFrame();
            LeanTween.value(gameObject, _background.sizeDelta, _textContainer.sizeDelta, _bubbleAnimationSpeed)
                .setOnUpdateVector2((Vector2 size) =>
                {
                    _background.sizeDelta = size;
                }).setOnComplete(ShowTextOnly);
        }
       
        private void ShowTextOnly()
        {
            // The label fades from transparent to opaque over _letterShowSpeed seconds while the
            // close timer starts alongside.
            LeanTween.value(0f, 1f, _letterShowSpeed).setOnUpdate(SetLabelAlpha);

            if (gameObject.activeInHierarchy)
                StartCoroutine(DelayedClose());
        }

        private System.Collections.IEnumerator DelayedClose()
        {
            yield return new WaitForSeconds(_closeDelay);
            // The flag is checked after the wait, so it decides only whether the bubble hides, not
            // whether the timer runs.
            if (_closeAfterShow)
               _view.gameObject.SetActive(false);
        }

        private System.Collections.IEnumerator TextWithBubbleCoroutine()
        {
            for (var i = 0; i < _textToShow.Length; i++)
            {
                _label.text += _textToShow[i];
                yield return new WaitForEndOfFrame();
                // The background copies the container's size after each character, so the bubble
                // grows as the text is typed.
                _background.sizeDelta = _textContainer.sizeDelta;
                yield return new WaitForSeconds(0); 
            }

			// Yielding the enumerator runs DelayedClose nested in this coroutine, so
			// StopAllCoroutines also cancels this close.
			yield return DelayedClose();
        }

        private void SetLabelAlpha(float alpha)
        {
            var color = _label.color;
            color.a = alpha;
            _label.color = color;
        }
    }
}
