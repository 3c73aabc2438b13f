/*
 * Shows the nearest parent Slider's value in this object's Text, once in Awake and again on every
 * value change. It writes either the raw value or, with MakeInt, the value times 100 rounded to an
 * integer, optionally through FormatString.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
    [RequireComponent(typeof (Text))]
    [AddComponentMenu("Foundation/Databinding/SliderLabel")]
    public class SliderLabel : MonoBehaviour
    {
        protected bool IsInit;

        protected Text Label;
        
        public bool MakeInt;

        protected Slider MySlider;

        public string FormatString = string.Empty;

        protected void Awake()
        {
            Label = GetComponent<Text>();
            // GetComponentInParent checks this object first, then its ancestors.
            MySlider = GetComponentInParent<Slider>();

            MySlider.onValueChanged.AddListener(SetPercent);

            SetPercent(MySlider.value);
        }

        public void SetPercent(float value)
        {
            if (Label)
            {
                if (MakeInt)
                {
                    // For a 0–1 slider this is a percentage: 0.456 gives 45.6, which rounds to 46,
                    // and a FormatString of "{0}%" shows "46%".
                    var percent = Mathf.RoundToInt(value * 100);

                    if (string.IsNullOrEmpty(FormatString))
                    {
                        Label.text = percent.ToString();
                    }
                    else
                    {
                        Label.text = string.Format(FormatString, percent);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(FormatString))
                    {
                        Label.text = value.ToString();
                    }
                    else
                    {
                        Label.text = string.Format(FormatString, value);
                    }
                }

            }
        }
    }
}
