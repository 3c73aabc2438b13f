// Stand-in for the Foundation data-binding library (outside code): TextBinder, which shows a bound value as text on a UI Text or TextMeshPro label.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
    [AddComponentMenu("Foundation/Databinding/TextBinder")]
    public class TextBinder : BindingBase
    {
        [HideInInspector]
        public BindingInfo LabelBinding = new BindingInfo { BindingName = "Label", Filters = BindingFilter.Properties };

        /// <summary>
        /// When set, the value is shown through string.Format(FormatString, value), e.g. "Lv. {0}".
        /// </summary>
        public string FormatString = string.Empty;

        [NonSerialized]
        private bool _isInit;
        [NonSerialized]
        private Text _label;
        [NonSerialized]
        private TMP_Text _tmpLabel;

        /// <summary>The text shown now.</summary>
        public string Shown { get; private set; }

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (_isInit)
            {
                return;
            }
            _isInit = true;
            _label = GetComponent<Text>();
            _tmpLabel = GetComponent<TMP_Text>();
            LabelBinding.Action = UpdateLabel;
        }

        /// <summary>
        /// A label bound to no member shows its format string alone (a localized caption).
        /// </summary>
        public override void OnBindingRefresh()
        {
            Init();
            if (string.IsNullOrEmpty(LabelBinding.MemberName))
            {
                if (!string.IsNullOrEmpty(FormatString))
                {
                    UpdateLabel(null);
                }
                return;
            }
            base.OnBindingRefresh();
        }

        private void UpdateLabel(object value)
        {
            string text;
            if (string.IsNullOrEmpty(FormatString))
            {
                text = value == null ? string.Empty : value.ToString();
            }
            else
            {
                text = string.Format(FormatString, value ?? string.Empty);
            }
            Shown = text;
            if (_label != null)
            {
                _label.text = text;
            }
            if (_tmpLabel != null)
            {
                _tmpLabel.text = text;
            }
        }
    }
}
