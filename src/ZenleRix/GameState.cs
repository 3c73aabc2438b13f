using UnityEngine;

namespace ZenleRix
{
    /// <summary>
    /// One top-level state, a child of the GameStateManager. It is enabled only while it is the
    /// current state, so its Update runs only then. States whose constructor passes no type take it
    /// from the serialized field.
    /// </summary>
    public abstract class GameState : MonoBehaviour
    {
        [SerializeField] private GameStateType _type;

        private bool _isEntered;

        protected GameState()
        {
        }

        protected GameState(GameStateType type)
        {
            _type = type;
        }

        public GameStateType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public bool IsEntered
        {
            get { return _isEntered; }
        }

        protected virtual void Awake()
        {
            // A state that has not been entered yet must not tick.
            if (!_isEntered)
                enabled = false;
        }

        public virtual void Enter()
        {
            _isEntered = true;
            enabled = true;
        }

        public virtual void Exit()
        {
            _isEntered = false;
            enabled = false;
        }
    }
}
