/*
 * Drives the bot opponent's chat emotes in a match by sending emote keys through the bot player's
 * ReceiveMessage after random chance rolls. The constructor may start a delayed greeting. It also
 * subscribes handlers to the ball-collected, alert and message-sent events on the local player and
 * its Enemy. Each handler rolls UnityEngine.Random and, where a delay is wanted, runs a coroutine
 * on gameManager. Delayed messages wait for the bot's turn to end and are dropped if the game
 * state has left PlayingGameplay. Clean has to be called when the match ends, because the
 * subscriptions otherwise keep the handlers firing.
 */
using System;
using System.Collections;
using System.Linq;
using ZenleRix;
using ZenleRix.DefinitionsProviders;
using UnityEngine;

namespace Assets.Scripts
{
    class BotMessages
    {
        const string HELLO = "Basic_EmotePack.text_0";
        const string GOOD_LUCK = "Basic_EmotePack.text_1";
        const string WELL_PLAYED = "Basic_EmotePack.text_2";
        const string YOU_ARE_GOOD = "Basic_EmotePack.text_3";
        const string THANKS = "Basic_EmotePack.text_4";
        const string OOPS = "Basic_EmotePack.text_5";
        const string HEHE = "Basic_EmotePack.text_6";
        const string NICE_TRY = "Basic_EmotePack.text_7";
        const string NICE_BALLS = "Basic_EmotePack.text_8";
        const string GOOD_GAME = "Basic_EmotePack.text_10";

        GameLogic gameLogic;
        GameManager gameManager;
        
        /// <summary>
        /// Caps OOPS emotes: the post-decrement check passes for 2 and 1, so at most two are sent
        /// per instance.
        /// </summary>
        int oopsLimit = 2;

        public BotMessages(GameLogic gameLogic, GameManager gameManager)
        {
            this.gameLogic = gameLogic;
            this.gameManager = gameManager;

            GoodLuck();
            NiceSoot();
            Responses();
            Opps();
        }

        private void Opps()
        {
            gameLogic.LocalPlayer.Enemy.onIsAlerted += LocalPlayerOnIsAlerted;
        }

        /// <summary>
        /// Messages from the local player that earn a THANKS reply; these are the same keys as
        /// GOOD_GAME, WELL_PLAYED, YOU_ARE_GOOD and NICE_BALLS.
        /// </summary>
        static string[] reponseToTexts =
        {
            "Basic_EmotePack.text_10",
            "Basic_EmotePack.text_2",
            "Basic_EmotePack.text_3",
            "Basic_EmotePack.text_8"
        };

        private void Responses()
        {
            gameLogic.LocalPlayer.onMessageSend += LocalPlayerOnMessageSend;
        }

        /// <summary>
        /// Subscribed for both players, so playerController is whichever player collected a ball.
        /// It reacts only once no PlusBonus remains on either board. It then has a 40% chance to
        /// send WELL_PLAYED after a 2 to 3 second delay if the local player has the turn, or HEHE
        /// after 2 to 5 seconds otherwise.
        /// </summary>
        private void EnemyOnBallCollected(PlayerController playerController, int ballCount)
        {
            int plusBonusesLeft = playerController.rowsManager.GetObjectCount<PlusBonus>()
                                  + playerController.Enemy.rowsManager.GetObjectCount<PlusBonus>();
            if (plusBonusesLeft == 0)
            {
                Debug.LogError("Will show good nice shoot or hahaha");
                if (UnityEngine.Random.value < 0.4f)
                {
                    if (gameLogic.LocalPlayer.HasTurn)
                    {
                        gameManager.StartCoroutine(WaitForTurnEndAndShow(WELL_PLAYED, 3.0f));
                    }
                    else
                    {
                        gameManager.StartCoroutine(WaitForTurnEndAndShow(HEHE));
                    }
                }
            }
        }

        private void LocalPlayerOnIsAlerted(PlayerController enemy, bool isAlerted)
        {
            // Only an alert turning on, and then only with a 20% chance, counts toward the OOPS
            // cap.
            if (isAlerted && UnityEngine.Random.value < 0.2f)
            {
                if (oopsLimit-- > 0)
                {
                    enemy.ReceiveMessage(OOPS);
                }
            }
        }

        private void LocalPlayerOnMessageSend(string message)
        {
            if (reponseToTexts.Contains(message) && UnityEngine.Random.value < 0.4f)
            {
                gameManager.StartCoroutine(WaitForTurnEndAndShow(THANKS));
            }
        }

        private void NiceSoot()
        {
            gameLogic.LocalPlayer.Enemy.onBallCollected += EnemyOnBallCollected;
            gameLogic.LocalPlayer.onBallCollected += EnemyOnBallCollected;
        }

        public void GoodLuck()
        {
            if (UnityEngine.Random.value < 0.5f)
            {
                gameManager.StartCoroutine(ShowGoodLuckMessage());
            }
        }

        IEnumerator ShowGoodLuckMessage()
        {
            // Integer Range excludes its maximum, so the delay is 2 to 9 whole seconds; the
            // greeting is skipped if the bot already has the turn.
            int waitTime = UnityEngine.Random.Range(2, 10);
            yield return new WaitForSeconds(waitTime);
            if (GameStateManager.Current.Type == GameStateType.PlayingGameplay)
            {
                var bot = gameManager.LocalPlayer.Enemy;
                if (!bot.HasTurn)
                {
                    bot.ReceiveMessage(UnityEngine.Random.value > 0.5f ? HELLO : GOOD_LUCK);
                }
            }
        }

        IEnumerator WaitForTurnEndAndShow(string text, float maxWait = 5.0f)
        {
            var waitTime = UnityEngine.Random.Range(2.0f, maxWait);
            var bot = gameManager.LocalPlayer.Enemy;
            yield return new WaitForSeconds(waitTime);
            // Polls once a frame while the bot holds the turn and has not shot yet, and leaves
            // early if gameplay ends.
            while (bot.HasTurn &&
                    (bot.shootHandler.Status != ShootState.shooted && GameStateManager.Current.Type == GameStateType.PlayingGameplay))
            {
                yield return 0;
            }
            if (GameStateManager.Current.Type == GameStateType.PlayingGameplay)
            {
                bot.ReceiveMessage(text);
            }

        }

        public void Clean()
        {
            gameLogic.LocalPlayer.onMessageSend -= LocalPlayerOnMessageSend;
            gameLogic.LocalPlayer.Enemy.onIsAlerted -= LocalPlayerOnIsAlerted;
            gameLogic.LocalPlayer.Enemy.onBallCollected -= EnemyOnBallCollected;
            gameLogic.LocalPlayer.onBallCollected -= EnemyOnBallCollected;
        }
    }
}
