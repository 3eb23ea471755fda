/*
 * Groups the user's deck, unit, weapon and accessory model lists in the coop portal and keeps them
 * in step with the global player data. Update refreshes only the lists that report they are stale.
 * RefreshAllData rebuilds all four, and the equipment requests use it. GetCurrentDeck finds the
 * deck model wrapping the player's current deck object.
 */
using System;

namespace CoopPortal
{
    /// <summary>
    /// モデルに含めるべきかは未定
    /// </summary>
    public class UserModel : ModelBase
    {
        private DeckModelList m_DeckList;
        private UnitModelList m_UnitList;
        private WeaponModelList m_WeaponList;
        private AccessoryModelList m_AccessoryList;

        //ユニット編集中フラグ
        public bool IsDuringUnitEditing { get; private set; }

        //デッキリスト
        public DeckModelList DeckList
        {
            get { return m_DeckList; }
        }

        //ユニットリスト
        public UnitModelList UnitList
        {
            get { return m_UnitList; }
        }

        /// <summary>
        /// 装備リスト
        /// </summary>
        public WeaponModelList WeaponList
        {
            get { return m_WeaponList; }
        }

        /// <summary>
        /// アクセサリリスト
        /// </summary>
        public AccessoryModelList AccessoryList
        {
            get { return m_AccessoryList; }
        }


        public UserModel(ModelManager owner)
            : base(owner)
        {
            m_DeckList = new DeckModelList(owner);
            m_UnitList = new UnitModelList(owner);
            m_WeaponList = new WeaponModelList(owner);

            m_AccessoryList = new AccessoryModelList(owner);
        }

        public override void Update()
        {
            // The deck list is rebuilt together with the unit list, because unit staleness is
            // detected by a change of the current deck's units list.
            if (UnitList.IsNeedRefresh())
            {
                UnitList.Refresh();
                DeckList.Refresh();
            }
            if (WeaponList.IsNeedRefresh())
            {
                WeaponList.Refresh();

            }

            if (AccessoryList.IsNeedRefresh())
            {
                AccessoryList.Refresh();

            }

        }

        /// <summary>
        /// 装備中のデッキを取得
        /// </summary>
        public DeckModel GetCurrentDeck()
        {
            for (int i = 0; i < DeckList.Count; i++)
            {
                var deck = DeckList[i];
                // Reference comparison with the current deck object; the result is null when no
                // deck model wraps that exact object.
                if (deck.Param == Singleton<GlobalDataManager>.I.m_Player.CurrentDeck)
                {
                    return deck;
                }

            }
            return null;
        }

        //リストを全更新
        public void RefreshAllData()
        {
            // Units are refreshed before weapons. Weapon change events raised during this call
            // therefore look weapons up in the owner's weapon list as it stood before its own
            // refresh.
            UnitList.Refresh();
            WeaponList.Refresh();
            DeckList.Refresh();
            AccessoryList.Refresh();
        }

        //艦のお気に入りアップデート
        public void UpdateCardFavorite(System.Action onComplete)
        {
            Singleton<OutGameManager>.I.RequestCardUpdateFavorite(onComplete);
        }
    }
}
