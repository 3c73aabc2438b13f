/*
 * Sets a SpriteRenderer's color from a bound property of Color type, named Color by default. Init
 * runs once, from Awake or from an earlier direct call, and looks up the renderer.
 */
using System;
using UnityEngine;

namespace Foundation.Databinding
{
    [RequireComponent(typeof (SpriteRenderer))]
    [AddComponentMenu("Foundation/Databinding/SpriteRendererBinder")]
    public class SpriteRendererBinder : BindingBase
    {
        protected bool IsInit;
        
        [HideInInspector]
        public BindingBase.BindingInfo ColorBinding = new BindingBase.BindingInfo { BindingName = "Color" };

        protected SpriteRenderer Renderer;

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (IsInit)
            {
                return;
            }
            IsInit = true;

            // GetComponentInChildren checks this object before its active children; GetComponent
            // is the fallback when that search returns null.
            Renderer = GetComponentInChildren<SpriteRenderer>();
            if (Renderer == null)
            {
                Renderer = GetComponent<SpriteRenderer>();
            }
            if (Renderer == null)
            {
                // A missing renderer is only logged, and UpdateColor then ignores every value.
                Debug.Log("SpriteRenderer Not Found", gameObject);
            }

            ColorBinding.Action = UpdateColor;
            ColorBinding.Filters = BindingFilter.Properties;
            ColorBinding.FilterTypes = new[] { typeof(Color) };
        }
        
        private void UpdateColor(object arg)
        {
            if (Renderer)
            {
                // The bound value is unboxed as Color, matching the type filter set in Init.
                Renderer.color = (Color)arg;
            }
        }
    }
}
