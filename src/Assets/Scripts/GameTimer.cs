/*
 * Runs a per-turn countdown on a pluggable ITimeProvider and raises callbacks as the turn runs
 * out. The constructor records the game start and opens the first turn. StartTurn re-anchors the
 * turn window and re-arms the threshold events. The owner must call Update repeatedly: each call
 * fires onTurnEnd once when time left reaches zero, then lets each TimeEvent fire once when the
 * fraction of the turn left drops below its threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    public class GameTimer
    {
        private readonly float _timeForTurn;
        private ITimeProvider _timeProvider;

        private float startGameTime;
        private float endTurnTime;
        private float lastTurnStartedAt;

        private class TimeEvent
        {
            public Action action;
            public float timeLeftNormalized;
            public bool fired;

            public void TryCallEvent(float timeLeft01)
            {
                if (fired)
                {
                    return;
                }

                // The comparison is strict. With a 20-second turn and a threshold of 0.25, the
                // action runs on the first Update with under 5 seconds left. A threshold of 0
                // fires only after the turn ends, when the fraction turns negative.
                if (timeLeft01 < timeLeftNormalized)
                {
                    fired = true;
                    action?.Invoke();
                }
            }
        }

        /// <summary>
        /// Re-armed whenever LastTurnStartedAt is set, so onTurnEnd fires once per turn and not on
        /// every later Update.
        /// </summary>
        bool fireEventOnTurnEnd = true;
        private List<TimeEvent> events = new List<TimeEvent>();

        public event Action onTurnEnd;

        public GameTimer(float timeForTurn, ITimeProvider timeProvider)
        {
            _timeForTurn = timeForTurn;
            _timeProvider = timeProvider;
            startGameTime = _timeProvider.CurrentTime;
            StartTurn();
        }

        public float TotalTime => _timeProvider.CurrentTime - startGameTime;

        public float TimeLeftForTurn => endTurnTime - _timeProvider.CurrentTime;
        public float TimeLeftForTurn01 => (endTurnTime - _timeProvider.CurrentTime)/_timeForTurn;

        public float LastTurnStartedAt
        {
            get
            {
                return lastTurnStartedAt;
            }

            // Moves the end to the start plus the turn length and re-arms onTurnEnd, but leaves
            // the events' fired flags alone; only StartTurn clears those.
            set
            {
                lastTurnStartedAt = value;
                endTurnTime = lastTurnStartedAt + _timeForTurn;
                fireEventOnTurnEnd = true;
            }
        }

        public ITimeProvider TimeProvider
        {
            set
            {
                // Past 3 seconds of game time this only logs an error. The swap still happens, and
                // TotalTime restarts from zero on the new clock.
                if (TotalTime > 3)
                {
                    Debug.LogError("Time Provider can't be changed in middle of game");
                }

                // The turn's start and end move to the new time base, keeping the time left.
                float shift = value.CurrentTime - _timeProvider.CurrentTime;
                lastTurnStartedAt += shift;
                endTurnTime += shift;
                _timeProvider = value;
                startGameTime = _timeProvider.CurrentTime;
            }
        }

        public void StartTurn()
        {
            LastTurnStartedAt = _timeProvider.CurrentTime;
            
            for(int i=0;i<events.Count;i++)
            {
                events[i].fired = false;
            }
        }

        public void Update()
        {
            float timeLeft = TimeLeftForTurn;

            if (timeLeft <= 0)
            {
                if (fireEventOnTurnEnd)
                {
                    onTurnEnd?.Invoke();
                    fireEventOnTurnEnd = false;
                }
            }

            float timeLeftNormalized = TimeLeftForTurn01;
            for (int i = 0; i < events.Count; i++)
            {
                events[i].TryCallEvent(timeLeftNormalized);
            }
        }

        public void AddEvent(Action action, float fireWhenLeftNormalized01)
        {
            events.Add(new TimeEvent() {action = action, timeLeftNormalized = fireWhenLeftNormalized01});
        }
    }
}
