/*
 * Restarts the Animation component on this object from the beginning each time the bound boolean
 * property, named IsHit by default, delivers true; false values do nothing.
 */
using System;
using UnityEngine;

namespace Foundation.Databinding
{
    [AddComponentMenu("Foundation/Databinding/PlayAnimationBinder")]
    public class PlayAnimationBinder : BindingBase
    {
        protected Animation Anim;

        [HideInInspector]
        public BindingBase.BindingInfo AnimationBindingInfo = new BindingBase.BindingInfo { BindingName = "IsHit", Filters = BindingBase.BindingFilter.Properties, FilterTypes = new[] { typeof(bool) } };

        void Awake()
        {
            Init();
        }

        public override void Init()
        {
            Anim = GetComponent<Animation>();
            AnimationBindingInfo.Action = UpdatePosition;
        }

        private void UpdatePosition(object arg)
        {
            if ((bool)arg)
            {
                // Rewinding first makes a clip that is already playing start over instead of
                // continuing.
                Anim.Rewind();
                Anim.Play();
            }
        }
    }
}
