/*
 * Lets the player pick one of five handicap levels and sends the pick to the server. Init reads
 * the level table from the current area's quest list and shows the starting level. Each level
 * button calls ChangeDifficulty, which refreshes the labels, gauge, cursor and remembered
 * selection. Applying raises a blocking collider and sends the selection. On success, the cached
 * current level is updated, the apply callback runs and the window is destroyed; on error, the
 * player can retry or move to the fatal scene. A separate follow request handles a party list item
 * with the same retry pattern.
 */
using App.Network;
using UnityEngine;

/// <summary>
/// ハンディキャップ変更ウィンドウ
/// </summary>
public class UI_HandicapSelectWnd : MonoBehaviour {

	/// <summary>
	/// 難易度
	/// </summary>
	public enum Difficulty
	{
		Easy			= 0,
		Normal			= 1,
		LittleDifficult	= 2,
		Difficult		= 3,
		VeryDifficult	= 4,
		/// <summary>
		/// This is the count of levels, not a level itself: it bounds the gauge loop, and each
		/// level table below holds one entry per level in this order.
		/// </summary>
		Num				= 5
	}

	
	/// <summary>
	/// 難易度タイトル背景画像へのスプライト
	/// </summary>
	static readonly string[] DifficultyTitleBGSpriteNames =
	{
		"handicap_banner_easy",
		"handicap_banner_nomal",
		"handicap_banner_bitdifficult",
		"handicap_banner_difficult",
		"handicap_banner_exdifficult"
	};

	/// <summary>
	/// ハンディキャップボタンのスプライト
	/// </summary>
	public static readonly string[] DifficultyButtonSpritesNames =
	{
		"handicap_easy_burron",
		"handicap_nomal_button",
		"handicap_bitdifficult_button",
		"handicap_difficult_button",
		"handicap_exdifficult_button"
	};

	/// <summary>
	/// ハンディキャップボタンのテキストのスプライト
	/// </summary>
	public static readonly string[] DifficultyButtonTextSpriteNames =
	{
		"text_handicap_easy",
		"text_handicap_nomal",
		"text_handicap_bitdifficult",
		"text_handicap_difficult",
		"text_handicap_exdifficult"
	};

	/// <summary>
	/// 難易度タイトルへの共通メッセージ
	/// </summary>
	public static readonly Message.Common_msg[] DifficultyTitleCommonMsgs =
	{
		Message.Common_msg.DIFFICULTY_EASY,				// かんたん
		Message.Common_msg.DIFFICULTY_NORMAL,				// ふつう
		Message.Common_msg.DIFFICULTY_LITTLE_DIFFICULT,	// ややむずかしい
		Message.Common_msg.DIFFICULTY_DIFFICULT,			// むずかしい
		Message.Common_msg.DIFFICULTY_VERY_DIFFICULT		// たいへんむずかしい
	};
	
	
	/// <summary>
	///  獲得ポイントの色
	/// </summary>
	public static readonly Color[] DifficultyPtColors =
	{
		new Color( 0.058f, 0.176f, 0.96f ),
		new Color( 0.333f, 0.125f, 0.01f ),
		new Color( 0.666f, 0.157f, 0.122f ),
		new Color( 0.666f, 0.157f, 0.122f ),
		new Color( 0.666f, 0.157f, 0.122f )
	};
	
	[SerializeField][Header("「ハンディキャップ」タイトルラベル")]
	private UILabel handicapWndTitleLabel;
	[SerializeField][Header("難易度タイトル背景")]
	private UISprite difficultyTitleBGSprite;
	[SerializeField][Header("難易度タイトルラベル")]
	private UILabel difficultyTitleLabel;
	
	[SerializeField][Header("敵のLVの値ラベル")]
	private UILabel enemyLevelLabel;
	[SerializeField][Header("HP回復の値ラベル")]
	private UILabel hpHealLabel;
	[SerializeField][Header("SP回復の値ラベル")]
	private UILabel spHealLabel;
	[SerializeField][Header("初期SPの値ラベル")]
	private UILabel startSpLabel;
	[SerializeField][Header("「獲得pt」ラベル")]
	private UILabel getPtTitleLabel;
	[SerializeField][Header("獲得Ptの値ラベル")]
	private UILabel getPtValueLabel;
	
