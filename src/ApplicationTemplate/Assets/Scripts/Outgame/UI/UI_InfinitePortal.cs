/// <summary>
/// UI_InfinitePortal.cs
/// エンドレスダンジョン用ポータル画面.
/// </summary>
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Message;

/// <summary>
/// UI_InfinitePortal.cs
/// エンドレスダンジョン用ポータル画面.
/// </summary>
public class UI_InfinitePortal : UI_DungeonPortalBase
{
	//ローカルストレージ定義/////////////////////////////////////
	//SAVE_KEY
	/// <summary> ローカルシナリオ既読チェック用鍵データ接頭辞. </summary>
	private const string LOCAL_STORY_SAVEDATA_KEY = "DUNGEON_STORY_";
	//ローカルストレージ定義/////////////////////////////////////

	//定数定義//////////////////////////////////////////////////
	/// <summary> En: Effect start time Jp: エフェクト開始時間. </summary>
	public float EFFECT_START_TIME = 2.0f;
	/// <summary> En: Effect keep time Jp: エフェクト保持時間. </summary>
	public float EFFECT_TIME_EFFECT_KEEP_TIME = 3.0f;
	/// <summary> En: Enemy appear time Jp: エネミー出現時間. </summary>
	public float EFFECT_ENEMY_MODEL_APPEAR_TIME = 2.0f;
	/// <summary> En: Position of effect Jp: エフェクトの座標. </summary>
	public Vector3 EFFECT_POSITION = new Vector3(0, 0, 70);
	/// <summary> En: Scale of effect Jp: エフェクトのスケール. </summary>
	public Vector3 EFFECT_SCALE = new Vector3(100, 100, 100);
	/// <summary> En: Monster appear effect prefab path Jp: モンスター出現エフェクトプレハブパス. </summary>
	private const string PATH_MONSTER_APPEAR_EFFECT = "OutGame/Dungeon/dungeon_monster_appear_effect.prefab";
	/// <summary> En: Monster warning effect prefab path Jp: モンスター注意エフェクトプレハブパス. </summary>
	private const string PATH_MONSTER_WARNING_EFFECT = "OutGame/Dungeon/dungeon_worning.prefab";
	/// <summary> En: Loading prefab path Jp: ローディングプレハブパス. </summary>
	private const string PATH_LOADING_DUNGEON = "OutGame/Loading/loading02.prefab";
	//定数定義//////////////////////////////////////////////////

	//エディタで設定インスペクター公開変数//////////////////////
	//dungeon_top
	/// <summary> En: Root of common UI & Object Jp: 共通UIとオブジェクトのルート. </summary>
	[SerializeField]
	private GameObject m_RootCommon;
	/// <summary> En: Root of story list Jp: ストーリー一覧のルート. </summary>
	[SerializeField]
	private GameObject m_RootTalkList;
	/// <summary> En: Root of enemy model Jp: エネミーモデルのルート. </summary>
	[SerializeField]
	private GameObject m_RootEnemy;
	/// <summary> En: Root of deck UI Jp: デッキ用UIのルート. </summary>
	[SerializeField]
	private GameObject m_RootDeck;
	/// <summary> En: All cover UI Jp: 画面全体のカバー用画像UI. </summary>
	[SerializeField]
	private GameObject m_CoverAll;
	/// <summary> En: UI for fade Jp: 画面フェード用のUI. </summary>
	[SerializeField]
	private UISprite m_SpriteFade;
	/// <summary> En: Default root of background Jp: 背景のルート. </summary>
	[SerializeField]
	private GameObject m_DefaultBgObject;
	/// <summary> En: Quest info UI Jp: クエストの情報を表示するUI. </summary>
	[SerializeField]
	private GameObject m_QuestInfoRoot;
	/// <summary> En: Quest info frame Jp: クエストの情報のフレーム. </summary>
	[SerializeField]
	private UIWidget m_QuestInfoFrame;
	/// <summary> En: Story list view Jp: ストーリーリストのビュー. </summary>
	[SerializeField]
	private UIScrollView m_StoryScrollView;
	/// <summary> En: Root of story item Jp: ストーリーアイテムのルート. </summary>
	[SerializeField]
	private Transform m_StoryItemRoot;
	/// <summary> En: Deck selector view Jp: デッキ選択のビュー. </summary>
	[SerializeField]
	private UIScrollView m_DeckSelectScrollView;
	/// <summary> En: Event bonus attribute Jp: ボーナス属性(詳細の右側). </summary>
	[SerializeField]
	private GameObject m_EventInfoObject;
	/// <summary> En: Button of dungeon finish Jp: 冒険をやめるボタン. </summary>
	[SerializeField]
	private UIButton m_DungeonFinishButton;
	/// <summary> En: Button of diary Jp: 日記ボタン. </summary>
	[SerializeField]
	private GameObject m_DiaryButton;
	/// <summary> En: Button of progress Jp: 進捗ボタン. </summary>
	[SerializeField]
	private GameObject m_ProgressButton;
	/// <summary> En: Enemy model camera Jp: エネミーモデルのカメラ. </summary>
	[SerializeField]
	private Camera m_EnemyCamera;
	/// <summary> En: Quest background sprite Jp: クエストの背景スプライト. </summary>
	[SerializeField]
	private UISprite m_QuestSpriteBg;
	/// <summary> En: Quest floor label Jp: クエストの階層ラベル. </summary>
	[SerializeField]
	private UILabel m_QuestFloorLabel;
	/// <summary> En: Restrict toggle Jp: 制限トグル. </summary>
	[SerializeField]
	private Animation m_RestrictToggle;
	/// <summary> En: Quest restrict label Jp: クエストの制限ラベル. </summary>
	[SerializeField]
	private UILabel m_QuestRestrictLabel;
	/// <summary> En: Restrict label Jp: クエストの制限ラベル. </summary>
	[SerializeField]
	private UIWidget m_RestrictLabel;
	/// <summary> En: Disable summon label Jp: 召喚無効ラベル. </summary>
	[SerializeField]
	private UIWidget m_DisableSummon;
	/// <summary> En: Quest handicap label Jp: クエストのハンデラベル. </summary>
	[SerializeField]
	private UILabel m_QuestChallengeLabel;
	/// <summary> En: Root of Clear condition Jp: クリア条件のルートオブジェクト. </summary>
	[SerializeField]
	private GameObject m_ClearConditionRoot;
	/// <summary> En: Clear condition label Jp: クリア条件ラベル. </summary>
	[SerializeField]
	private UILabel m_ClearConditionLabel;
	/// <summary> En: Difficult button Jp: 難易度ボタン. </summary>
	[SerializeField]
	private UI_InfiniteDifficultButton m_DifficultButton;
	/// <summary> En: Boss warning locator Jp: ボス警告の表示位置. </summary>
	[SerializeField]
	private Transform m_WarningLocator;
	/// <summary> En: Root of Quest detail Jp: クエスト詳細のルートオブジェクト. </summary>
	[SerializeField]
	private GameObject m_QuestDetailRoot;
	/// <summary> En: Root of All clear Jp: 全クリア済みの際のルートオブジェクト. </summary>
	[SerializeField]
	private GameObject m_AllClearRoot;
	/// <summary> En: Button of Floor info Jp: 階層情報ボタン. </summary>
	[SerializeField]
	private UIButton m_FloorInfoButton;
	/// <summary> En: Button of Back Jp: 戻るボタン. </summary>
	[SerializeField]
	private UIButton m_BackButton;
	/// <summary> En: Button of Unit Edit Jp: 編成ボタン. </summary>
	[SerializeField]
	private UIButton m_UnitEditButton;
	/// <summary> En: Root of Title Jp: 題目のタイトルの親オブジェクト. </summary>
	[SerializeField]
	private GameObject m_ObjTitleRoot;
	/// <summary> En: Root of Original Title Jp: 題目(オリジナル)のタイトルの親オブジェクト. </summary>
	[SerializeField]
	private GameObject m_ObjOriginalTitle;
	//エディタで設定インスペクター公開変数//////////////////////

	//非エディタ設定変数////////////////////////////////////////
	/// <summary> En: Model of boss Jp: ボスのモデル. </summary>
	private GameObject m_BossModel;
	/// <summary> En: Animator component of boss Jp: ボスのアニメーターコンポーネント. </summary>
	private Animator m_BossAnimator;
	/// <summary> En: Script cd Jp: スクリプトのｃｄ. </summary>
	private string m_ScriptCd;
	/// <summary> En: Retire view Jp: 撤退画面. </summary>
	private UI_InfiniteRetire m_Retire;
	/// <summary> En: Reward list view Jp: 引き返し報酬一覧画面. </summary>
	private UI_DialogInfiniteAuto m_AutoSelectDialog;
	/// <summary> En: Instance for monster appear effect Jp: モンスター出現エフェクトのインスタンス. </summary>
	private GameObject m_MonsterAppearEffect;
	/// <summary> En: Replace title's instance Jp: タイトルを置き替えるためのインスタンス. </summary>
	private GameObject m_ReplaceTitle;
	//非エディタ設定変数////////////////////////////////////////

