/*
 * Drives a Filled Image from a bound float: each value picks the image colour from a gradient and
 * sets how full the image is.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
    [RequireComponent(typeof(Image))]
    [AddComponentMenu("Foundation/Databinding/ImageFillBinder")]
    public class ImageFillBinder : BindingBase
    {
        protected bool IsInit;
        protected Sprite original;

        [SerializeField]
        private Gradient _gradient;

        protected Image Target;

        [HideInInspector]
        public BindingInfo FillBinding = new BindingInfo
        {
            BindingName = "Fill"
        };

        protected void Awake()
        {
            Init();
        }

        /// <summary>
        /// Runs once, whether from Awake or an earlier outside call, and wires the Fill binding to
        /// UpdateFill for float properties only.
        /// </summary>
        public override void Init()
        {
            if (IsInit)
                return;

            IsInit = true;

            Target = GetComponent<Image>();
            original = Target.sprite;

            FillBinding.Action = UpdateFill;
            FillBinding.Filters = BindingFilter.Properties;
            FillBinding.FilterTypes = new Type[1] {typeof(float)};
        }

        private void UpdateFill(object arg)
        {
            // Images of any other type ignore updates.
            if (Target && Target.type == Image.Type.Filled)
            {
                // The gradient is sampled with the raw value, and only fillAmount is clamped to
                // 0..1, so 1.4 gives a full fill.
                Target.color = _gradient.Evaluate((float)arg);
                Target.fillAmount = Mathf.Clamp((float)arg, 0f, 1f);
            }
        }
    }
}