	/// <summary>
	/// Needs at least Num entries, because ChangeDifficulty touches indexes 0 to 4; the same holds
	/// for difficultyButtons.
	/// </summary>
	[SerializeField][Header("ゲージボタンスプライトリスト indexの小さい方が簡単")]
	private UISprite[] difficultyGaugyButtonSprites;	// 左から順に難易度の低い順に並んだゲージボタンスプライト
	[SerializeField][Header("難易度ボタンリスト indexの小さほうが簡単")]
	private UIButton[] difficultyButtons;
	[SerializeField][Header("難易度ボタンカーソル")]
	private Transform difficultyButtonCursorTrans;		// 難易度ボタンの背後にある、現在選択してる難易度カーソルのTransform
	
	private QuestLevelChangeInfo handicapData;
	/// <summary>
	/// The last level picked in the window, which ExecChangeLevel sends and applies.
	/// </summary>
	private Difficulty currentSelectDifficulty;

	[SerializeField][Header("ハンディキャップのボタンを押せなくするコリジョン")]
	private Transform bgColliderFoward;					// ハンディキャップのボタンを押せなくするコリジョンのトランスフォーム

	private System.Action<Difficulty> onApply;
	
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(Difficulty defaultDifficulty, System.Action<Difficulty> onApply) 
	{
		// 難易度の情報を取得
		QuestListModel.Param param = GlobalDataManager.I.m_CurrentArea.questList;
		handicapData = param.questLevelChangeInfo;
		
		// 共通メッセージ
		handicapWndTitleLabel.text = MessageManager.I.GetMessage( Message.Common_msg.HANDICAP_TITLE );
		getPtTitleLabel.text = MessageManager.I.GetMessage( Message.Common_msg.HANDICAP_GET_PT );
		
		// ハンディキャップ変更ウィンドウの表示更新
		ChangeDifficulty(defaultDifficulty);
		
		this.onApply = onApply;
	}
	
	/// <summary>
	/// 難易度変更に合わせてウィンドウの表示更新をする
	/// </summary>
	/// <param name="difficulty">変更する難易度</param>
	private void ChangeDifficulty( Difficulty difficulty )
	{
		int difficultyIndex = (int)difficulty;
		// The level value indexes levelInfo and each table directly; for example, LittleDifficult
		// reads entry 2.
		QuestLevelChangeInfo.LevelInfo difficultyLevelInfo = handicapData.levelInfo[difficultyIndex];
		
		// 基本情報
		difficultyTitleBGSprite.spriteName = DifficultyTitleBGSpriteNames[difficultyIndex];
		difficultyTitleLabel.text = MessageManager.I.GetMessage( DifficultyTitleCommonMsgs[difficultyIndex] );
		
		// 敵のLV・HP回復・SP回復・最初のSP・獲得pt
		enemyLevelLabel.text = difficultyLevelInfo.enemyLevelRate;
		hpHealLabel.text = difficultyLevelInfo.hpRecoverRate;
		spHealLabel.text = difficultyLevelInfo.spRecoverRate;
		startSpLabel.text = difficultyLevelInfo.initSp;
		getPtValueLabel.text = difficultyLevelInfo.scoreRate;
		// Normal has its own points color, and the three hardest levels share one.
		getPtValueLabel.color = DifficultyPtColors[difficultyIndex];

		// 難易度ボタンの情報
		int buttonNum = (int)Difficulty.Num;
		for ( int i = 0; i < buttonNum; ++i )
		{
			// Multiplying by (1,1,1,0) keeps the sprite's RGB and zeroes its alpha, then the added
			// color sets the alpha: 1 up to the chosen level and 0.004 above it. Picking Normal
			// (1) leaves gauges 0 and 1 opaque and makes gauges 2 to 4 nearly invisible.
			if (i <= difficultyIndex)
			{
				// 選択してる難易度以下だったら色を付ける
				difficultyGaugyButtonSprites[i].color = new Color(1, 1, 1, 0) * difficultyGaugyButtonSprites[i].color + new Color(0, 0, 0, 1);
			}
			else
			{
				// 選択してる難易度より上だったら色を付けない
				difficultyGaugyButtonSprites[i].color = new Color(1, 1, 1, 0) * difficultyGaugyButtonSprites[i].color + new Color(0, 0, 0, 0.004f);
			}
			
			difficultyButtons[i].isEnabled = true;
		}
		
		// 現在の難易度カーソル移動
		difficultyButtonCursorTrans.localPosition = difficultyButtons[difficultyIndex].transform.localPosition;
		
		// 選択中の難易度を登録
		currentSelectDifficulty = difficulty;
	}
	
	
	/// <summary>
	/// かんたんボタンを押したら
	/// </summary>
	public void OnEasyButton()
	{
		ChangeDifficulty(Difficulty.Easy);
	}
	
