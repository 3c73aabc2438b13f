using System;
using UnityEngine;

namespace ZenleRix
{
    /// <summary>
    /// Switches between the GameState objects found among its children. A switch is synchronous:
    /// the old state exits, the new one becomes current, both change events are raised, then the
    /// new state enters.
    /// </summary>
    public class GameStateManager : Singleton<GameStateManager>
    {
        private GameState _current;

        /// <summary>
        /// The new state's type.
        /// </summary>
        public event Action<GameStateType> onStateChanged;

        /// <summary>
        /// The previous and the new state's type.
        /// </summary>
        public event Action<GameStateType, GameStateType> onStateChange;

        /// <summary>
        /// Before the first switch this is the Initializing state, not yet entered.
        /// </summary>
        public static GameState Current
        {
            get
            {
                if (instance == null)
                    return null;
                if (instance._current == null)
                    instance._current = instance.FindState(GameStateType.Initializing);
                return instance._current;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _current = FindState(GameStateType.Initializing);
            foreach (var state in GetComponentsInChildren<GameState>(true))
            {
                if (!state.IsEntered)
                    state.enabled = false;
            }
        }

        public static void GoToState(GameStateType type)
        {
            if (instance == null)
            {
                Debug.LogError("[GameStateManager] No manager for state " + type);
                return;
            }

            instance.ChangeState(type);
        }

        private void ChangeState(GameStateType type)
        {
            var next = FindState(type);
            if (next == null)
            {
                // OfflineMenu has no state object: going back to Initializing retries the sign-in.
                Debug.LogWarning("[GameStateManager] No state " + type + ", going to " + GameStateType.Initializing);
                next = FindState(GameStateType.Initializing);
                if (next == null)
                {
                    Debug.LogError("[GameStateManager] No Initializing state among the children");
                    return;
                }
            }

            var previous = Current;
            GameStateType before = previous != null ? previous.Type : next.Type;

            if (previous != null && previous.IsEntered)
                previous.Exit();

            _current = next;

            // Only the current state may tick, and no other state's coroutines go on acting in it.
            foreach (var state in GetComponentsInChildren<GameState>(true))
            {
                if (state == next)
                    continue;
                state.StopAllCoroutines();
                if (state.enabled)
                    state.enabled = false;
            }

            Debug.Log("[GameStateManager] " + before + " -> " + next.Type);

            if (onStateChange != null)
                onStateChange(before, next.Type);

            if (onStateChanged != null)
                onStateChanged(next.Type);

            next.Enter();
        }

        private GameState FindState(GameStateType type)
        {
            foreach (var state in GetComponentsInChildren<GameState>(true))
            {
                if (state.Type == type)
                    return state;
            }
            return null;
        }
    }
}
