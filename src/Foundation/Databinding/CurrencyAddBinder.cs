/*
 * Animates currency icons when the bound integer property Value arrives with a positive value.
 * Each icon is spawned at a start point, tweened with LeanTween to a random nearby spot, then
 * moved to the bank target, then destroyed. Awake wires SpawnCoin into CoinAddBindingInfo, and
 * KeepOnSpawning creates the icons with short random pauses between them. Each entry tween's
 * completion chains to MoveToBank, and that tween's completion chains to DestroyOnArrival.
 */
using System;
using System.Collections;
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;
using Time = UnityEngine.Time;
using ZenleRix;
namespace Foundation.Databinding
{
    /// <summary>
    ///     Spawns currency icons that fly into the bank when the bound value increases
    /// </summary>
    [AddComponentMenu("Foundation/Databinding/CurrencyAddBinder")]
    public class CurrencyAddBinder : BindingBase
    {
        [SerializeField]
        private GameObject _prefab;
        [SerializeField]
        private float _objDestroyTime = 0.5f;
        [SerializeField]
        private float _spawnDelay = 0.1f;
        [SerializeField]
        private Vector3 _localScale = Vector3.one;
        [SerializeField]
        private Vector3 _positionDispersion = Vector3.zero;
        [SerializeField]
        private float _entryDuration = 0.5f;
        [SerializeField]
        private AnimationCurve _entryEase;
        [SerializeField]
        private float _moveToBankDelay = 0.3f;
        [SerializeField]
        private float _moveToBankDuration = 1f;
        [SerializeField]
        private AnimationCurve _toBankEase;
        [SerializeField, Tooltip("If null, screen top middle is taken!")]
        private RectTransform _fromTransform;
        [SerializeField, Tooltip("If null, this transform is taken!")]
        private RectTransform _toTransform;
        [SerializeField, Tooltip("If null, Screen Top is taken!")]
        private RectTransform _spawnParent;
        private bool _spawn = false;

        [HideInInspector]
        public BindingInfo CoinAddBindingInfo = new BindingInfo
        {
            BindingName = "Value",
            Filters = BindingFilter.Properties,
            FilterTypes = new[] { typeof(int), }
        };

        protected void Awake() { Init(); }         

        /// <summary>
        /// The binding calls this Action with the bound value; Awake runs Init so the Action exists
        /// once the component is awake.
        /// </summary>
        public override void Init()
        {
            CoinAddBindingInfo.Action = new Action<object>(SpawnCoin);
        }

        public void SpawnCoin(object arg)
        {
            // The cast assumes a boxed int, as FilterTypes asks for; zero or negative values spawn
            // nothing.
            if ((int)arg > 0f)
            {
                StartCoroutine(KeepOnSpawning((int)arg));
            }
        }

        private IEnumerator KeepOnSpawning(int count)
        {
            // The icon count follows the value only within 10 to 50: a value of 3 spawns 10 icons,
            // and a value of 200 spawns 50.
            count = Mathf.Clamp(count, 10, 50);
            // Without _spawnParent, the top screen rect from UIScreenManager becomes the icons'
            // parent, and without _fromTransform it also gives their start position.
            Transform topScreen = _spawnParent != null ? _spawnParent : Singleton<UIScreenManager>.instance.GetTopScreenRect();
            Vector3 fromPosition = (_fromTransform == null) ? topScreen.position : _fromTransform.position;
            for (int i = 0; i< count; ++i)
            {
                GameObject icon = Instantiate(_prefab, topScreen);
                icon.transform.localScale = _localScale;
                icon.transform.position = fromPosition;
                // Each axis offset is drawn from minus to plus its _positionDispersion component,
                // so a zero vector makes every icon land exactly on fromPosition.
                Vector3 dispersion = new Vector3(UnityEngine.Random.Range(-_positionDispersion.x, _positionDispersion.x), UnityEngine.Random.Range(-_positionDispersion.y, _positionDispersion.y), UnityEngine.Random.Range(-_positionDispersion.z, _positionDispersion.z));
                LeanTween.move(icon, fromPosition + dispersion, _entryDuration).setEase(_entryEase).setOnComplete(()=> MoveToBank(icon));
                // Pauses 0 to 0.0125 seconds between icons so they stagger slightly.
                float waitTime = UnityEngine.Random.Range(0f, 0.0125f);
                yield return new WaitForSeconds(waitTime);
            }
            yield return new WaitForSeconds(0.01f);
        }

        public void MoveToBank(GameObject icon)
        {
            // Targets _toTransform, or this binder's own transform when that is unset, and starts
            // after _moveToBankDelay.
            LeanTween.move(icon, _toTransform == null ? transform : _toTransform , _moveToBankDuration).setEase(_toBankEase).setOnComplete(() => DestroyOnArrival(icon)).setDelay(_moveToBankDelay);
        }

        public void DestroyOnArrival(GameObject icon)
        {
            Destroy(icon);
        }
    }
}