	/// <summary>
	/// ふつうボタンを押したら
	/// </summary>
	public void OnNormalButton()
	{
		ChangeDifficulty(Difficulty.Normal);
	}
	
	/// <summary>
	/// ややムズボタンを押したら
	/// </summary>
	public void OnLittleDifficultButton()
	{
		ChangeDifficulty(Difficulty.LittleDifficult);
	}
	
	/// <summary>
	/// むずかしいボタンを押したら
	/// </summary>
	public void OnDifficultButton()
	{
		ChangeDifficulty(Difficulty.Difficult);
	}
	
	/// <summary>
	/// とてもムズイボタンを押したら
	/// </summary>
	public void OnVeryDifficultButton()
	{
		ChangeDifficulty(Difficulty.VeryDifficult);
	}
	
	/// <summary>
	/// このウィンドウを閉じる
	/// </summary>
	public void CloseWnd()
	{
		// Destroys the window object rather than hiding it, so a new one is created for each
		// opening.
		Destroy(gameObject);
	}
	
	/// <summary>
	/// このウィンドウを閉じる時に、ハンディキャップを登録して経過する
	/// </summary>
	public void ApplyCloseWnd()
	{
		// Blocks input before the request; it stays on through retries and is turned off on
		// success.
		bgColliderFoward.gameObject.SetActive(true);

		ExecChangeLevel();
	}


	/// <summary>
	/// ハンディキャップ変更を送信
	/// </summary>
	private void ExecChangeLevel()
	{
		HandicapLevelChangeSendParam param = new HandicapLevelChangeSendParam();
		param.changeTargetId = handicapData.changeTargetId;
		// Sent as the level's numeric value; for example, VeryDifficult is sent as 4.
		param.level = (int)currentSelectDifficulty;

		NetworkManager.I.Request<HandicapLevelChangeSendParam, QuestChangeLevelModel>(
			QuestChangeLevelModel.URL,
			param,
			(ret) =>
			{
				Error error = ret.Error;

				// On success, the steps run in this order: store the new level in the cached level
				// info, call the apply callback, drop the collider, then destroy the window.
				if (error == Error.ERR_SUCCESS)
				{
					// 変更後の難易度を反映する
					handicapData.currentLevel = (int)currentSelectDifficulty;

					// 表示変更
					onApply(currentSelectDifficulty);
					
					// リクエストマネジャの前面コリジョンは非活性化する
					bgColliderFoward.gameObject.SetActive(false);
					
					// ウィンドウを閉じる
					CloseWnd();
				}
				else
				{
					// Yes resends the same selection with the collider still up; No moves to the
					// fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error, 
						(Dialog.Result sel) =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// 再接続
								ExecChangeLevel();
							}
							else
							{
								// 致命的なエラー
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
				}
			},
			string.Empty);
	}

	/// <summary>
	/// フォロー実行
	/// </summary>
	private void ExecFollow(UI_ResultCoopPartyListItem item)
	{
		// モーダルレイヤー
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// @NetWork
		FriendFollowSendParam param = new FriendFollowSendParam();
		// The common frontal collider is already on at this point. The success and follow-limit
		// paths turn it off, while the retry path leaves it on.
		param.friendUserId = item.UserId;

		NetworkManager.I.Request<FriendFollowSendParam, FriendFollowModel>(
			FriendFollowModel.URL,
			param,
			(ret) =>
			{
				// On success, the collider is released and the item is switched to its followed
				// state.
				Error error = ret.Error;
				
				// Follow and follower limits are final: an OK dialog releases the collider and no
				// retry is offered.
				if (error == Error.ERR_FRIEND_FOLLOW_MAX ||
				    error == Error.ERR_FRIEND_FOLLOWER_MAX)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						ret.Error, 
						(Dialog.Result res) =>
						{
							// モーダルレイヤー解除
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						});
					return;
					
				}
				else if (error != Error.ERR_SUCCESS)
				{
					// Any other failure offers a retry for the same item or a move to the fatal
					// scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error, 
						(Dialog.Result sel) =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// 再接続
								ExecFollow(item);
							}
							else
							{
								// 致命的なエラー
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
				}
				else
				{
					// モーダルレイヤー解除
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					// 表示の変更
					item.SwitchFollowProc(true);
				}
			},
			string.Empty);
	}
}
