/*
 * Runs a scripted two-wave tutorial match on top of the regular game logic. PrepareGame shows the
 * first prompt and hooks the drag, target-zone, shot and turn events. Drag events drive the
 * FirstShoot coroutine, which swaps prompts each frame. Brick hit events set the two flags that
 * BallsContainerOnAllBallsDestroyed checks before it lets a turn end. In wave 2 a turn change
 * either points at an enemy brick or, on the Top player's turn, opens the closing window; its OK
 * handler ends the tutorial and starts an opponent search. Leaving gameplay state by any other
 * route unhooks the handlers and logs a skip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameModels;
using Assets.Scripts.User;
using Foundation;
using ZenleRix;
using UnityEngine;

namespace Assets.Scripts
{
    public class TutorialGameLogic : GameLogic
    {
        /// <summary>
        /// Fetched in PrepareGame; every handler that writes prompt text or moves the prompt goes
        /// through it.
        /// </summary>
        private new_UI.UITutorialInfo tutorialUI;

        /// <summary>
        /// Set when a local brick is hit during wave 1; until then, running out of balls hands the
        /// local player's shot back instead of ending the turn.
        /// </summary>
        private bool brickHitInFirstMove;
        /// <summary>
        /// The same gate for wave 2, set when any enemy brick is hit.
        /// </summary>
        private bool enemyBrickHitInSecondMove;

        /// <summary>
        /// Time.time of the latest entry into the target zone, which FirstShoot reads to switch
        /// from the hit hint to the release hint after 3 seconds.
        /// </summary>
        private float _lastTargetZoneEnter;

        /// <summary>
        /// Hides the turn banner on the local player's turn in wave 1 and on the other player's
        /// turn in wave 2; every other case shows it.
        /// </summary>
        public override bool ShowTurnMessage
        {
            get
            {
                if (LocalPlayer.HasTurn && CurrentWave == 1)
                    return false; 
                if (!LocalPlayer.HasTurn && CurrentWave == 2)
                    return false;
                return true;
            }
        }

        public static bool HasPassed
        {
            // True if either the PlayerPrefs flag or the profile setting equals 1. The setter
            // writes only the profile setting, so a stored PlayerPrefs flag keeps this true even
            // after it is set to false.
            get { return PlayerPrefs.GetInt("TutorialPassed") == 1 || UserProfile.Current.Settings.TutorialEnded == 1; }
            set { UserProfile.Current.Settings.TutorialEnded = value ? 1 : 0; }
        }

        public TutorialGameLogic(GameManager gameManager, PlayerController[] players)
            : base(gameManager, players)
        {
            // Subscribed here rather than in PrepareGame; OnGameStateChanged removes this
            // subscription itself once gameplay state is left.
            GameStateManager.instance.onStateChanged += OnGameStateChanged;

            AnalyticsManager.LogGamePlay("TutorialStarted", "NONE", 0);
        }

        private void OnGameStateChanged(GameStateType gameStateType)
        {
            // Any state other than gameplay ends the tutorial session: the prompt is hidden and
            // the drag, target-zone, shot and turn handlers added in PrepareGame are removed, so
            // they no longer act on later matches.
            if (gameStateType != GameStateType.PlayingGameplay)
            {
                tutorialUI.PlaceOfText = PlayerType.None;
                tutorialUI.IsFTUEActive = false;
                GameStateManager.instance.onStateChanged -= OnGameStateChanged;
                LocalPlayer.dragHandler.onDragingChange -= OnDragingChangeFirstMove;
                LocalPlayer.dragHandler.onTargetZoneChange -= OnTargetChangeFirstMove;
                LocalPlayer.shootHandler.onMadeShoot -= OnMadeShootFirstMove;
                GameManager.instance.onTurnChanged -= OnTurnChange;

                // The skip is logged only while the tutorial is still unpassed, with the timer's
                // total time truncated to a long.
                if (!HasPassed)
                {
                    AnalyticsManager.LogGamePlay("TutorialSkip", "timeInTutorial", (long) timer.TotalTime);
                }
            }
        }

        public override void PrepareGame()
        {
            base.PrepareGame();

            // Gives the timer a UnityTimeProvider as its time source; the total it reports is what
            // the skip and end analytics record.
            timer.TimeProvider = new UnityTimeProvider();

            tutorialUI = UIScreenManager.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame).TutorialInfo;

            tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.PullBackToAim");
            tutorialUI.PlaceOfText = PlayerType.Top;
            tutorialUI.IsFTUEActive = true;
            // These two drag hooks serve only the first aim; OnTurnChange removes them on the
            // first turn change of wave 1.
            LocalPlayer.dragHandler.onDragingChange += OnDragingChangeFirstMove;
            LocalPlayer.dragHandler.onTargetZoneChange += OnTargetChangeFirstMove;

            LocalPlayer.shootHandler.onMadeShoot += OnMadeShootFirstMove;

            GameManager.instance.onTurnChanged += OnTurnChange;
        }

        private void OnTurnChange(PlayerType playerType)
        {
            // The first turn change while still in wave 1 drops the aiming hooks, so the pull-back
            // and release prompts guide only the first shot.
            if (CurrentWave == 1)
            {
                LocalPlayer.dragHandler.onDragingChange -= OnDragingChangeFirstMove;
                LocalPlayer.dragHandler.onTargetZoneChange -= OnTargetChangeFirstMove;
            }
            if (CurrentWave == 2)
            {
                // In wave 2, a turn passing to Top ends the tutorial: the confirmation window
                // opens, and the current player's shooting is disabled while it waits for OK.
                if (playerType == PlayerType.Top)
                {
                    UIWindowConfirmation window = UIWindowManager.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);
                    window.Initialize(UIWindowConfirmation.Options.Ok,
                                      LocalizationService.Instance.Get("Text.Long.LetsTryRealMatch"),
                                      LocalizationService.Instance.Get("Text.Tutorial.WellDone"));
                    window.SetButtonOk(OnClickOK);
                    window.Open();
                    CurrentPlayer.shootHandler.enabled = false;
                }
                else
                {
                    tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.HitToStrenghten");
                    tutorialUI.PlaceOfText = PlayerType.Top;

                    // Every brick in the enemy's rows gets the handler that sets the wave 2 flag.
                    // The arrow prefab is placed on the first of those bricks and destroyed after
                    // 4 seconds.
                    var bricks = gameManager.GetEnemyOf(CurrentPlayer).rowsManager.GetObjectsOfType<Brick>();

                    foreach (Brick brick in bricks)
                    {
                        brick.onHit += OnHitEnemyBlockInSecondMove;
                    }
                    var arrow = Object.Instantiate(Resources.Load<GameObject>("TutorialArrow"), bricks.FirstOrDefault().transform.position, Quaternion.identity);
                    Object.Destroy(arrow, 4f);

                }
            }
        }

        private void OnClickOK()
        {
            // Order matters: HasPassed is set before the state switch so leaving is not logged as
            // a skip; logic is cleared and the state switched before the tutorial network client
            // disconnects, then FireFirstMatch is set for the real match.
            HasPassed = true;
            gameManager.ClearLogic();
            GameStateManager.GoToState(GameStateType.SearchingOpponent);
            NetworkGame.instance.client.Disconnect();
            FireFirstMatch = true;

            AnalyticsManager.LogGamePlay("TutorialEnd", "time", (long)timer.TotalTime);
            // Listens for the next state change only, to learn whether the search started here
            // reached gameplay.
            GameStateManager.instance.onStateChange += OnStateChange;
        }

        private void OnStateChange(GameStateType before, GameStateType after)
        {
            // Runs once: if the opponent search ends in any state other than gameplay,
            // FireFirstMatch is cleared. The handler then unsubscribes, whatever the transition
            // was.
            if (before == GameStateType.SearchingOpponent && after != GameStateType.PlayingGameplay)
                FireFirstMatch = false;
            GameStateManager.instance.onStateChange -= OnStateChange;
        }

        private void OnMadeShootFirstMove(float angle, PlayerType playerType)
        {
            // Firing the shot clears the aiming prompt.
            tutorialUI.Tutorialtext = string.Empty;
        }

        private IEnumerator FirstShoot()
        {
            // Loops once per frame while the finger is down; yield return 0 waits a frame, so each
            // check sees the state after that frame. Outside the target zone the aim hint shows
            // only if a shot is still possible. Inside it, if the zone was entered at 10 s, the
            // hit hint shows until 13 s and the release hint shows after that.
            while (LocalPlayer.dragHandler.IsDragging)
            {
                yield return 0;
                if (!LocalPlayer.dragHandler.IsInTargetZone)
                {
                    if (LocalPlayer.shootHandler.Status == ShootState.canShoot)
                        tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.PullBackToAim");
                }
                else if (Time.time - _lastTargetZoneEnter < 3)
                    tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.HitTheBlocks");
                else
                    tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.ReleaseToShoot");
            }
            // Once the drag ends, the aim hint comes back only if no shot was made.
            if (LocalPlayer.shootHandler.Status == ShootState.canShoot)
                tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.PullBackToAim");
        } 

        private void OnTargetChangeFirstMove(bool isInTargetZone)
        {
            if (isInTargetZone)
            {
                // Only entries are recorded; leaving the zone keeps the last entry time.
                _lastTargetZoneEnter = Time.time;
            }
        }

        private void OnDragingChangeFirstMove(bool isDragging)
        {
            if (isDragging)
            {
                // Moves the prompt 100 units above where the drag started, then runs FirstShoot on
                // the UI object, which owns the coroutine.
                tutorialUI.SetTopPositionTo(LocalPlayer.dragHandler.startTouchPoint + Vector2.up*100f);
                tutorialUI.StartCoroutine(FirstShoot());

            }
            else
            {
                // A release while the player can still shoot means no shot was fired, so the
                // delayed hint is shown again before the prompt returns to its default place.
                if(LocalPlayer.shootHandler.Status == ShootState.canShoot)
                    UIScreenManager.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame).Tutorial.ShowDelayed();
                tutorialUI.StopCoroutine(FirstShoot());

                tutorialUI.ResetTopPosition();
            }
        }

        private void OnHitMyBlockInFirstMove()
        {
            // Hits outside wave 1 are ignored, so only the first move can set this flag.
            if (CurrentWave == 1)
            {
                tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.WellDone");
                brickHitInFirstMove = true;
            }
        }

        private void OnHitEnemyBlockInSecondMove()
        {
            // There is no wave check here, because this handler is attached only in the wave 2
            // branch of OnTurnChange.
            tutorialUI.Tutorialtext = string.Empty;
            enemyBrickHitInSecondMove = true;
        }

        protected override void CreateRowForCurrentPlayer()
        {
            // Only wave 1 gets a row, built from fixed models without calling the base method;
            // later waves create no row here. The local player gets two bricks of value 2 (max 4)
            // at positions 3 and 4, and the other player gets them at positions 2 and 4.
            if (CurrentWave == 1)
            {
                var row = new List<RowObjectModel>();
                if (CurrentPlayer.IsLocal)
                {
                    row = new List<RowObjectModel>()
                    {
                        new BrickObjectModel(ObjectType.Brick)
                        {
                            Position = 3,
                            Value = 2,
                            MaxValue = 4
                        },
                        new BrickObjectModel(ObjectType.Brick)
                        {
                            Position = 4,
                            Value = 2,
                            MaxValue = 4
                        }
                    };
                    CurrentPlayer.rowsManager.CreateCustomRow(row);

                    // Hooks every brick now in the local rows, the ones just created included, to
                    // the wave 1 hit handler.
                    var bricks = CurrentPlayer.rowsManager.GetObjectsOfType<Brick>();

                    foreach (Brick brick in bricks)
                    {
                        brick.onHit += OnHitMyBlockInFirstMove;
                    }
                }
                else
                {
                    row = new List<RowObjectModel>()
                    {
                        new BrickObjectModel(ObjectType.Brick)
                        {
                            Position = 2,
                            Value = 2,
                            MaxValue = 4
                        },
                        new BrickObjectModel(ObjectType.Brick)
                        {
                            Position = 4,
                            Value = 2,
                            MaxValue = 4
                        }
                    };

                    CurrentPlayer.rowsManager.CreateCustomRow(row);
                    // During the other player's wave 1 turn, the prompt moves to the Bottom side.
                    tutorialUI.PlaceOfText = PlayerType.Bottom;
                    tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.OpponentIsTrying");
                }
            }
        }

        /// <summary>
        /// Empty override, so a turn timer running out triggers nothing in the tutorial.
        /// </summary>
        protected override void TimerOnTurnEnd()
        {
        }

        protected override void BallsContainerOnAllBallsDestroyed(PlayerController playerController)
        {
            // Only the local player is held back. Until the current wave's brick has been hit,
            // running out of balls restores the shot (WaitForShoot, input on, canShoot, ball count
            // text reset) instead of passing on to the base logic.
            if (playerController.IsLocal)
            {
                if ((CurrentWave == 1 && brickHitInFirstMove) || (CurrentWave == 2 && enemyBrickHitInSecondMove) )
                {
                    base.BallsContainerOnAllBallsDestroyed(playerController);
                }
                else
                {
                    phase = GamePhase.WaitForShoot;
                    SetActiveInput(true);
                    CurrentPlayer.shootHandler.Status = ShootState.canShoot;
                    CurrentPlayer.availableBallsText.Reset();
                    if(CurrentWave == 1)
                    { 
                        tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.HitTheBlocks");
                        // Shows the hit hint again and starts TurnOfHitTet, which clears it after
                        // 2.5 seconds.
                        tutorialUI.StartCoroutine(TurnOfHitTet());
                    }
                    if (CurrentWave == 2)
                    {
                        tutorialUI.Tutorialtext = LocalizationService.Instance.Get("Text.Tutorial.HitToStrenghten");
                        // A wave 2 retry points the arrow at the first enemy brick for 4 seconds.
                        var brickToHit = CurrentPlayer.Enemy.rowsManager.GetObjectsOfType<Brick>().FirstOrDefault();
                        var arrow = Object.Instantiate(Resources.Load<GameObject>("TutorialArrow"), brickToHit.transform.position, Quaternion.identity);
                        Object.Destroy(arrow, 4f);

                    }
                }
            }
            else
            {
                base.BallsContainerOnAllBallsDestroyed(playerController);
            }
        }

        private IEnumerator TurnOfHitTet()
        {
            yield return new WaitForSeconds(2.5f);
            // Clears the text only if it is still the hit hint and no drag is under way, so a
            // newer prompt, or the hint shown while aiming, stays.
            if (tutorialUI.Tutorialtext == LocalizationService.Instance.Get("Text.Tutorial.HitTheBlocks") && !CurrentPlayer.dragHandler.IsDragging)
                tutorialUI.Tutorialtext = string.Empty;
        }
    }
}
