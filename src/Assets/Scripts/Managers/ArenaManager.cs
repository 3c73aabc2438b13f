/*
 * Keeps the arenas this build offers and tracks which one is current. On game initialization, an
 * Arena is built for each config entry with IsVersionAvailable, bound to the current user, and the
 * list is announced to listeners. Changing the current arena applies its skin, assigns its
 * randomizer weights and raises onCurrentArenaChanged.
 */
using System;
using System.Linq;
using Core.InitData;
using ZenleRix;
using Foundation.Databinding;
using UnityEngine.Assertions;

namespace Assets.Scripts.Managers
{
    public class ArenaManager : Singleton<ArenaManager>
    {
        public ObservableList<Arena> Arenas = new ObservableList<Arena>();

        private Arena _currentArena;

        /// <summary>
        /// On first read it is built from the first available config entry and passed through the
        /// setter, so skin and weights are applied then too. That instance is separate from the
        /// ones in Arenas.
        /// </summary>
        public Arena CurrentArena
        {
            get
            {
                if (_currentArena == null)
                {
                    _currentArena =
                        new Arena(Singleton<InitDataManager>.instance.initData.ArenaConfig.FirstOrDefault(s=>s.IsVersionAvailable));
                    CurrentArena = _currentArena;
                }
                return _currentArena;
            }
            private set
            {
                _currentArena = value;
                Singleton<ArenaSkinManager>.instance.SetSkinById(_currentArena.SkinId);

                RowsGenerator.AssignRandomWeights(_currentArena.RandomizerWeights, _currentArena);

                if (onCurrentArenaChanged != null)
                {
                    onCurrentArenaChanged(CurrentArena);
                }
            }
        }

        public bool IsInitialized { get; private set; }

        public event Action<ObservableList<Arena>> onArenasInitialized;
        public event Action<Arena> onCurrentArenaChanged;

        private void Start()
        {
            GameManager.instance.onGameInitialized += OnGameInitialized;
        }

        /// <summary>
        /// An unknown id, such as an arena this build does not have, keeps the current arena.
        /// </summary>
        public void SetCurrent(string id)
        {
            CurrentArena = Arenas.FirstOrDefault(item => item.Id == id) ?? CurrentArena;
        }

        private void OnGameInitialized()
        {
            InitData initData = InitDataManager.instance.initData;
            var currentUser = UserProfileManager.instance.CurrentUser;
            foreach (var arenaData in initData.ArenaConfig.Where(s => s.IsVersionAvailable))
            {
                var arena = new Arena(arenaData);
                Arenas.Add(arena);
                arena.SetUser(currentUser);
            }
            IsInitialized = true;

            if (onArenasInitialized != null)
            {
                onArenasInitialized(Arenas);
            }
        }

        public Arena GetAffordableArena(string arenaId)
        {
            var balance = UserProfileManager.instance.CurrentUser.Inventory.SoftCurrency;
            // Walks the arenas from the highest entry fee down, starts at arenaId, and returns the
            // first one the balance covers. For example, with fees 300, 200 and 100, starting at
            // the 300 arena with a balance of 250 gives the 200 arena. An unknown id gives null.
            return Arenas.OrderByDescending(s => s.EntryFee).SkipWhile(s => s.Id != arenaId).FirstOrDefault(s=>s.EntryFee <= balance);
        }
    }
}
