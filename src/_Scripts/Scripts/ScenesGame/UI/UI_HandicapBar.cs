/*
 * Shows the current handicap level on a bar, using the points-rate label and the button and text
 * sprites for that level, read from the current area's quest list. Init stores the change callback
 * and shows the stored level. OpenHandicapWnd then creates the selection window and passes it the
 * shown level and that callback, so Init must run before it.
 */
using UnityEngine;

/// <summary>
/// ハンディーキャップバー
/// 
/// ・「獲得Pt」ボタン
/// ・ハンディーキャップのボタン
/// </summary>
public class UI_HandicapBar : MonoBehaviour {
	
	/// <summary>
	/// ハンディキャップのアイコン画像で使用するモデルへのパス
	/// </summary>
	public static readonly string HandicapMapButtonPath = "UI/Prefabs/Handicap/HandicapMapButton";

	/// <summary>
	/// ハンディキャップのバーで使用するモデルへのパス
	/// </summary>
	public static readonly string HandicapBarPrefPath = "UI/Prefabs/Handicap/HandicapBar";
	
	[SerializeField][Header("ウィンドウPrefab")]
	private GameObject handicapWndPref;
	[SerializeField][Header("「獲得Pt」ラベル")]
	private UILabel getPtLabel;
	[SerializeField][Header("獲得ポイント倍率ラベル")]
	private UILabel getPtValueLavel;
	[SerializeField][Header("難易度ボタン画像")]
	private UISprite difficultyButtonSprite;
	[SerializeField][Header("難易度テキスト画像")]
	private UISprite difficultyTextSprite;

	

	private QuestLevelChangeInfo handicapData;
	/// <summary>
	/// Stays null until Init or ChangeShowData sets it; OpenHandicapWnd reads its Value.
	/// </summary>
	private UI_HandicapSelectWnd.Difficulty? currentDifficulty;

	/// <summary>
	/// 難易度変更イベント
	/// </summary>
	private System.Action<UI_HandicapSelectWnd.Difficulty> changeDifficulty;
	
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(System.Action<UI_HandicapSelectWnd.Difficulty> changeDifficulty)
	{
		this.changeDifficulty = changeDifficulty;

		// 難易度の情報を取得
		QuestListModel.Param param = GlobalDataManager.I.m_CurrentArea.questList;
		handicapData = param.questLevelChangeInfo;

		if (currentDifficulty == null)
		{
			currentDifficulty = (UI_HandicapSelectWnd.Difficulty)handicapData.currentLevel;
		}

		// ハンディキャップのバーに表示する情報を更新する
		getPtLabel.text = MessageManager.I.GetMessage( Message.Common_msg.HANDICAP_GET_PT );
		ChangeShowData( (UI_HandicapSelectWnd.Difficulty)handicapData.currentLevel );
	}
	
	/// <summary>
	/// 難易度に合わせてハンディキャップのバーに表示する情報を更新する
	/// </summary>
	public void ChangeShowData( UI_HandicapSelectWnd.Difficulty difficulty )
	{
		int difficultyIndex = (int)difficulty;
		// The level value is used directly as the index into levelInfo and both sprite tables; for
		// example, Difficult (3) reads entry 3 of each.
		QuestLevelChangeInfo.LevelInfo levelInfo = handicapData.levelInfo[difficultyIndex];

		getPtLabel.text = MessageManager.I.GetMessage(Message.Common_msg.HANDICAP_GET_PT);
		getPtValueLavel.text = levelInfo.scoreRate;
		difficultyButtonSprite.spriteName = UI_HandicapSelectWnd.DifficultyButtonSpritesNames[difficultyIndex];
		difficultyTextSprite.spriteName = UI_HandicapSelectWnd.DifficultyButtonTextSpriteNames[difficultyIndex];

		// Remembered so the selection window opens at the level last shown.
		currentDifficulty = difficulty;
	}

	
	/// <summary>
	/// ハンディキャップ変更ウィンドウを開く
	/// </summary>
	public void OpenHandicapWnd()
	{
		GameObject newWindow = Instantiate(handicapWndPref) as GameObject;

		// The window is created first and handed to the menu only when the out-game manager and
		// its menu exist.
		if (OutGameManager.IsValid() && OutGameManager.I.Menu != null)
		{
			OutGameManager.I.Menu.OpenHandicapSelectWindow(newWindow.transform, 
													currentDifficulty.Value,
													changeDifficulty);
		}
	}
}
