/*
 * Holds bindable state for tutorial hints: the current text, whether the first-time tutorial is
 * active, and whether the text belongs at the top or the bottom. Each setter raises NotifyProperty
 * so bound views refresh. ShowTop and ShowBottom are derived from the active flag and the
 * placement, so both setters re-notify them.
 */
using UnityEngine;
using ZenleRix;
using Foundation.Databinding;

namespace Assets.Scripts.new_UI
{
	public class UITutorialInfo : ObservableBehaviour
	{
		public Transform topText;
		public Transform botomText;
		private Vector3 topOriginalPosition;
		
		/// <summary>
		/// Tutorial text keys that a caller can assign to Tutorialtext; this class does not resolve
		/// them itself.
		/// </summary>
		public const string PULL = "Text.Tutorial.PullBackToAim";
		public const string HIT_BLOCKS = "Text.Tutorial.HitTheBlocks" ;
		public const string RELEASE_TO_SHOOT = "Text.Tutorial.ReleaseToShoot";
		public const string WELL_DONE = "Text.Tutorial.WellDone";
		public const string OPPONENT_TURN = "Text.Tutorial.OpponentIsTrying";
		public const string STRENGTHEN_BLOCKS = "Text.Tutorial.HitToStrenghten";
		public const string HIT_OPPONENT_BLOCKS = "Text.Tutorial.HitOpponentsBlocks";
		public const string CLOK_TICKING = "Text.Tutorial.ClockIsTicking";
		
		private string _tutorialText;
		private bool _isFTUEActive;
		private PlayerType _placeOfText;

		public string Tutorialtext
		{
			get { return _tutorialText; }
			set
			{
				// Assigning an equal string returns early, so bindings are not notified for
				// repeated values.
				if (_tutorialText == value) { return; }
				_tutorialText = value;
				NotifyProperty("Tutorialtext", _tutorialText);
			}
		}
		
		public bool IsFTUEActive
		{
			get { return _isFTUEActive; }
			set
			{ _isFTUEActive = value;
				NotifyProperty("IsFTUEActive", _isFTUEActive);
				// ShowBottom and ShowTop are computed from this flag and have no setters, so they
				// must be re-notified here or bound views keep stale visibility.
				NotifyProperty("ShowBottom", ShowBottom);
				NotifyProperty("ShowTop", ShowTop);
			}
		}

		public bool ShowBottom
		{
			// True only while the tutorial is active and the text is placed for the bottom player;
			// ShowTop mirrors this for Top, so at most one of the two is true.
			get { return _isFTUEActive && _placeOfText == PlayerType.Bottom; }
		}
		
		public bool ShowTop
		{
			get { return _isFTUEActive && _placeOfText == PlayerType.Top;  }
		}
		
		public PlayerType PlaceOfText
		{
			get { return _placeOfText; }
			set
			{
				_placeOfText = value;
				NotifyProperty("ShowBottom", ShowBottom);
				NotifyProperty("ShowTop", ShowTop);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// Caches the top text's world position when the component wakes.
			topOriginalPosition = topText.transform.position;
		}
		
		public void SetTopPositionTo(Vector3 pos)
		{
		}
		
		public void ResetTopPosition()
		{
		}
	}
}
