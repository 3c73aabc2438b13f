/*
 * Keeps one instance of a Resources prefab under this object, chosen by a bound string path. A new
 * path is optionally passed through FormatString, loaded with Resources.Load and cached by path;
 * then the previous instance is destroyed and a new one is created at local zero.
 */
using UnityEngine;

namespace Foundation.Databinding
{
    [AddComponentMenu("Foundation/Databinding/PrefabLoaderBinder")]
    public class PrefabLoaderBinder : BindingBase
	{
	    protected bool IsInit;
		
        [HideInInspector]
        public BindingBase.BindingInfo LabelBinding = new BindingBase.BindingInfo { BindingName = "Path" };

		public string FormatString = string.Empty;
		private string _lastPath = string.Empty;
		
        private GameObject _prefab;
		private GameObject _instantiatedPrefab;
		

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

            LabelBinding.Action = UpdatePrefab;
            LabelBinding.Filters = BindingBase.BindingFilter.Properties;
            LabelBinding.FilterTypes = new[] { typeof(string) };

    	}

        private void UpdatePrefab(object arg)
        {
            string path = arg == null ? string.Empty : arg.ToString();
			// A null or empty path leaves the current instance in place.
			if(string.IsNullOrEmpty(path)){
				return;
			}
			
			// FormatString receives the path as {0}; for example "UI/{0}" with "Shop" loads
			// "UI/Shop".
			path = string.IsNullOrEmpty(FormatString) ? path : string.Format(FormatString, path);
			
            if (_lastPath != path)
            {
                _prefab = Resources.Load<GameObject>(path);
                // The path is remembered even when loading fails, so repeating a bad path logs
                // again without reloading.
                _lastPath = path;
            }
            
			// A failed load keeps the earlier instance.
			if (_prefab == null)
            {
                Debug.LogError("[PrefabLoaderBinder] Can't load prefab at path: " + path);
                return;
            }
			if (_instantiatedPrefab != null)
			{
				Destroy(_instantiatedPrefab);
			}
            _instantiatedPrefab = Instantiate(_prefab, Vector3.zero, Quaternion.identity, transform);
			_instantiatedPrefab.transform.localPosition = Vector3.zero;
        }
	}
}