	/// <summary>
	/// En: Actions with arguments Jp: 引数ありデリゲート.
	/// </summary>
	private System.Action<bool> OnComplete;
	/// <summary>
	/// En: Height of quest info frame Jp: クエスト情報のフレームの高さ.
	/// </summary>
	private static readonly int QUEST_INFO_FRAME_HEIGHT = 166;
	/// <summary>
	/// En: Height of quest info frame with clear condition Jp: クエスト条件付きクエスト情報のフレームの高さ.
	/// </summary>
	private static readonly int QUEST_INFO_FRAME_WITH_CLEARCOND_HEIGHT = UI_InfinitePortal.QUEST_INFO_FRAME_HEIGHT + 41;
	/// <summary>
	/// En: Position of background portrait Jp: 背景用グラフィックの初期座標.
	/// </summary>
	private static readonly float BG_PORTAL_POS_Y = -282f;
	/// <summary>
	/// En: Position of portrait's background with clear condition Jp: クリア条件付きクエスト情報表示時の背景用グラフィックの初期座標.
	/// </summary>
	private static readonly float BG_PORTAL_WITH_CLEARCOND_POS_Y = UI_InfinitePortal.BG_PORTAL_POS_Y + 41f;
	
	/// <summary>
	/// En: Call when on destroy Jp: このオブジェクトが破棄される際に呼ばれます。.
	/// </summary>
	public void OnDestroy()
	{
		if (Singleton<GraphicsManager>.IsValid())
		{
			// This undoes the light direction set in SetupEnemyModel. It is skipped when the
			// GraphicsManager singleton is not valid.
			Singleton<GraphicsManager>.I.ResetLightDirection();
		}

		this.Close();
	}

	/// <summary>
	/// En: Open Jp: 開く.
	/// </summary>
	/// <param name="onComplete">En: Delegate of complete Jp: 完了デリゲート.</param>
	public override void Open(System.Action<bool> onComplete)
	{
		this.OnComplete = onComplete;
		// This override always reloads the top data. The two-argument overload lets callers skip
		// the reload.
		this.StartCoroutine(this.OpenImp(true));
	}
	
	/// <summary>
	/// En: Open Jp: 開く.
	/// </summary>
	/// <param name="onComplete">En: Delegate of complete Jp: 完了デリゲート.</param>
	/// <param name="reload">En: Necessary of reload Jp: リロードの必要性.</param>
	public void Open(System.Action<bool> onComplete, bool reload = true)
	{
		this.OnComplete = onComplete;

		System.Action action = () =>
		{
			this.StartCoroutine(this.OpenImp(reload));
		};

		// A positive news transition id makes the event quest list load first, and OpenImp then
		// starts from that request's callback. Otherwise OpenImp starts at once.
		if (Singleton<GlobalDataManager>.I.m_NewsTransitionLocationId > 0)
		{
			this.RequestEventQuestList(action);
			return;
		}

		action();
	}

	/// <summary>
	/// En: Open process Jp: 開くの処理体.
	/// </summary>
	/// <param name="reload">En: Necessary of reload Jp: リロードの必要性.</param>
	/// <returns>En: Transitional destination data Jp: 遷移先データ.</returns>
	private IEnumerator OpenImp(bool reload)
	{
		//このオブジェクトのトランスフォームをリセットしておく
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.localScale = Vector3.one;

		//異界ダンジョンのトップ情報を取得
		if (reload)
		{
			// With reload false, m_CurrentDungeonData from the previous open is reused as-is.
			yield return this.StartCoroutine(this.RequestInfiniteDungeonTopRoutine());
		}

		//難易度ボタンを開く
		this.m_DifficultButton.Setup(this.m_CurrentDungeonData);

		//スタミナゲージ表示
		this.SetupStamina(this.m_CurrentDungeonData);

		//HELPボタンの位置を調整
		if (this.m_CurrentDungeonData.helpLinkPosition != null && this.m_HelpButton != null)
		{
			this.m_HelpButton.transform.localPosition = this.m_CurrentDungeonData.helpLinkPosition.GetPos;
		}

		//myResourceを受信
		yield return this.StartCoroutine(this.RequestAssetBundleRoputine());

		//ローディング時の画像を設定
		this.SetupLoading();

		//下部メニューが閉じている場合は開く
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0f);

