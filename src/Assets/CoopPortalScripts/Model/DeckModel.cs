/*
 * Wraps the player's deck data in models tied to the model manager and resolves each deck's unit
 * ids against the user's unit list. DeckModelList.Refresh rebuilds every deck model from the
 * global player decks. StartEdit and EndEdit set IsLock and tell the view through a
 * ChangeDeckLockEvent. The per-deck unit lookups feed the equipped-weapon checks.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace CoopPortal
{
    /// <summary>
    /// デッキデータ
    /// </summary>
    public class DeckModel : ModelBase
    {
        // ==============================================================
        // ▽ 初期化
        // ==============================================================

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="param"></param>
        public DeckModel(ModelManager owner, global::DeckModel.Param param) : base(owner)
        {
            m_Param = param;
        }

        // ==============================================================
        // ▽ プロパティ
        // ==============================================================

        /// <summary>
        /// 内部データ
        /// </summary>
        public global::DeckModel.Param Param
        {
            get { return m_Param; }
        }

        // ==============================================================
        // ▽ パブリック関数
        // ==============================================================

        /// <summary>
        /// ユニットリストの取得
        /// </summary>
        /// <returns>ユニットリスト</returns>
        public UnitModel[] GetUnitList()
        {
            // Matches by UcId, so the result follows the order of the user's unit list, not the
            // deck's order. Deck ids with no unit in that list are skipped.
            UnitModelList sourceUnitList = m_Owner.User.UnitList;
            ulong[] checkList = Param.units.Select(u => u.UcId).ToArray();
            return sourceUnitList.Where(u => checkList.Contains(u.Param.UcId)).ToArray();
        }

        /// <summary>
        /// ラフキャラを含む全てのキャラの取得
        /// </summary>
        /// <returns>ユニットリスト</returns>
        public UnitModel[] GetHandUnitList()
        {
            // Same lookup over HandUnits, which is the set that the weapon check below uses.
            UnitModelList sourceUnitList = m_Owner.User.UnitList;
            ulong[] checkList = Param.HandUnits.Select(u => u.UcId).ToArray();
            return sourceUnitList.Where(u => checkList.Contains(u.Param.UcId)).ToArray();
        }

        /// <summary>
        /// 武器の装備チェック
        /// </summary>
        /// <param name="uwid">内部ユニークID</param>
        /// <returns>装備されているか</returns>
        public bool HasEquipUnit(ulong uwid)
        {
            // Returns true as soon as a hand unit's equipped weapon id equals uwid. An empty hand
            // list gives false.
            UnitModel[] unitList = GetHandUnitList();
            foreach (UnitModel unit in unitList)
            {
                if (unit.EquipWeaponId == uwid)
                {
                    return true;
                }
            }

            return false;
        }

        // ==============================================================
        // ▽ 変数
        // ==============================================================

        global::DeckModel.Param m_Param = null;
    }

    /// <summary>
    /// デッキモデルリスト
    /// </summary>
    public class DeckModelList : List<DeckModel>
    {
        private ModelManager m_Manager = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="modelManager"></param>
        public DeckModelList(ModelManager modelManager)
        {
            m_Manager = modelManager;
            Refresh();
        }

        /// <summary>
        /// 編集ロック中かどうか
        /// </summary>
        public bool IsLock { get; private set; }

        /// <summary>
        /// リフレッシュ
        /// </summary>
        public void Refresh()
        {
            // Every deck model is recreated, so older DeckModel objects are no longer in the list
            // after this.
            Clear();

            List<global::DeckModel.Param> decks = Singleton<GlobalDataManager>.I.m_Player.decks;
            for (int i = 0; i < decks.Count; ++i)
            {
                global::DeckModel.Param param = decks[i];
                Add(new DeckModel(m_Manager, param));
            }
        }

        /// <summary>
        /// 武器を装備しているポーンパラメータリストを返す
        /// </summary>
        /// <returns>武器を装備しているポーンパラメータリスト</returns>
        public List<global::UnitModel.Param> GetEquipUnitParamList()
        {
            List<global::UnitModel.Param> paramList = new List<global::UnitModel.Param>();
            // A unit placed in several decks is added once per deck, so the result can hold
            // duplicates.
            for(int i = 0; i < Count; ++i)
            {
                DeckModel deck = this[i];
                global::UnitModel.Param[] ps = deck.GetUnitList()
                    .Where(u => u.HasWeapon)
                    .Select(u => u.Param)
                    .ToArray()
                    ;

                if(ps.Length > 0)
                {
                    paramList.AddRange(ps);
                }
            }

            return paramList;
        }

        /// <summary>
        /// デッキ閲覧スタート
        /// </summary>
        public void StartEdit()
        {
            // IsLock is already false after construction. StartEdit sets it again and notifies the
            // view with the user's units.
            IsLock = false;
            m_Manager.SendEventToView(new ChangeDeckLockEvent(IsLock, m_Manager.User.UnitList, null, false));
        }

        /// <summary>
        /// デッキ閲覧完了
        /// </summary>
        public void EndEdit()
        {
            // Decks are reloaded before locking, so the lock event goes out after the list matches
            // the global deck data at that moment.
            Refresh();
            IsLock = true;
            m_Manager.SendEventToView(new ChangeDeckLockEvent(IsLock, m_Manager.User.UnitList, null, false));
        }
    }
}
