/*
 * After-match state that handles rematch answers once the result window is shown. Offline, the bot
 * always refuses: after the local player answers, it waits half a second to a second and sets the
 * top player's Rematch to No. Online, once both players answer Yes, it closes the result window
 * and returns to opponent search and gameplay.
 */
using System;
using System.Collections;
using Assets.Scripts;
using ZenleRix;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GameStates
{
    public class AfterGameState : GameState
    {
        void Start()
        {
            UIWindowManager.GetInstance.GetWindow<UIWindowGameResult>(UIWindowId.GameResult).onShownEvent += OnGameResultShown;
        }

        public void OnGameResultShown(UIWindow window)
        {
            StartCoroutine(ShowThatBotDoNotWantToRematch());
        }

        private IEnumerator ShowThatBotDoNotWantToRematch()
        {
            if (NetworkGame.isOnline)
                yield break;

            Func<bool> noRematchAnswerYet = () => GameManager.GetInstance.BottomPlayer.Info.Rematch == BattleBreakGameClient.Rematch.None;
            // Checked each frame until the bottom player picks any answer, Yes or No.
            yield return new WaitWhile(noRematchAnswerYet);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));

            GameManager.GetInstance.TopPlayer.Info.Rematch = BattleBreakGameClient.Rematch.No;
        }

        /// <summary>
        /// Runs every frame while this component is enabled, not only once.
        /// </summary>
        private void Update()
        {
            if (NetworkGame.isOnline)
            {
                var network = NetworkGame.instance;
                if (network.localPlayer.Info.Rematch == BattleBreakGameClient.Rematch.Yes
                    && network.remotePlayer.Info.Rematch == BattleBreakGameClient.Rematch.Yes)
                {
                    UIWindowManager.GetInstance.GetWindow<UIWindowGameResult>(UIWindowId.GameResult).Close();
                    UIScreenManager.GetInstance.GoTo(UIScreenId.SearchingOpponent);
                    GameStateManager.GoToState(GameStateType.PlayingGameplay);
                }
            }
        }
    }
}
