/*
 * Guards the quick-edit character icons against rapid taps. A tap locks the icons and stamps the
 * time while building a deck update that moves the tapped unit to the front of the current hand.
 * ChangeEnableForInterval, called repeatedly, re-enables and recolours the icons once more than
 * two seconds have passed. itemList must be assigned before any lock state can be shown.
 */
using System.Collections.Generic;
using System.Linq;

namespace CoopPortal {
	// かんたん編成にてキャラアイコンタップ時の連打対策
	public class FastEditCharaView {
		private const int FAST_EDIT_CHARA_INTERVAL = 2;	// 押せるようになるまでの間隔 秒
		private float m_lastTapFastEditCharaIconTime;

		// コンストラクタ
		public FastEditCharaView() {
			this.isEnable = true;
		}

		public bool isEnable {
			get;
			private set;
		}
		
		// キャラアイコンタップ時の処理
		// 時間計測してアイコンタップできないように疑似lock
		public DeckUpdateDeckSendParam MakeDeckDataToChangeChara(ulong _ucId) {
			// 時間計測即開始
			isEnable = false;
			m_lastTapFastEditCharaIconTime = UnityEngine.Time.time;

			// Paramの作成
			var hands = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			var temp = hands[0];
			var index = hands.FindIndex(mem => mem.UcId == _ucId);
			// Swaps rather than inserts, so the previous leader takes the tapped unit's old slot;
			// for example, tapping the third unit of A,B,C gives C,B,A.
			hands[0] = hands[index];
			hands[index] = temp;
			
			var sendParam = new DeckUpdateDeckSendParam();
			sendParam.dn = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
			sendParam.SetUeids(hands.ToArray());

			return sendParam;
		}
		
		// intervalの経過確認用
		public void ChangeEnableForInterval(bool _isReady) {
			if (!Util.Empty(itemList) && !_isReady && !isEnable) {
				// intervalの値分進んでたら変更
				if ((m_lastTapFastEditCharaIconTime + FAST_EDIT_CHARA_INTERVAL) < UnityEngine.Time.time) {
					ChangeEnable(true);
				}else{
					ChangeEnable(false);
				}
			}
		}

		// タップできるかを色で表現
		public void ChangeEnable(bool _isEnable) {
			if (!Util.Empty(itemList)) {
				isEnable = _isEnable;
				for (int i = 0; i < itemList.Count; i++) {
					itemList[i].SetColorEnable(_isEnable);
				}			
			}
		}

		// キャライコンの列
		public List<UI_UnitListItem> itemList;
	}
}
