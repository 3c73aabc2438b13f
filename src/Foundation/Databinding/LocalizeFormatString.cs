/*
 * Fills the format string of the TextBinder on the same object with a localized entry looked up by
 * File and Key, then refreshes its binding. It applies the entry in Awake and again on every
 * language change, and unsubscribes from the static event on destroy.
 */
using UnityEngine;

namespace Foundation.Databinding
{
    [RequireComponent(typeof(TextBinder))]
    [AddComponentMenu("Foundation/Databinding/LocalizeFormatString")]
    public class LocalizeFormatString : MonoBehaviour
    {
        [HideInInspector]
        public string File;

        [HideInInspector]
        public string Key;

        protected string Fallback;

        [HideInInspector]
        public string Value;

        private void Awake()
        {
            OnLocalization(LocalizationService.Instance);
            LocalizationService.OnLanguageChanged += OnLocalization;
        }

        private void OnDestroy()
        {
            LocalizationService.OnLanguageChanged -= OnLocalization;
        }

        private void OnLocalization(LocalizationService localization)
        {
            // With no service instance, the TextBinder keeps its current format string until the
            // next language change.
            if (localization == null)
            {
                return;
            }

            var textBinder = GetComponent<TextBinder>();
            textBinder.FormatString = localization.GetFromFile(File, Key);
            textBinder.OnBindingRefresh();
        }
    }
}
