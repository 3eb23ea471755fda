/*
 * Builds a dialog under the system GUI parent that offers single, co-op, floor-number and
 * random-join starts; each button hands the choice to the stored UI_Area and then destroys the
 * dialog. Open must assign the area and quest before Setup, which picks the frame from whether a
 * quest was given.
 */
using UnityEngine;

/// <summary>
/// 常設クエストのダイアログ
/// </summary>
public class UI_EventTowerDialog : MonoBehaviour {
	[SerializeField] private UIButton m_singleButton;
	[SerializeField] private UIButton m_multiButton;
	[SerializeField] private UIButton m_numpadButton;
	[SerializeField] private UIButton m_randomButton;

	[SerializeField] private UISprite m_smallFrame;
	[SerializeField] private UISprite m_largeFrame;

	private UI_Area m_area;
	private QuestModel.Param m_quest;
	
	public static UI_EventTowerDialog Open(UI_Area area, QuestModel.Param quest) {
		UI_EventTowerDialog ret = UI_Util.CreateUI<UI_EventTowerDialog>(Singleton<UIManager>.I.SystemGUIParent.transform);
		ret.m_area = area;
		ret.m_quest = quest;
		// Setup reads m_quest, so both fields must be assigned before this call.
		ret.Setup();
		return ret;
	}

	private void Close() {
		Destroy(gameObject);
	}

	/// <summary>
	/// 表示オブジェクトのセットアップ
	/// </summary>
	private void Setup() {
		bool isCampaign = false;
		bool isNoCampaign = false;
		// A non-null quest shows only the small frame; a null quest shows only the large one.
		if( m_quest != null ) {
			isCampaign = true;
		} else {
			isNoCampaign = true;
		}

		m_smallFrame.gameObject.SetActive( isCampaign );
		m_largeFrame.gameObject.SetActive( isNoCampaign );
	}

	private void OnButtonClose() {
		Singleton<SoundManager>.I.Play( SoundManager.SE.cancel, false, 0.0f);
		Close();
	}

	private void OnButtonSingle() {
		// デッキ設定へ
		m_area.ChangePlaceLocationToDeck();
		Close();
	}
	
	private void OnButtonMulti() {
		// 共闘設定へ
		m_area.ChangePlaceLocationToCoopDeck();
		Close();
	}

	private void OnButtonNumpad() {
		// フロア指定でゲームスタート
		m_area.ChangePlaceSearchNum();
		Close();
	}

	private void OnButtonRandom() {
		m_area.JoinRoomRandomDifficulty();
		Close();
	}
}