		//上部メニューが閉じている場合は開く
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);

		//ポータルを開く
		this.m_RootPortal.SetActive(true);

		//話一覧を閉じておく
		this.m_RootTalkList.SetActive(false);

		//フェード画面OFF
		this.m_SpriteFade.gameObject.SetActive(false);

		//BGMの設定
		this.SetupBGM();

		//クエスト情報を設定
		this.SetupQuestInfo();

		//背景画像のモード設定
		this.ChangeSpriteBGMode(Mode.Portal);

		//現在の防衛エリア用の風景を設定
		this.SetupLocation(this.m_CurrentDungeonData.GetLocationPath());

		//ボスの警告表示設定
		this.SetupWarning();

		//エネミーモデル
		this.SetupEnemyModel();

		//取引所ショートカットボタンのセットアップ
		this.SetupTradeShopButton();

		//カスタムタイトル
		this.SetupTitle();

		//カスタムバックグラウンド
		this.SetupBG();
		
		//デッキのスクロールビューを設置
		this.m_DeckInfoUI.m_UIScrollView = this.m_DeckSelectScrollView;

		//デッキ内容を更新
		this.UpdateInfiniteDeckItems();

		//チュートリアルならボタンを無効化
		if (this.IsTutorial())
		{
			// Buttons are disabled while the tutorial runs, and OnCompleteTutorial enables them
			// again.
			this.SetupTutorial();
		}

		// Shared tail for every talk branch. When returning from the dungeon with floors left
		// (allFloorClear == 0) and a boss model present, StartStepNextFloor opens the tutorial and
		// clears m_IsBackFromDungeon after its effect. Every other path clears the flag and
		// refreshes buttons here.
		System.Action onCompleteTalk = () =>
			{
				//探索終了からなら、イベントの再生
				if (Singleton<GlobalDataManager>.I.m_IsBackFromDungeon)
				{
					if (this.m_CurrentDungeonData.allFloorClear == 0 && this.m_BossModel != null)
					{
						this.StartCoroutine(this.StartStepNextFloor());
					}
					else
					{
						Singleton<GlobalDataManager>.I.m_IsBackFromDungeon = false;

						//チュートリアルの文中処理
						if (this.m_Tutorial != null)
						{
							this.m_Tutorial.Open(this.OnCompleteTutorial);
						}

						// The start state is updated before the buttons, the same order used after
						// the next-floor effect.
						this.UpdateDungeonStartEnable();

						this.UpdateDungeonButtonState();
					}
				}
				else
				{
					//チュートリアルの文中処理
					if (this.m_Tutorial != null)
					{
						this.m_Tutorial.Open(this.OnCompleteTutorial);
					}

					this.UpdateDungeonStartEnable();

					this.UpdateDungeonButtonState();
				}
			};

		//トーク周り
		if (this.m_CurrentDungeonData.talkScriptInfo != null
			&& this.m_CurrentDungeonData.talkScriptInfo.talkScripts.Count > 0)
		{
			// The seen flag is kept per location and per first script. For example, location 3
			// with scriptCd "s01" uses the key "DUNGEON_STORY_3_s01". Only talkScripts[0] is
			// checked, so a new first script on the same location plays again.
			string key = LOCAL_STORY_SAVEDATA_KEY + Singleton<GlobalDataManager>.I.m_CurrentLocation.ToString() + "_" + this.m_CurrentDungeonData.talkScriptInfo.talkScripts[0].scriptCd;

			if (!PlayerPrefs.HasKey(key))
			{
				this.m_RootCommon.SetActive(false);
				this.m_RootPortal.SetActive(false);

				if (this.m_Location != null)
				{
					this.m_Location.SetActive(false);
				}

				//一つだけトークできるので、0を指定
				Singleton<UIManager>.I.CommonUI.OpenTalk(
					this.m_CurrentDungeonData.talkScriptInfo.talkScripts[0].scriptName,
					this.gameObject,
					(bool hasSkiped) =>
					{
						this.m_ScriptCd = this.m_CurrentDungeonData.talkScriptInfo.talkScripts[0].scriptCd;
				
						//ログを送信
						this.SendTalkLog(hasSkiped);

						this.StartCoroutine(this.RequestTalkRoutine());

						this.m_RootCommon.SetActive(true);
						this.m_RootPortal.SetActive(true);

						if (this.m_Location != null)
						{
							this.m_Location.SetActive(true);
						}

						onCompleteTalk();
						// Idle is restarted after the hidden roots are shown again.
						this.PlayEnemyIdleAnimation();
					});
			
				// The key is written right after OpenTalk is called, not in its callback. The talk
				// counts as seen as soon as it starts, even if it is never finished.
				PlayerPrefs.SetInt(key, 1);
				PlayerPrefs.Save();
			}
			else
			{
				onCompleteTalk();
			}
		}
		else
		{
			onCompleteTalk();
		}

		// This runs in the same frame the talk is opened, before the talk callback. Callers get
		// completion while the talk may still be on screen.
		this.OnComplete(true);
	}

	/// <summary>
	/// En: Close Jp: 閉じる.
	/// </summary>
	public override void Close()
	{
		base.Close();

		if (this.m_BossModel != null)
		{
			GameObject.Destroy(this.m_BossModel);
			this.m_BossModel = null;
		}
		
		if (this.m_Retire != null)
		{
			GameObject.Destroy(this.m_Retire.gameObject);
			this.m_Retire = null;
		}

		if (this.m_AutoSelectDialog != null)
		{
			GameObject.Destroy(this.m_AutoSelectDialog.gameObject);
			this.m_AutoSelectDialog = null;
		}

		if (this.m_MonsterAppearEffect != null)
		{
			GameObject.Destroy(this.m_MonsterAppearEffect);
			this.m_MonsterAppearEffect = null;
		}

		if (this.m_ReplaceTitle != null)
		{
			GameObject.Destroy(this.m_ReplaceTitle);
			this.m_ReplaceTitle = null;
		}

		//ダンジョン情報のアンロードを行う
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
			Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);
		}
	}

	/// <summary>
	/// En: Set up quest information Jp: クエスト情報のセットアップ.
	/// </summary>
	private void SetupQuestInfo()
	{
		//全クリア済みの場合
		if (this.m_CurrentDungeonData.allFloorClear != 0)
		{
			//クエスト情報を非表示
			this.m_QuestDetailRoot.SetActive(false);
			//全クリアの表示
			this.m_AllClearRoot.SetActive(true);
			//背景用グラフィック座標を設定
			this.m_BgPortalPosY = UI_InfinitePortal.BG_PORTAL_POS_Y;
			// An all-clear dungeon returns before any label or frame height is set. The labels
			// keep their last values and only the background Y is reset to the base -282.
			return;
		}

		//クエスト情報
		InfiniteTopModel.InfiniteDungeonInfo info = this.m_CurrentDungeonData.info;

		this.m_QuestFloorLabel.text = info.GetSectionTitle();

		//制限
		bool hasRestrict = info.restrict != null && !string.IsNullOrEmpty(info.restrict.text);
		string restrict = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_TOP_NO_RESTRICT);

		//ハンデ
		string handycap = info.GetQuestEffectText();

		if (hasRestrict)
		{
			restrict = info.restrict.text;
		}

		if (string.IsNullOrEmpty(handycap))
		{
			handycap = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_TOP_NO_HANDYCAP);
		}

		this.m_QuestRestrictLabel.text = restrict;
		this.m_QuestChallengeLabel.text = handycap;

		//クリア条件
		string clearConditionText = info.clearRequirement;
		bool containClearConditionText = !string.IsNullOrEmpty(clearConditionText);
		this.m_ClearConditionLabel.text = clearConditionText;
		//クリア条件表示の判定
		this.m_ClearConditionRoot.SetActive(containClearConditionText);
		//背景用グラフィック座標とクエスト情報のフレームの高さを設定
		this.m_BgPortalPosY = containClearConditionText ? UI_InfinitePortal.BG_PORTAL_WITH_CLEARCOND_POS_Y : UI_InfinitePortal.BG_PORTAL_POS_Y;
		// The two layouts differ by the same 41 units. The frame grows from 166 to 207, and the
		// background moves from y -282 to -241, so the background follows the taller frame.
		this.m_QuestInfoFrame.height = containClearConditionText ? UI_InfinitePortal.QUEST_INFO_FRAME_WITH_CLEARCOND_HEIGHT : UI_InfinitePortal.QUEST_INFO_FRAME_HEIGHT;
	}

	/// <summary>
	/// En: Set up WARNING for escape Jp: 脱出用のウォーニングをセットアップ.
	/// </summary>
	private void SetupWarning()
	{
		bool exist = this.m_CurrentDungeonData.warning > 0;

		if (exist)
		{
			//警告表示
			Object obj = Singleton<ResourceManager>.I.Load(PATH_MONSTER_WARNING_EFFECT);

			if (obj != null)
			{
				GameObject g = GameObject.Instantiate(obj) as GameObject;
				Util.SetLayerInChildren(g.transform, "WCAT_UI");
				g.transform.parent = this.m_WarningLocator;
				g.transform.localPosition = Vector3.zero;
				g.transform.localScale = Vector3.one;
				Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_top_warning, false, 0f);
			}
		}
	}

	/// <summary>
	/// En: Setup enemy model Jp: 敵モデルをセットアップ.
	/// </summary>
	private void SetupEnemyModel()
	{
		//既に作成していたら削除
		if (this.m_BossModel != null)
		{
			// Destroy is deferred to the end of the frame. m_BossModel is reassigned only when a
			// new model loads.
			GameObject.Destroy(this.m_BossModel);
		}
	
		//光源位置を調整
		if (Singleton<GraphicsManager>.IsValid())
		{
			// The light direction set here stays until OnDestroy resets it.
			Singleton<GraphicsManager>.I.SetLightDirection(new Vector4(-0.4f, 0.0f, 1.0f, 0));
		}
	
		InfiniteTopModel.InfiniteBossInfo parent = this.m_CurrentDungeonData.info.GetBossParent();
		List<InfiniteTopModel.InfiniteBossInfo> parts = this.m_CurrentDungeonData.info.GetBossParts();
	
		if (parent == null)
		{
			return;
		}
		//エネミーモデルを取得
		string path = parent.GetModelPath();
		Object obj = Singleton<ResourceManager>.I.Load(path);
	
		if (obj != null)
		{
			GameObject g = GameObject.Instantiate(obj) as GameObject;
			g.transform.parent = this.m_RootEnemy.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localScale = Vector3.one;
	
			//サイズに応じてスケールを切り替え
			int size = parent.GetSize(parent.monsterId);
			// Size 2 bosses get root scale 50; every other size gets 80.
			if (size == 2)
			{
				this.m_RootEnemy.transform.localScale = new Vector3(50.0f, 50.0f, 50.0f);
			}
			else
			{
				this.m_RootEnemy.transform.localScale = new Vector3(80.0f, 80.0f, 80.0f);
			}
	
			this.m_RootEnemy.transform.eulerAngles = Vector3.zero;
			this.m_RootEnemy.transform.localPosition = Vector3.zero;
	
			this.m_BossModel = g;
	
			//カメラをボスの身長くらい追従させる
			Transform body = this.m_BossModel.transform.FindChild("body");
			if (body != null)
			{
				SkinnedMeshRenderer renderer = body.GetComponent<SkinnedMeshRenderer>();
				Bounds bounds = renderer.bounds;
				// The camera height is half the top of the body mesh bounds, and its depth sits
				// 0.5 past the bounds' z extent. For example, center.y 1.0 and extents.y 0.6 give
				// a top of 1.6 and a camera y of 0.8; extents.z 0.3 gives z 0.8. The body must
				// have a SkinnedMeshRenderer.
				this.m_EnemyCamera.transform.position = new Vector3(0, (bounds.center.y + bounds.extents.y) * 0.5f, 0.5f + bounds.extents.z);
			}
	
			//エネミーパーツ
			foreach (var part in parts)
			{
				path = part.GetModelPath();
				obj = Singleton<ResourceManager>.I.Load(path);
	
				if (obj != null)
				{
					// Each part is attached at the transform named by part.joint under the boss. A
					// part whose prefab fails to load or whose joint is not found is skipped
					// silently.
					Transform target = Util.SearchTransform(this.m_BossModel.transform, part.joint);
	
					if (target != null)
					{
						GameObject p = GameObject.Instantiate(obj) as GameObject;
						p.transform.parent = target;
						p.transform.localPosition = Vector3.zero;
						p.transform.localScale = Vector3.one;
					}
				}
			}
	
			//エネミーIdle再生
			PlayEnemyIdleAnimation();
		}
	}

	/// <summary>
	/// En: Set up loading for dungeon Jp: ダンジョン内で使用するローディングをセットアップ.
	/// </summary>
	private void SetupLoading()
	{
		//loadingが上書きされている場合は、そちらを尊重
		if (Singleton<GraphicsManager>.I.IsCustomLoadingAnimationSet)
		{
			// A custom loading animation set elsewhere takes precedence over the dungeon one.
			return;
		}

		Object loading = Singleton<ResourceManager>.I.Load(PATH_LOADING_DUNGEON);

		if (loading != null)
		{
			Singleton<GraphicsManager>.I.LoadingSpriteAnimation = loading;
			//ローディング画像位置調整
			Singleton<GraphicsManager>.I.loadingOffset = new Vector3(0, 15, 0);
			Singleton<UIManager>.I.CommonUI.SetCustomLoadingAnimation(Singleton<GraphicsManager>.I.LoadingSpriteAnimation);
		}
	}

	/// <summary>
	/// En: Build Original title Jp: タイトルの生成.
	/// </summary>
	private void SetupTitle()
	{
		//生成済みならば削除する
		if (m_ReplaceTitle != null)
		{
			GameObject.Destroy(this.m_ReplaceTitle);
			this.m_ReplaceTitle = null;
		}
	
		//リソースが指定されていない場合は、デフォルトのまま表示
		string path = this.m_CurrentDungeonData.GetTitleAssetPath();
		if (string.IsNullOrEmpty(path))
		{
			// An empty title path keeps the default title.
			this.m_ObjOriginalTitle.gameObject.SetActive(true);
			return;
		}
	
		Object obj = Singleton<ResourceManager>.I.Load(path);
	
		if (obj != null)
		{
			GameObject g = GameObject.Instantiate(obj) as GameObject;
			g.transform.parent = this.m_ObjTitleRoot.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localScale = Vector3.one;
	
			this.m_ReplaceTitle = g;
			// The default title is hidden only once a replacement exists. If the load fails, the
			// default title's state is left unchanged.
			this.m_ObjOriginalTitle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// En: Set up background for dungeon Jp: ダンジョン内で使用するバックグラウンドをセットアップ.
	/// </summary>
	private void SetupBG()
	{
		string path = this.m_CurrentDungeonData.GetBGAssetPath();
	
		//画像が違う場合は書き換え
		if (string.IsNullOrEmpty(path))
		{
			// An empty path keeps whatever texture the background already shows.
			return;
		}
	
		//バックグラウンド
		Object bg = Singleton<ResourceManager>.I.Load(path);
		UITexture tex = this.m_DefaultBgObject.GetComponent<UITexture>();
		// The texture is replaced only when both the asset and a UITexture exist.
		if (bg != null && tex)
		{
			tex.mainTexture = bg as Texture2D;
		}
	}

	/// <summary>
	/// En: Start step for next floor Jp: 次の階層へ進む演出を開始.
	/// </summary>
	/// <returns>En: Status of transition Jp: 遷移先ステータス</returns>
	private IEnumerator StartStepNextFloor()
	{
		if (this.IsTutorial())
		{
			this.SetupTutorialButton();
		}
		else
		{
			this.UpdateDungeonStartEnable();

			this.UpdateDungeonButtonState();
		}

		//エフェクト準備
		Object loadEffect = Singleton<ResourceManager>.I.Load(PATH_MONSTER_APPEAR_EFFECT);
		if (loadEffect != null)
		{
			//SEを鳴らす
			Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_monster_appear, false, 0f);

			//エネミーのモデルを小さく＆0にする
			this.m_BossModel.transform.localScale = Vector3.zero;

			//演出スタートまで少しずらす
			yield return new WaitForSeconds(this.EFFECT_START_TIME);

			// The effect is instantiated with no parent, so its localPosition and localScale are
			// world values.
			this.m_MonsterAppearEffect = GameObject.Instantiate(loadEffect) as GameObject;
			this.m_MonsterAppearEffect.transform.localScale = this.EFFECT_SCALE;
			this.m_MonsterAppearEffect.transform.localPosition = this.EFFECT_POSITION;

			//エネミーモデルの大きさを戻す
			yield return new WaitForSeconds(this.EFFECT_ENEMY_MODEL_APPEAR_TIME);
			this.m_BossModel.transform.localScale = Vector3.one;

			yield return new WaitForSeconds(this.EFFECT_TIME_EFFECT_KEEP_TIME);

			//エフェクトを消去
			GameObject.Destroy(this.m_MonsterAppearEffect);
			this.m_MonsterAppearEffect = null;
		}

		//チュートリアルの文中処理
		if (this.m_Tutorial != null)
		{
			this.m_Tutorial.Open(this.OnCompleteTutorial);
		}

		// The flag is cleared only after the whole effect has played, so onCompleteTalk sees it
		// set until then.
		Singleton<GlobalDataManager>.I.m_IsBackFromDungeon = false;
	}

	/// <summary>
	/// En: Play idle animation of enemy Jp: エネミーのIdleアニメーションを再生.
	/// </summary>
	private void PlayEnemyIdleAnimation()
	{
		InfiniteTopModel.InfiniteBossInfo parent = this.m_CurrentDungeonData.info.GetBossParent();
		List<InfiniteTopModel.InfiniteBossInfo> parts = this.m_CurrentDungeonData.info.GetBossParts();

		if (parent == null)
		{
			return;
		}

		//エネミーアニメーションを取得
		string path = parent.GetAnimationPath();
		Object obj = Singleton<ResourceManager>.I.Load(path);

		if (obj != null)
		{
			AnimationClip clip = obj as AnimationClip;
			if (clip != null && this.m_BossModel != null)
			{
				//アニメーションコンポーネントにアニメーションデータを挿入
				Animation anim = this.m_BossModel.GetComponent<Animation>();
				if (anim == null)
				{
					anim = this.m_BossModel.AddComponent<Animation>();
				}
				// The clip is always registered under "idle", which FinishDeckEdit and
				// OnUpdateUnitDataFromUnitMenu play by that name.
				anim.AddClip(clip, "idle");
				anim.Play("idle");
			}

			//エネミーパーツ
			foreach (var part in parts)
			{
				// Part instances are found by name, not by joint. Instantiate gives a clone the
				// prefab name plus "(Clone)", so a part's prefab must be named "mns_" followed by
				// its monsterId zero-padded to 8 digits. For example, monsterId 1234 is looked up
				// as "mns_00001234(Clone)". Parts whose instance has another name get no idle
				// clip. All part animation sits inside the boss-clip branch, so parts stay still
				// when the boss clip fails to load.
				Transform target = Util.SearchTransform(this.m_BossModel.transform, "mns_" + part.monsterId.ToString().PadLeft(8, '0') + "(Clone)");

				//エネミーパーツにアニメーション
				if (target != null)
				{
					path = part.GetAnimationPath();

					if (!string.IsNullOrEmpty(path))
					{
						obj = Singleton<ResourceManager>.I.Load(path);
						if (obj != null)
						{
							clip = obj as AnimationClip;

							Animation anim = target.GetComponent<Animation>();
							if (anim == null)
							{
								anim = target.gameObject.AddComponent<Animation>();
							}

							anim.AddClip(clip, "idle");
							anim.Play("idle");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// En: Change sprite mode of background Jp: 背景のスプライトを切り替える.
	/// </summary>
	/// <param name="mode">En: Mode Jp: モード.</param>
	private void ChangeSpriteBGMode(Mode mode)
	{
		//既に動いていたら中止
		iTween tween = this.m_DefaultBgObject.GetComponent<iTween>();
		// A running iTween on the background is removed first so a new MoveTo does not compete
		// with an old one for the same position.
		if (tween != null)
		{
			GameObject.Destroy(tween);
		}

		float posY = 0.0f;
		switch (mode)
		{
			case Mode.Portal:
				// Portal and SelectStory both read m_BgPortalPosY, so SetupQuestInfo must run
				// before the first Portal change. UnitEdit uses a fixed -275, and any other mode
				// moves to y 0.
				posY = this.m_BgPortalPosY;
				break;
			case Mode.SelectStory:
				posY = this.m_BgPortalPosY;
				break;
			case Mode.UnitEdit:		posY = -275f;					break;
			default: break;
		}

		Vector3 pos = this.m_DefaultBgObject.transform.localPosition;
		pos.y = posY;

		//iTweenで動かす
		iTween.MoveTo(
			this.m_DefaultBgObject,
			iTween.Hash(
				"position", pos,
				"islocal", true,
				"time", 0.1f));
	}

	/// <summary>
	/// En: Register and change to the unit edit state Jp: ユニット編成の状態への登録・切替.
	/// </summary>
	/// <param name="menu">En: It's that UnitMenu Jp: ユニットメニューそれ自体.</param>
	protected override void ReadyForOpenEquipmentEdit(UI_UnitMenu menu)
	{
		base.ReadyForOpenEquipmentEdit(menu);

		this.ChangeSpriteBGMode(Mode.UnitEdit);
	}

	/// <summary> En: Registration for tutorial Jp: チュートリアル登録用. </summary>
	private const string BUTTON_STORY        = "Button (btn_story)";
	/// <summary> En: Registration for tutorial Jp: チュートリアル登録用. </summary>
	private const string BUTTON_HELP         = "Button (btn_help)";
	/// <summary> En: Registration for tutorial Jp: チュートリアル登録用. </summary>
	private const string BUTTON_FINISH       = "Button (btn_finish)";
	/// <summary> En: Registration for tutorial Jp: チュートリアル登録用. </summary>
	private const string BUTTON_AUTO         = "Button (btn_auto)";
	/// <summary> En: Registration for tutorial Jp: チュートリアル登録用. </summary>
	private const string BUTTON_PROGRESS     = "Button (btn_progress)";
	
	/// <summary>
	/// En: Call when the button is pressed Jp: ボタンが押された時に呼ばれる.
	/// </summary>
	/// <param name="buttonObj">En: The gameObject pressed Jp: 押された奴.</param>
	public void OnButton(GameObject buttonObj)
	{
		// Buttons are identified by GameObject name. Renaming a button in the prefab makes its
		// press fall to the default case and do nothing.
		string buttonName = buttonObj.name;
		switch(buttonName)
		{
			case "Button (btn_back)":		//戻る
				// Back acts only when the deck or the story list is visible. With the deck visible
				// it leaves for the area scene; with the story list visible it returns to the
				// portal.
				if (this.m_RootDeck.activeSelf)
				{
					this.ReturnAreaScene();
				}
				else if (this.m_RootTalkList.activeSelf)
				{
					this.ChangeSpriteBGMode(Mode.Portal);
					this.CloseStoryList();
				}
				break;
			case "Button (btn_edit)":		//デッキ編集
				this.OpenDeckEdit();
				break;
			case "Button (btn_challenge)":	//挑戦する
				//全クリア済みの場合は挑戦ボタン無効
				if (this.m_CurrentDungeonData.allFloorClear > 0)
				{
					// An all-clear dungeon shows a dialog and sends no quest request.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_TOP_ALL_CLEAR), res => { });
					return;
				}

				if (this.IsContainsRestrictMember())
				{
					string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_TOP_RESTRICT_MEMBER);

					if (!string.IsNullOrEmpty(this.m_CurrentDungeonData.info.restrict.lockDialog))
					{
						// The dungeon's own lockDialog text replaces the generic restrict message
						// when it is not empty.
						message = this.m_CurrentDungeonData.info.restrict.lockDialog;
					}

					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, res => { });
					return;
				}

				if (this.IsContainsStaminaLessMember())
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_TOP_LIMIT_MEMBER), res => { });
					return;
				}

				Singleton<NetworkManager>.I.m_IsOnlineMode = false;

				QuestGenerateModel.RequestSendForm param = new QuestGenerateModel.RequestSendForm();
				// The token is created once and the same value is sent and stored in
				// m_DungeonTalken.
				param.qt = QuestGenerateModel.CreateQuestToken();
				Singleton<GlobalDataManager>.I.m_DungeonTalken = param.qt;
				param.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
				param.did = this.m_CurrentDungeonData.currentDeckNo;
				// fid, fcid and fwid are always sent as 0 from this screen.
				param.fid = param.fcid = param.fwid = 0;
				// Difficulty comes from the last value saved in common save data.
				param.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;

				Singleton<GlobalDataManager>.I.m_InfiniteDeckForQuest = this.m_CurrentDungeonData.decks[this.m_DeckInfoUI.m_CurrentDeckNo];
				Singleton<GlobalDataManager>.I.m_IsInfiniteStaminaFree = this.m_CurrentDungeonData.IsStaminaFree();
				this.RequestDungeonGenerate(param);

				break;
			case "Button (btn_info)":		//リワード情報
				this.OpenPooledRewardList();
				break;
			case BUTTON_STORY:		//ストーリー
				this.OpenStoryList();
				this.ChangeSpriteBGMode(Mode.SelectStory);
				break;
			case BUTTON_HELP:		//help
				this.OpenDescription();
				break;
			case BUTTON_FINISH:		//冒険をやめる
				this.OpenFinishConfirm();
				break;
			case BUTTON_AUTO:		//自動編成
				this.OpenAutoPartyConfirm();
				break;
			case BUTTON_PROGRESS:	//進捗状況
				this.OpenProgress();
				break;
			default:
				break;
		}
	}

	/// <summary> En: Open deck editing Jp: デッキ編成を開く. </summary>
	protected override void OpenDeckEdit()
	{
		base.OpenDeckEdit();

		this.ChangeSpriteBGMode(Mode.UnitEdit);
	}

	/// <summary>
	/// En: Callback at the end of deck editing Jp: デッキ編成の終了時のコールバック.
	/// </summary>
	protected override void FinishDeckEdit()
	{
		// The portal root is shown again before the background moves back to the portal position.
		this.FinishBlur();

		this.m_RootPortal.SetActive(true);

		this.ChangeSpriteBGMode(Mode.Portal);

		if (this.m_BossModel != null)
		{
			var anim = this.m_BossModel.GetComponentsInChildren<Animation>();
			if (anim != null)
			{
				foreach (var a in anim)
				{
					a.Play("idle");
				}
			}
		}

		//デッキのスタミナゲージ表示更新
		this.SetupStamina(this.m_CurrentDungeonData);
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);
		this.UpdateInfiniteDeckItems();

		this.UpdateDungeonStartEnable();

		// The unit status editor is cleaned only after the deck and stamina views are updated.
		this.m_UnitStatusEditController.Clean();
	}


	/// <summary>
	/// En: Open the story list Jp: ストーリー一覧を開く.
	/// </summary>
	private void OpenStoryList()
	{
		this.m_CoverAll.SetActive(true);

		//話一覧生成
		List<InfiniteTopModel.InfinitePassedTalkScriptInfo> talkScripts = this.m_CurrentDungeonData.passedTalkScriptInfo.talkScripts;

		//子オブジェクトを全部削除
		UI_QuestListTalkItem[] cl = this.m_StoryItemRoot.gameObject.GetComponentsInChildren<UI_QuestListTalkItem>(true);

		if (cl != null)
		{
			for (int i = 0; i < cl.Length; i++)
			{
				GameObject g = cl[i].gameObject;
				// Destroy is deferred, so old items remain this frame while new ones are added.
				GameObject.Destroy(g);
			}
		}
		
		UIAtlas itemAtlas = null;
		string itemAtlasPath = this.m_CurrentDungeonData.passedTalkScriptInfo.GetItemAtlasPath();

		if (!string.IsNullOrEmpty(itemAtlasPath))
		{
			itemAtlas = Singleton<ResourceManager>.I.LoadComponent<UIAtlas>(itemAtlasPath);
		}

		string itemSprite = this.m_CurrentDungeonData.passedTalkScriptInfo.itemSprite;
		string itemColor = this.m_CurrentDungeonData.passedTalkScriptInfo.itemStoryColor;
		string itemLabelColor = this.m_CurrentDungeonData.passedTalkScriptInfo.itemLabelColor;

		//ストーリー一覧のリスト説明
		int talkScriptCount = 0;
		int validTalkScriptCount = 0;

		//ストーリー一覧上の座標設定に影響する値
		int yItemAdjustment = 160;

		//アイテムの配置座標
		Vector3 pos = Vector3.zero;

		foreach (var talkScript in talkScripts)
		{
			//スクリプト名が存在している場合
			if (!string.IsNullOrEmpty(talkScript.scriptName))
			{
				talkScriptCount++;

				GameObject g = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_QuestListTalkItem")) as GameObject;
				g.transform.parent = this.m_StoryItemRoot;
				// Items start 800 units to the right and slide into place. Each later item starts
				// 0.1 s after the previous one: the first waits 0.1 s, the second 0.2 s.
				g.transform.localPosition = pos + new Vector3(800.0f, 0.0f, 0.0f);
				g.transform.localScale = Vector3.one;
				UI_QuestListTalkItem item = g.GetComponent<UI_QuestListTalkItem>();

				item.Open(
					talkScript,
					itemAtlas,
					itemSprite,
					itemColor,
					itemLabelColor,
					this.OnClickTalkItem);

				//ストーリ一覧アイテム
				validTalkScriptCount++;
				// Spacing is reset to 160 for every item, so rows sit at y 0, -160, -320 and so
				// on.
				yItemAdjustment = 160;

				//演出
				this.SimpleteTweenMove(g, pos, 0.15f, iTween.EaseType.easeOutCirc, 0.1f * talkScriptCount);

				// Only scripts with a name take a row, so empty entries leave no gap.
				pos += Vector3.down * yItemAdjustment;
			}
		}

		// The full cover stays up only while the items are being built.
		this.m_CoverAll.SetActive(false);

		//クエスト情報を非表示
		this.m_QuestInfoRoot.SetActive(false);

		//デッキ非表示
		this.m_RootDeck.SetActive(false);

		//ストーリー一覧表示
	 	this.m_RootTalkList.SetActive(true);
		this.m_ObjTitleRoot.SetActive(false);

	 	//「ダンジョン出発」ボタン非表示
	 	m_DungeonFinishButton.gameObject.SetActive(false);

		//「日記」ボタン非表示
		this.m_DiaryButton.SetActive(false);

		//「進捗状況」ボタン非表示
		this.m_ProgressButton.SetActive(false);

		this.m_StoryScrollView.ResetPosition();

		//背景も変更を行う
		string locationPath = this.m_CurrentDungeonData.passedTalkScriptInfo.GetLocationPath();
		// The portal scene (warning and boss) is hidden only when the diary has its own location.
		// CloseStoryList restores it under the same condition.
		if (!string.IsNullOrEmpty(locationPath))
		{
			this.SetupLocation(locationPath);
			this.m_WarningLocator.gameObject.SetActive(false);
			if (this.m_BossModel != null)
			{
				this.m_BossModel.SetActive(false);
			}
		}
	}

	private void CloseStoryList()
	{
		//クエスト情報を表示
		this.m_QuestInfoRoot.SetActive(true);

		//デッキ表示
		this.m_RootDeck.SetActive(true);

		//ストーリー一覧非表示
		this.m_RootTalkList.SetActive(false);
		this.m_ObjTitleRoot.SetActive(true);
	
		//各ボタン表示
		this.UpdateDungeonButtonState();

		// This mirrors OpenStoryList. Location, warning and boss are restored only if they were
		// swapped out on open.
		string locationPath = this.m_CurrentDungeonData.passedTalkScriptInfo.GetLocationPath();
		if (!string.IsNullOrEmpty(locationPath))
		{
			//元の風景戻し処理
			this.SetupLocation(this.m_CurrentDungeonData.GetLocationPath());
			this.m_WarningLocator.gameObject.SetActive(true);
			if (this.m_BossModel != null)
			{
				this.m_BossModel.SetActive(true);
				// The boss was inactive while the list was open, so idle is started again.
				this.PlayEnemyIdleAnimation();
			}
		}
	}

	/// <summary>
	/// En: Execute simple tweens in case of moving UI Jp: UIを移動する場合のシンプルなツイーンを実行.
	/// </summary>
	/// <param name="obj">En: GameObject to be operated Jp: 操作対象のゲームオブジェクト.</param>
	/// <param name="pos">En: Position which we moving it to Jp: 移動させる座標.</param>
	/// <param name="time">En: Execution time Jp: 実行時間.</param>
	/// <param name="type">En: Kind of easing tween Jp: Easingの種類.</param>
	/// <param name="delay">En: Delay time to call Jp: 呼び出し遅延時間.</param>
	private void SimpleteTweenMove(GameObject obj, Vector3 pos, float time, iTween.EaseType type = iTween.EaseType.linear, float delay = 0.0f)
	{
		//既に動いていたら中止
		iTween tween = obj.GetComponent<iTween>();
		// Same rule as the background: an existing iTween on the object is destroyed before a new
		// move starts.
		if (tween != null)
		{
			GameObject.Destroy(tween);
		}

		//iTweenで動かす
		iTween.MoveTo(
			obj,
			iTween.Hash("position", pos,
					"easetype", type,
					"delay", delay,
					"islocal", true,
					"time", time));
	}

	/// <summary>
	/// En: Call when story item is pressed Jp: ストーリーアイテムが押された時に呼ばれる.
	/// </summary>
	/// <param name="item">En: UI item of quest talk Jp: クエストのトークアイテムUI.</param>
	/// <param name="talkName">En: Story name Jp: ストーリー名.</param>
	private void OnClickTalkItem(UI_QuestListTalkItem item, string talkName)
	{
		Singleton<UIManager>.I.CommonUI.OpenTalk(
			talkName,
			this.gameObject,
			(bool hasSkiped) =>
			{
				this.SetupBGM();
			});
	}

	// Cut Scene //////////////////////////////////////////////////////////////
	/// <summary>
	/// En: Open cut scene Jp: カットシーン起動.
	/// </summary>
	/// <param name="request">En: Parameter for request start cut scene Jp: カットシーンリクエスト用パラメータ.</param>
	private void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
	{
		Util.SimplePlayCutScene(request, this, () =>
			{
				// 始まる直前に非表示
				if (this.m_Location != null)
				{
					// The location is hidden just before the cut scene and shown again afterwards,
					// when idle and both menus are also restored.
					this.m_Location.SetActive(false);
				}
			},
	 		() =>
		    {
				if (this.m_Location != null)
				{
					this.m_Location.SetActive(true);
				}

				// Idle is replayed only for a boss that is active, so a boss hidden by the story
				// list stays hidden.
				if (this.m_BossModel != null && this.m_BossModel.activeSelf)
				{
					this.PlayEnemyIdleAnimation();
				}

				Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
				Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			});
   	}

	/// <summary>
	/// En: Open consent to finish the adventure Jp: 冒険をやめる確認.
	/// </summary>
	private void OpenFinishConfirm()
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_FINISH_CONFIRM),
			r =>
			{
				if (r == Dialog.Result.Yes)
				{
					Singleton<GlobalDataManager>.I.m_InfniteTopOption = 1;
					// The scene change goes to InfinitePortal itself, with m_InfniteTopOption set
					// to 1 beforehand.
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.InfinitePortal, true);
				}
			}, true);
	}

	/// <summary>
	/// En: Begin the automatic Party confirmation Jp: 自動編成確認の開始.
	/// </summary>
	private void OpenAutoPartyConfirm()
	{
		// The dialog is parented to this screen, so Close and the auto-party callback both own its
		// destruction.
		GameObject prefab = GameObject.Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_DialogInfiniteAuto")) as GameObject;
		prefab.transform.parent = this.transform;
		prefab.transform.localPosition = Vector3.zero;
		prefab.transform.localScale = Vector3.one;
		
		//押せない対策に表示を切っておく
		prefab.SetActive(false);
		
		//説明文作成
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_RECO_SHORTCUT_1);
		message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_RECO_SHORTCUT_2);
		
		//ダイアログ初期化
		this.m_AutoSelectDialog = prefab.GetComponent<UI_DialogInfiniteAuto>();
		this.m_AutoSelectDialog.Open(Dialog.Type.YesNo, message,  this.OnCompleteAutoPartySelect, true);

		// The recommendation is filled after Open, using the current deck's units.
		List<UnitModel.Param> unitlist = this.SelectRandomParty();
		this.m_AutoSelectDialog.SetRecommendInfo(unitlist);
	}

	/// <summary>
	/// En: Open the progress Jp: 進捗状況を開く.
	/// </summary>
	private void OpenProgress()
	{
		InfiniteTopModel.InfiniteProgress progress = this.m_CurrentDungeonData.progress;
		if (progress == null)
		{
			// Without progress data the button does nothing.
			return;
		}

		this.ShowDungeonProgressInPortal(this.m_CurrentDungeonData);
	}

	/// <summary>
	/// En: Open dungeon progress in portal Jp: ポータル内でダンジョン進捗を開く.
	/// </summary>
	/// <param name="param">En: Data for endless dungeon Jp: エンドレスダンジョン用データ.</param>
	private void ShowDungeonProgressInPortal(InfiniteTopModel.Param param)
	{
		//この時点では、フロントコライダーはオンなので、進捗表示の時点でオフにする
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		//ダンジョン１階層目進捗UI表示
		UI_DungeonProgress progressView = Singleton<OutGameManager>.I.Menu.OpenUI<UI_DungeonProgress>("UI/Prefabs/UI_DungeonProgress");
		if (progressView != null)
		{
			// The first callback clears the frontal collider set above; the second destroys the
			// progress view.
			this.StartCoroutine(progressView.OpenOutGame(param.progress,
				() =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				},
				() =>
				{
					if (progressView != null)
					{
						GameObject.Destroy(progressView.gameObject);
						progressView = null;
					}
				}));
		}
	}

	/// <summary>
	/// En: Complete auto Party select Jp: 自動編成の完了.
	/// </summary>
	/// <param name="result">En: Dialog result Jp: ダイアログの結果.</param>
	private void OnCompleteAutoPartySelect(Dialog.Result result)
	{
		System.Action<bool> onComplete = (ret) =>
		{
			if (ret)
			{
				this.UpdateInfiniteDeckItems();
				this.UpdateDungeonStartEnable();
			}

			// The dialog is destroyed on every outcome: Yes after the deck request, No at once.
			if (this.m_AutoSelectDialog != null)
			{
				GameObject.Destroy(this.m_AutoSelectDialog.gameObject);
				this.m_AutoSelectDialog = null;
			}
		};

		if (result == Dialog.Result.Yes)
		{
			// The dialog's selected list is sent, not the random party passed in above.
			this.RequestDeckUpdate(m_AutoSelectDialog.SelectedUnitList.ToArray(), onComplete);
		}
		else
		{
			onComplete(false);
		}
	}

	/// <summary>
	/// En: Select the random Party Jp: 編成をランダムで編成する.
	/// </summary>
	/// <returns>En: Deck party list Jp: デッキ編成リスト.</returns>
	private List<UnitModel.Param> SelectRandomParty()
	{
		List<UnitModel.Param> selected = new List<UnitModel.Param>();

		// 選択可能一覧を作成
		List<UnitModel.Param> listUnsed = new List<UnitModel.Param>();
		DeckModel.Param deck = this.m_CurrentDungeonData.GetCurrentDeck();
		List<UnitModel.Param> units = deck.units;

		foreach (var unit in units)
		{
			bool stockThisUnit = false;
			// A unit with no matching stock card counts as not exploring and stays a candidate.
			foreach (var uc in Singleton<GlobalDataManager>.I.m_Player.stockCards)
			{
				if (unit.ucId == uc.ucId)
				{
					stockThisUnit = uc.IsInExplore;
					break;
				}
			}

			// Units over the dungeon's limit or currently exploring are never offered.
			if (!this.m_CurrentDungeonData.IsContinasLimitUnit(unit.ucId) && !stockThisUnit)
			{
				listUnsed.Add(unit);
			}
		}

		System.Random random = new System.Random();
		//リストに詰めるのは4まで
		for (int i = 0; i < 4; i++)
		{
			//１つでも足りない編成の場合は引き返して終了
			if (listUnsed.Count <= 0)
			{
				return selected;
			}

			int index = random.Next(0, listUnsed.Count);
			UnitModel.Param baseUnit = listUnsed[index];

			//ユニットの実体と、カードを同期
			foreach (var uc in Singleton<GlobalDataManager>.I.m_Player.stockCards)
			{
				if (baseUnit.ucId == uc.ucId)
				{
					// The picked unit gets its matching stock card attached before it is returned.
					baseUnit.Card = uc;
					break;
				}
			}

			//確保して取れないようにしておく
			listUnsed.Remove(baseUnit);
			selected.Add(baseUnit);
		}

		return selected;
	}

	/// <summary>
	/// En: Open the refund reward Jp: 引き返し報酬画面を開く.
	/// </summary>
	private void OpenRefundReward()
	{
		// The retire view is kept in m_Retire so Close can destroy it.
		GameObject prefab = GameObject.Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteRetire")) as GameObject;
		prefab.transform.parent = this.transform;
		prefab.transform.localPosition = Vector3.zero;
		prefab.transform.localScale = Vector3.one;

		this.m_Retire = prefab.GetComponent<UI_InfiniteRetire>();
		this.m_Retire.Open("20F", "1F", () =>
			                                    {
			// Closing the retire view reopens the portal with a fresh top request.
			this.StartCoroutine(this.OpenImp(true));
		});
	}

	/// <summary>
	/// En: Call when the result is open Jp: リザルト画面が開いた時に呼ばれる.
	/// </summary>
	public void OnOpenResult()
	{
		m_RootPortal.SetActive(false);
		m_RootTalkList.SetActive(false);

		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0f);
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0f);
	}

	/// <summary>
	/// En: Call when the result is closed Jp: リザルト画面が閉じた時に呼ばれる.
	/// </summary>
	public void OnCloseResult()
	{
		this.m_RootPortal.SetActive(true);
		this.m_RootTalkList.SetActive(false);

		// Close destroys the boss, dialogs, effect and title and unloads resources. Open then
		// rebuilds the screen from the data already held, without a new top request.
		this.Close();
		this.Open(this.OnComplete, false);
	}

	/// <summary>
	/// En: Update the state of the restricted label Jp: 制限ラベルの状態を更新.
	/// </summary>
	protected override void UpdateRestrictLabelState()
	{
		this.m_RestrictToggle.gameObject.SetActive(false);
		// The restrict state is taken from the deck currently selected in the deck UI.
		DeckModel.Param currentDeck = this.m_CurrentDungeonData.decks[this.m_DeckInfoUI.m_CurrentDeckNo];

		bool containsDisableSummonMember = false;
		if (!this.m_CurrentDungeonData.EnableSummon)
		{
			// Charisma-skill members are flagged only when summoning is disabled for this dungeon.
			containsDisableSummonMember = currentDeck.ExistsHandUnit (u => u.Card.HasCharismaSkill);
		}

		this.m_RestrictLabel.enabled = true;
		this.m_RestrictLabel.alpha = 1.0f;
		this.m_RestrictLabel.GetComponent<UIWidgetAnimationHelper>().ResetValue();
		// The warning animation runs only while a disabled-summon member is in the deck. Otherwise
		// the summon label is hidden and reset to alpha 0.
		this.m_RestrictLabel.GetComponent<Animation>().enabled = containsDisableSummonMember;
		this.m_DisableSummon.gameObject.SetActive(containsDisableSummonMember);
		if (!containsDisableSummonMember)
		{
			this.m_DisableSummon.alpha = 0.0f;
			this.m_DisableSummon.GetComponent<UIWidgetAnimationHelper>().ResetValue();
			this.m_DisableSummon.GetComponent<UIWidgetAnimationHelper>().ResetValue();
		}
		this.m_RestrictToggle.enabled = containsDisableSummonMember;
		this.m_RestrictToggle.gameObject.SetActive(true);
	}

	/// <summary>
	/// En: Call when updating the Party status from the unit menu Jp: ユニットメニューから編成状況の更新時に呼ばれる.
	/// </summary>
	protected override void OnUpdateUnitDataFromUnitMenu()
	{
		this.ChangeSpriteBGMode(Mode.Portal);
		this.m_RootPortal.SetActive(true);

		if (this.m_BossModel != null)
		{
			var anim = this.m_BossModel.GetComponentsInChildren<Animation>();
			if (anim != null)
			{
				foreach (var a in anim)
				{
					a.Play("idle");
				}
			}
		}

		// The boss idle restarts before the base handles the unit data update.
		base.OnUpdateUnitDataFromUnitMenu();
	}

	/// <summary>
	/// En: Check is if contain staminaless member in Party Jp: 編成にスタミナゼロのメンバーが含まれていないか確認.
	/// </summary>
	/// <returns>En: Return of check Jp: チェック結果.</returns>
	private bool IsContainsStaminaLessMember()
	{
		DeckModel.Param deck = this.m_CurrentDungeonData.decks[this.m_DeckInfoUI.m_CurrentDeckNo];
		foreach (var unit in deck.units)
		{
			// Units with order -1 are skipped; only the others are checked against the limit.
			if (unit.order != -1)
			{
				if (this.m_CurrentDungeonData.IsContinasLimitUnit(unit.ucId))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// En: Update the button status of dungeon Jp: ダンジョンボタンの状態更新.
	/// </summary>
	private void UpdateDungeonButtonState()
	{
		//「やめる」ボタン更新
		this.UpdateDungeonFinishEnable();

		//「日記」ボタン更新
		this.UpdateDiaryButtonState();

		//「進捗状況」ボタン更新
		this.UpdateProgressButtonState();
	}

	/// <summary>
	/// En: Update the ground exit button status Jp: ダンジョン出発ボタンの状態更新.
	/// </summary>
	private void UpdateDungeonFinishEnable()
	{
		// Whether the button can be pressed comes from enableGiveUp > 0. Whether it is shown comes
		// separately from IsDisplayGiveUp.
		bool enable = this.m_CurrentDungeonData.enableGiveUp > 0;

		this.SetButtonEnable(this.m_DungeonFinishButton, enable);

		//ボタン表示
		this.m_DungeonFinishButton.gameObject.SetActive(this.m_CurrentDungeonData.IsDisplayGiveUp());
	}

	/// <summary>
	/// En: Update the earlier button status Jp: 日記ボタンの状態更新.
	/// </summary>
	private void UpdateDiaryButtonState()
	{
		InfiniteTopModel.InfinitePassedTalkInfo talkInfo = this.m_CurrentDungeonData.passedTalkScriptInfo;
		if (talkInfo != null)
		{
			this.m_DiaryButton.SetActive(true);
			this.m_DiaryButton.transform.localPosition = talkInfo.buttonPos.GetPos;
			string path = talkInfo.GetButtonImagePath();
			if (!string.IsNullOrEmpty(path))
			{
				// The texture is swapped only when a path is given; otherwise the prefab texture
				// stays.
				this.m_DiaryButton.GetComponent<UITexture>().mainTexture = Singleton<ResourceManager>.I.Load(path) as Texture;
			}
		}
		else
		{
			this.m_DiaryButton.SetActive(false);
		}
	}

	/// <summary>
	/// En: Call when open the tree Jp: ツリーを開いた際に呼ばれる.
	/// </summary>
	/// <param name="menu">En: Current unit menu Jp: 現在のユニットメニュー.</param>
	public override void OnOpenTree(UI_UnitMenu menu)
	{
		base.OnOpenTree(menu);

		this.ChangeSpriteBGMode(Mode.UnitEdit);
	}

	/// <summary>
	/// En: Update the status of the progress button Jp: 進捗ボタンの状態更新.
	/// </summary>
	private void UpdateProgressButtonState()
	{
		InfiniteTopModel.InfiniteProgress progress = this.m_CurrentDungeonData.progress;
		if (progress != null)
		{
			this.m_ProgressButton.SetActive(true);
			this.m_ProgressButton.transform.localPosition = progress.buttonPos.GetPos;
			string path = progress.GetButtonImagePath();
			if (!string.IsNullOrEmpty(path))
			{
				this.m_ProgressButton.GetComponent<UITexture>().mainTexture = Singleton<ResourceManager>.I.Load(path) as Texture;
			}
		}
		else
		{
			this.m_ProgressButton.SetActive(false);
		}
	}

	/// <summary>
	/// En: Prepare tutorial button Jp: チュートリアル用のボタン準備.
	/// </summary>
	protected override void SetupTutorialButton()
	{
		this.SetButtonEnable(this.m_FloorInfoButton, false);
		this.SetButtonEnable(this.m_BackButton, false);
		this.SetButtonEnable(this.m_UnitEditButton, false);
		this.SetButtonEnable(this.m_HelpButton, false);
		// The finish button is not re-enabled in OnCompleteTutorial. UpdateDungeonButtonState sets
		// it afterwards from enableGiveUp.
		this.SetButtonEnable(this.m_DungeonFinishButton, false);

		base.SetupTutorialButton();
	}

	/// <summary>
	/// En: Prepare tutorial button in case that tutorial completed Jp: チュートリアル完了時のボタン準備.
	/// </summary>
	protected override void OnCompleteTutorial()
	{
		this.SetButtonEnable(this.m_FloorInfoButton, true);
		this.SetButtonEnable(this.m_BackButton, true);
		this.SetButtonEnable(this.m_UnitEditButton, true);
		this.SetButtonEnable(this.m_HelpButton, true);

		base.OnCompleteTutorial();

		// This runs after the base so the finish, diary and progress buttons are set from current
		// data once the tutorial has ended.
		this.UpdateDungeonButtonState();
	}

	/// <summary>
	/// En: Get list for asset path Jp: アセットパス用のリストを取得.
	/// </summary>
	/// <returns>En: List for asset path Jp: アセットパス用のリスト.</returns>
	protected override List<string> GetAssetPaths()
	{
		// These are the three paths loaded by SetupWarning, StartStepNextFloor and SetupLoading.
		List<string> list = base.GetAssetPaths();

		//エフェクト追加
		list.Add(UI_InfinitePortal.PATH_MONSTER_APPEAR_EFFECT);

		//Warning追加
		list.Add(UI_InfinitePortal.PATH_MONSTER_WARNING_EFFECT);

		//ダンジョンローディング追加
		list.Add(UI_InfinitePortal.PATH_LOADING_DUNGEON);

		return list;
	}

	/// <summary>
	/// En: Request for retire routine Jp: 脱出リクエスト.
	/// </summary>
	/// <returns>En: Transitional destination data Jp: 遷移先データ.</returns>
	private IEnumerator RequestRetireRoutine()
	{
		//リワード情報を送信して生成
		Singleton<GlobalDataManager>.I.m_InfniteTopOption = 1;
		// m_InfniteTopOption is set to 1 before the top request, and OpenFinishConfirm sets the
		// same value before changing scene.
		yield return this.StartCoroutine(this.RequestInfiniteDungeonTopRoutine());

		this.OpenRefundReward();

		this.UpdateDungeonButtonState();
	}

	/// <summary>
	/// En: Status of transition Jp: 遷移先ステータス.
	/// </summary>
	/// <returns>En: Status of transition Jp: 遷移先ステータス.</returns>
	IEnumerator RequestTalkRoutine()
	{
		//既読処理を行う
		InfiniteTalkReadModel.InfiniteTalkReadPostParameter post
			= new InfiniteTalkReadModel.InfiniteTalkReadPostParameter();

		post.scriptCd = this.m_ScriptCd;
		bool finish = false;

		yield return this.StartCoroutine(
			Singleton<NetworkManager>.I.RequestCoroutine<
				InfiniteTalkReadModel.InfiniteTalkReadPostParameter,
				InfiniteTalkReadModel> (
				InfiniteTalkReadModel.URL,
				post,
				(InfiniteTalkReadModel r) =>
				{
					// finish is set only on success, so the wait loop below keeps yielding until a
					// success arrives.
					if(r.error == (int)App.Network.Error.None)
					{
						//報酬情報を表示
		                if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.Menu.AreaTalkReadReward != null)
		                {
			                if (r.result.reward != null && r.result.reward.IsValid)
			                {
			                	Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.SetupReward(r.result.reward, ()=>
			                    {
			                		Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.ResetDelegateFunc();
			                        Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.Close(false);
			                    });
			                }

							// talkScriptInfo is replaced only when OutGameManager is valid and the
							// reward view exists.
							this.m_CurrentDungeonData.talkScriptInfo = r.result.talkScriptInfo;
		                }
						finish = true;
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, r.Error, (Dialog.Result sel) =>
							{
								if (sel == Dialog.Result.Yes)
								{
									// Yes sends the same read request again; No clears the
									// collider and goes to the fatal scene.
									this.StartCoroutine(this.RequestTalkRoutine());
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
					}
				},
				string.Empty));

	    while (!finish)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// En: Send the talk log Jp: 会話ログの送信.
	/// </summary>
	/// <param name="hasSkipped">En: The value that determines whether it is skipped or not Jp: スキップされたかどうか判定値.</param>
	private void SendTalkLog(bool hasSkipped)
	{
		InfiniteTalkReadLogModel.InfiniteTalkReadLogPostParameter param
			= new InfiniteTalkReadLogModel.InfiniteTalkReadLogPostParameter();

		param.scriptCd = this.m_ScriptCd;
		// Sent as 1 when the talk was skipped, 0 otherwise.
		param.skipFlg = hasSkipped ? 1
			: 0;

		// The log response is not read; the talk flow does not wait for it.
		Singleton<NetworkManager>.I.Request<
			InfiniteTalkReadLogModel.InfiniteTalkReadLogPostParameter,
			InfiniteTalkReadLogModel>(
				InfiniteTalkReadLogModel.URL,
				param,
				(InfiniteTalkReadLogModel r) =>
				{
				},
				string.Empty);
	}

	/// <summary>
	/// En: Update the deck request Jp: デッキ更新リクエスト.
	/// </summary>
	/// <param name="units">En: Unit list for update deck Jp: デッキ更新用ユニットリスト.</param>
	/// <param name="onComplete">En: Action of complete Jp: 完了アクション.</param>
	private void RequestDeckUpdate(UnitModel.Param[] units, System.Action<bool> onComplete)
	{
		//リクエスト中は再度リクエストが出せないようフロントコライダーを起動
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		DeckUpdateDeckSendParam param = new DeckUpdateDeckSendParam();
		param.dn = this.m_CurrentDungeonData.currentDeckNo;

		param.SetUeids(units);

		Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, param, delegate(DeckUpdateDeck ret)
		{
			//リクエスト結果表示になるのでオフる
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			switch (ret.Error)
			{
				case App.Network.Error.None:
					// On success the deck is refreshed, and onComplete is left to that refresh.
					this.RequestRefreshDeck(onComplete);
					break;
				case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
					//装備が無い場合はダイアログ
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result s)
					{
						// A missing-equipment error reports failure after OK. The other error path
						// retries or goes fatal without calling onComplete.
						if (onComplete != null)
						{
							onComplete(false);
						}
					});
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
					{
						if (s == Dialog.Result.Yes)
						{
							// A retry resends the same unit list and the same onComplete.
							this.RequestDeckUpdate(units, onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, string.Empty);
	}
}
