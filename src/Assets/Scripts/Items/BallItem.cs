/*
 * A ball shop item whose gameplay stats come from the BallInfo entry in the loaded init data with
 * the same item id, looked up on first use and cached. The bar properties scale those stats to a
 * 0–10 display range.
 */
using Core.InitData;
using ZenleRix;
using PlayFab.ClientModels;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Items
{
    [System.Serializable]
    public class BallItem : SelectableItem
    {
        private BallInfo _ballInfo;
        private int _level;

        private int _minHP = 13;
        private int _hpBarValue = 2;

        public BallItem(CatalogItem catalogItem, ItemClass itemClass) : base(catalogItem, itemClass)
        {
        }

        public BallInfo BallInfo
        {
            get
            {
                // The result is null when no entry matches, and then the stat properties below
                // have nothing to read. A failed lookup runs again on the next read, because the
                // cache stays null.
                return _ballInfo ?? (_ballInfo =
                    InitDataManager.instance.initData.BallInfos.FirstOrDefault(info => info.Id == ItemId));
            }
        }

        public float MaxBars => 10;

        public float MinBars => 0;

        public float CurrentHPBars
        {
            // Integer division happens before clamping: a bounce count of 20 gives (20-13)/2 = 3
            // bars, and any count below 13 clamps to 0.
            get { return Mathf.RoundToInt(Mathf.Clamp((BounceCount - _minHP) / _hpBarValue, MinBars, MaxBars));
            }
        }

        /// <summary>
        /// The initial count is shown directly, capped to 0–10.
        /// </summary>
        public float CurrentCountBars => Mathf.RoundToInt(Mathf.Clamp(InitialCount, 0, 10));

        public string Ability => BallInfo.Ability;

        public int BounceCount => BallInfo.BounceCount;

        public int InitialCount => BallInfo.InitialCount;

        public int Level
        {
            get { return _level; }
            set
            {
                _level = value;
                NotifyProperty("Level", value);
            }
        }

        public float Size => BallInfo.Size;

        public string SizeString => Size.ToString("0.0");

        public Vector3 IconScale => new Vector3(Size, Size, Size);

        public string UpgradePriceString => string.Empty;

        public float Spinning => BallInfo.Spinning;

        public void Upgrade()
        {
            Debug.Log("[BallItem] [Upgrade] Coming soon...");
        }

        public override void OnAddInstanceToInventory(ItemInstance instance)
        {
            base.OnAddInstanceToInventory(instance);
        }
    }
}
