/*
 * Plays a chain of level-up presentations, one per Info in the list. Open hides both panels,
 * stores the final callback and starts Open_Impl_Reopen. That coroutine first loads the effect
 * sounds. For each entry it then prepares the reward visual, animates the performance panel
 * through every LevelUpAnimation step, and shows the reward dialog until OnClickOK is pressed.
 * closeAction links the button to the coroutine and is non-null only while a reward dialog waits
 * for input. LoadedRewardModelObject and LoadedRewardModelObjectSub hold the current entry's
 * models and are destroyed before the next entry starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//シュタ玉レベルアップダイアログ用

public class UI_AreaShiratamaLevelUpDialog : MonoBehaviour
{
	/// <summary>
	/// シュタ玉レベルアップダイアログ用の情報
	/// </summary>
	public class Info
	{
		/// <summary>
		/// レベルアップパネル情報
		/// </summary>
		public List<LevelUpAnimation> Animations = new List<LevelUpAnimation>();
		
		/// <summary>
		/// 全部クリア済み用のレベルアップダイアログ
		/// </summary>
		public RewardDialog Dialog = new RewardDialog();
		
		/// <summary>
		/// レベルアップパネルアニメーション用情報
		/// </summary>
		public class LevelUpAnimation
		{
			/// <summary>
			/// 真・を含むレベル表示
			/// </summary>
			public int Lv;
			
			/// <summary>
			/// レベルMAXになったかどうか
			/// </summary>
			public bool IsLvEndMax;
			
			/// <summary>
			/// 現在貯まっているポイント
			/// </summary>
			public int PointNow;
			
			/// <summary>
			/// 最大貯められるポイント
			/// </summary>
			public int PointMax;
			
			/// <summary>
			/// ゲージアニメーション用開始時パーセンテージ
			/// </summary>
			public float ProgressStart;
			
			/// <summary>
			/// ゲージアニメーション用終了時パーセンテージ
			/// </summary>
			public float ProgressEnd;
		}
		
		/// <summary>
		/// The reward type picks the switch case in Open_Impl_Reopen. Level and IsLvEndMax pick the
		/// dialog title and the jingle.
		/// </summary>
		public class RewardDialog
		{
			/// <summary>
			/// 真・を含むレベル表示
			/// </summary>
			public int Level;
			
			/// <summary>
			/// レベルMAXになったかどうか
			/// </summary>
			public bool IsLvEndMax;
			
			/// <summary>
			/// 報酬情報
			/// </summary>
			public EventLevelUpBonusReward reward;
			
		}
	}
	
	#region variable
	/// <summary>
	/// レンダリング用モデルのレイヤー名
	/// </summary>
	private const string REWARD_MODEL_LAYER = "WCAT_UI (3D)";
	
	/// <summary>
	/// 報酬表示時用のモデルスケール係数
	/// </summary>
	private const float REWARD_BASE_SCALE = 700f;
	
	/// <summary>
	/// 報酬アイテム表示台
	/// </summary>
	[SerializeField]
	private GameObject ModelPlaceRotateObject;
	
	/// <summary>
	/// 報酬アイテム表示台の子
	/// </summary>
	[SerializeField]
	private GameObject ModelPlaceRotateBase;

	/// <summary>
	/// モデル表示用のカメラ
	/// </summary>
	[SerializeField]
	private Camera ModelCamera;
	
	/// <summary>
	/// モデル差し込み用子
	/// </summary>
	[SerializeField]
	private GameObject LoadedRewardModelObject;
	
	/// <summary>
	/// サブモデル関連
	/// </summary>
	private GameObject LoadedRewardModelObjectSub;
	
	/// <summary>
	/// パフォーマンスパネルのアニメーション役
	/// </summary>
	[System.Serializable]
	public class PerformancePanel
	{
		public GameObject	basePanel;
		public UISlider		progressBar;
		public UISprite		progressBarForeground;
		public UISprite		progressBarBackground;
		public UILabel		labelExp;
		public UISprite		imgStar;
		public UISprite		imgStarMax;
		
		
		public GameObject LevelText;
		public UISprite LevelText_Lv;
		public GameObject LevelText_Numbers1_Root;
		public GameObject LevelText_Numbers2_Root;
		/// <summary>
		/// setupLvText indexes both arrays by the digits 0 to 9, so each needs at least ten
		/// sprites.
		/// </summary>
		public UISprite[] LevelText_Numbers1;
		public UISprite[] LevelText_Numbers2;
		public GameObject LevelMax;
		/// <summary>
		/// Before each step plays state "In", its controller is swapped between animationLevelup
		/// and animationLeveMax.
		/// </summary>
		public Animator		animation;
		public RuntimeAnimatorController		animationLevelup;
		public RuntimeAnimatorController		animationLeveMax;
		/// <summary>
		/// Their local positions are copied onto LevelText for one-digit and two-digit levels
		/// respectively.
		/// </summary>
		public GameObject	PositionLevelText1;
		public GameObject	PositionLevelText2;
		
		/// <summary>
		/// Only the last step of an entry shows one effect. EffectLevel1 is for level 3 or below,
		/// EffectLevel2 for higher levels, and EffectLevelMAX at max.
		/// </summary>
		public GameObject	EffectLevel1;
		public GameObject	EffectLevel2;
		public GameObject	EffectLevelMAX;
		
		
	}
	
	/// <summary>
	/// メッセージパネルのアニメーション役
	/// </summary>
	[System.Serializable]
	public class DialogPanel
	{
		public GameObject	basePanel;
		public UISprite		imgBackground;
		/// <summary>
		/// Enabled only for Item rewards whose texture loaded; the Crystal and Weapon cases hide
		/// it.
		/// </summary>
		public UITexture    rewardTexture;
		public UILabel		labelTitle;
		public UILabel		labelDetail;
	}
	
	/// <summary>
	/// パフォーマンスパネル
	/// </summary>
	public PerformancePanel performancePanel = new PerformancePanel();
	
	/// <summary>
	/// クリアダイアログ
	/// </summary>
	public DialogPanel dialogPanel = new DialogPanel();
	
	/// <summary>
	/// An empty sound name or JINGLE.None skips that sound. Effect1 to Effect3 are also the preload
	/// list, so clearing a name removes it from both loading and playback.
	/// </summary>
	class DialogSEInfo
	{
		public string Open = "area_score_result_bonus";
		public string Effect1 = "se_as_1811b_c_01";
		public string Effect2 = "se_as_1811b_c_02";
		public string Effect3 = "se_as_1811b_c_03";
		public SoundManager.JINGLE JingleDialog1 = SoundManager.JINGLE.Result_itemget;
		public SoundManager.JINGLE JingleDialog2 = SoundManager.JINGLE.Result_itemget;
		public SoundManager.JINGLE JingleDialog3 = SoundManager.JINGLE.Result_itemget;
	}
	DialogSEInfo dialogse = new DialogSEInfo();

	
	/// <summary>
	/// クローズ時のアクション
	/// </summary>
	System.Action dialogCloseAction = null;
	
	/// <summary>
	/// ボタンを押したら閉じるためのアクション
	/// </summary>
	System.Action closeAction = null;
	
	#endregion
	
	#region method
	
	
	/// <summary>
	/// ダイアログ起動
	/// </summary>
	/// <param name = "infoList">情報すべて</param>
	/// <param name = "close">全部見終わったときのアクション</param>
	public void Open(List<Info> infoList, Action close)
	{
		
		// クローズアクション設定
		dialogCloseAction = close;
		
		// 閉じる時のアクションを初期化
		closeAction = null;
		
		// エリア閉じる
		performancePanel.basePanel.SetActive(false);
		
		dialogPanel.basePanel.SetActive(false);
		
		// 表示構築
		StartCoroutine(Open_Impl_Reopen(infoList));
	}
	
	/// <summary>
	/// Waits at four points per entry: the item texture load, the 0.5 second pause and gauge fill
	/// per step, the 2 second hold, and the OK button.
	/// </summary>
	IEnumerator Open_Impl_Reopen(List<Info> infoList)
	{
		// SE
		List<string> dowloadSEPath = new List<string>();
		// Only non-empty effect names are queued for loading.
		if ( !string.IsNullOrEmpty(dialogse.Effect1) ) {
			dowloadSEPath.Add( AssetModel.Sound.GetAssetPath(dialogse.Effect1) );
		}
		if ( !string.IsNullOrEmpty(dialogse.Effect2) ) {
			dowloadSEPath.Add( AssetModel.Sound.GetAssetPath(dialogse.Effect2) );
		}
		if ( !string.IsNullOrEmpty(dialogse.Effect3) ) {
			dowloadSEPath.Add( AssetModel.Sound.GetAssetPath(dialogse.Effect3) );
		}
		// The per-entry loop does not begin until this sound load finishes.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(dowloadSEPath, this, (Action<AssetsModel>)null, true, false, true, false));
		
		// 情報ごとにアニメーションさせるループ
		for(int i = 0; i < infoList.Count; ++i)
		{
			// Resets panels and effects so nothing left over from the previous entry shows.
			performancePanel.basePanel.SetActive(false);
			
			dialogPanel.basePanel.SetActive(false);
			
			performancePanel.EffectLevel1.SetActive(false);
			performancePanel.EffectLevel2.SetActive(false);
			performancePanel.EffectLevelMAX.SetActive(false);

			Info info = infoList[i];

			string rewardItemName = string.Empty;
			int    rewardItemNum  = 0;

			// Clears the 10 degree tilt that a Crystal entry applies, because the Weapon callback
			// does not set this rotation itself.
			ModelPlaceRotateBase.transform.localRotation = Quaternion.identity;

			// 報酬内容によってモデル表示を行う
			switch(info.Dialog.reward.GetRewardType())
			{
			// The load is started without waiting, and the loop carries on. The callback leaves
			// the model inactive, so it appears only when the dialog phase activates it.
			case EventLevelUpBonusReward.RewardType.Crystal:
				dialogPanel.rewardTexture.enabled = false;
				rewardItemName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL);
				rewardItemNum = info.Dialog.reward.getCrystal;
				StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("Shop/Prefabs/crystal.prefab", this, delegate(AssetModel asset){
					UnityEngine.Object asset_obj = asset.asset;
					if( asset_obj == null )
					{
						return;
					}
					this.LoadedRewardModelObject = UnityEngine.Object.Instantiate(asset_obj) as GameObject;
					this.LoadedRewardModelObject.transform.parent = this.ModelPlaceRotateObject.transform;
					this.LoadedRewardModelObject.transform.localPosition = Vector3.zero;
					this.LoadedRewardModelObject.transform.localRotation = Quaternion.identity;
			
					this.ModelPlaceRotateBase.transform.localRotation = Quaternion.Euler(10f, 0f, 0f);
			
					// Crystal uses one uniform scale, while weapons take per-type tables.
					this.LoadedRewardModelObject.transform.localScale = Vector3.one * REWARD_BASE_SCALE;
								
					// 拡大前提条件としてあらかじめ非アクティブ化しておく
					this.LoadedRewardModelObject.SetActive(false);
					Util.SetLayerInChildren(this.LoadedRewardModelObject.transform, REWARD_MODEL_LAYER);
			

				}, true, false, true, false));
				break;
			// Only the first weapon is shown, and its count is always 1.
			case EventLevelUpBonusReward.RewardType.Weapon:
				dialogPanel.rewardTexture.enabled = false;
				rewardItemName = info.Dialog.reward.getWeapons[0].name;
				rewardItemNum = 1;
				int wId = info.Dialog.reward.getWeapons[0].wId;
				// Integer division gives the type, and the tables are read at weaponType - 1. For
				// example, wId 70012 gives 7, reads index 6 and also loads the sub model.
				int weaponType = wId / 10000;
				string pathMain = WeaponModel.GetModelPath(wId, false);
				string pathSub = string.Empty;
				List<string> paths = new List<string>(2);
				paths.Add(pathMain);
				// The sub path goes into the same batch, so one callback sees both results.
				if( weaponType == 7 )
				{
					pathSub = WeaponModel.GetModelPath(wId, true);
					paths.Add(pathSub);
				}

				StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel assets){
					// Results are keyed by the exact path strings put into the list.
					UnityEngine.Object asset_obj = assets.results[pathMain].asset;
					if( asset_obj == null )
					{
						return;
					}
					this.LoadedRewardModelObject = UnityEngine.Object.Instantiate(asset_obj) as GameObject;
					this.LoadedRewardModelObject.transform.parent = this.ModelPlaceRotateObject.transform;
					this.LoadedRewardModelObject.transform.localPosition = DataTableList.CommonWeaponDataTables.WeaponPositionTable[weaponType - 1];
					this.LoadedRewardModelObject.transform.localScale = DataTableList.CommonWeaponDataTables.WeaponScaleTable[weaponType - 1];
					this.LoadedRewardModelObject.transform.localRotation = DataTableList.CommonWeaponDataTables.WeaponRotationTable[weaponType - 1];
					Util.SetLayerInChildren(this.LoadedRewardModelObject.transform, REWARD_MODEL_LAYER);
					this.LoadedRewardModelObject.SetActive(false);
					
					// Without a sub path, only the main model is created.
					if( string.IsNullOrEmpty(pathSub) ) return;
					
					asset_obj = assets.results[pathSub].asset;
					if( asset_obj == null )
					{
						return;
					}
					this.LoadedRewardModelObjectSub = UnityEngine.Object.Instantiate(asset_obj) as GameObject;
					this.LoadedRewardModelObjectSub.transform.parent = this.ModelPlaceRotateObject.transform;
					// The sub model uses fixed placement values instead of the per-type tables.
					this.LoadedRewardModelObjectSub.transform.localPosition = new Vector3(140f, 220f, 40f);
					this.LoadedRewardModelObjectSub.transform.localScale = new Vector3(1000f, 1000f, 1000f);
					this.LoadedRewardModelObjectSub.transform.localRotation =Quaternion.AngleAxis(-90f, Vector3.right) *Quaternion.AngleAxis(42f, Vector3.up);
					Util.SetLayerInChildren(this.LoadedRewardModelObjectSub.transform, REWARD_MODEL_LAYER);
					this.LoadedRewardModelObjectSub.SetActive(false);
					
				}, true, false, true, false));
				break;
			// Only the first item is shown. Unlike the model cases, this case yields, so the loop
			// waits for the texture before building the text.
			case EventLevelUpBonusReward.RewardType.Item:	
				Texture2D texture = null;
				string texturePath = ItemModel.GetLargeImagePath(info.Dialog.reward.getItems[0].iId);
				rewardItemName = info.Dialog.reward.getItems[0].name;
				rewardItemNum = info.Dialog.reward.getItems[0].num;
				// An empty path skips loading, so texture stays null and the widget is hidden.
				if(!string.IsNullOrEmpty(texturePath)){
					AssetModel assetModel = null;
					yield return Singleton<ResourceManager>.I.StartCoroutine(
						Singleton<ResourceManager>.I.LoadAsync(texturePath, this, delegate(AssetModel model) {
							assetModel = model;
						} , true, false, true, false)
					);
					if (assetModel != null) {
						texture = assetModel.asset as Texture2D;
					}
				}
				
				if(texture != null)
				{
					dialogPanel.rewardTexture.enabled = true;
					dialogPanel.rewardTexture.autoResizeBoxCollider = true;
					dialogPanel.rewardTexture.mainTexture = texture;
					// The texture is sized to its native dimensions with no cap.
					dialogPanel.rewardTexture.width = texture.width;
					dialogPanel.rewardTexture.height = texture.height;
				}else{
					dialogPanel.rewardTexture.enabled = false;
				}
				break;
			}

			// メッセージ表示
			if(info.Dialog.IsLvEndMax)
			{
				// The title uses Dialog.Level or the max message, and not the animation steps.
				dialogPanel.labelTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHIRATAMA_LEVEL_LABEL_MAX);
			}
			else
			{
				dialogPanel.labelTitle.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHIRATAMA_LEVEL_LABEL), info.Dialog.Level);
			}

			// The count is getCrystal for crystals, 1 for weapons and num for items. A reward type
			// outside these cases leaves an empty name and 0.
			dialogPanel.labelDetail.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHIRATAMA_REWARD_MSG), rewardItemName, rewardItemNum);
			
			// Animationパネルの準備
			performancePanel.EffectLevel1.SetActive(false);
			performancePanel.EffectLevel2.SetActive(false);
			performancePanel.EffectLevelMAX.SetActive(false);
			// The performance panel shows first, and the dialog panel stays hidden until every
			// step has played.
			performancePanel.basePanel.SetActive(true);
			dialogPanel.basePanel.SetActive(false);
			performancePanel.imgStarMax.gameObject.SetActive(true);
			performancePanel.imgStar.gameObject.SetActive(true);
			
			// エリアアニメーション実施
			for(int j = 0; j < info.Animations.Count; ++j)
			{
				// Each step sets the labels and the starting gauge, plays "In", waits, then fills
				// the gauge unless it is a max step.
				Info.LevelUpAnimation animationInfo = info.Animations[j];
				
				// A max step shows a full gauge and the max label, and later skips the fill loop.
				if(animationInfo.IsLvEndMax)
				{
					performancePanel.imgStarMax.enabled = true;
					performancePanel.imgStar.enabled = false;
					performancePanel.LevelMax.SetActive(true);
					performancePanel.LevelText.SetActive(false);
					performancePanel.labelExp.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHIRATAMA_LABEL_EXP_MAX);
					performancePanel.progressBar.value = 1f;
				}
				else
				{
					performancePanel.imgStarMax.enabled = false;
					performancePanel.imgStar.enabled = true;
					performancePanel.LevelMax.SetActive(false);
					performancePanel.LevelText.SetActive(true);
					// Called with false in this branch, so only its digit layout runs.
					setupLvText(animationInfo.Lv,animationInfo.IsLvEndMax);
					performancePanel.labelExp.text = animationInfo.PointNow.ToString() + "/" + animationInfo.PointMax.ToString();
					performancePanel.progressBar.enabled = true;
					performancePanel.progressBar.value = animationInfo.ProgressStart;
				}

				// The foreground is hidden only when the value is exactly 0.
				if(performancePanel.progressBar.value == 0){

					performancePanel.progressBarForeground.enabled = false;
				}else{
					performancePanel.progressBarForeground.enabled = true;
				}

				// start Performance
				if(animationInfo.IsLvEndMax)
				{
					performancePanel.animation.runtimeAnimatorController = performancePanel.animationLeveMax;
				}
				else
				{
					performancePanel.animation.runtimeAnimatorController = performancePanel.animationLevelup;
				}
				// Restarts the "In" state on layer 0 from time 0, even if it played in the
				// previous step.
				performancePanel.animation.Play("In", 0, 0);
				
				// Only the last step plays the level-based effect sound and visual; earlier steps
				// play the Open sound. With three steps, j = 0 and 1 play Open and j = 2 plays the
				// effect.
				if ( j >= info.Animations.Count-1 ) {
					// 最後はここでまとめて SE を鳴らす
					playSEEffect(animationInfo.Lv, animationInfo.IsLvEndMax);
					playEffect(animationInfo.Lv, animationInfo.IsLvEndMax);
				} else {
					playSEOpen();
				}
				
				yield return new WaitForSeconds(0.5f);
				
				// ゲージを待機する
				if(!animationInfo.IsLvEndMax){
					// The gauge rises at 0.5 per second, so 0.2 to 0.8 takes about 1.2 seconds. It
					// stops at ProgressEnd or 1, whichever comes first, and the last frame can
					// pass ProgressEnd slightly.
					while(true)
					{
						if(performancePanel.progressBar.value >= 1 || performancePanel.progressBar.value >= animationInfo.ProgressEnd)
						{
							break;
						}else{
							performancePanel.progressBar.value += Time.deltaTime *0.5f;
							if(performancePanel.progressBar.value == 0){
								
								performancePanel.progressBarForeground.enabled = false;
							}else{
								performancePanel.progressBarForeground.enabled = true;
							}
						}
						yield return null;
					}
				}
			}
			
			// 終了まで待つ
			yield return new WaitForSeconds(2f);
			
			// Touchしたらおわるー
			bool buttonClose = false;
			// The lambda captures the local buttonClose, and OnClickOK flips it through
			// closeAction.
			closeAction = ()=> { buttonClose = true; };  // ボタンで閉じる
			
			// エリア閉じる
			performancePanel.basePanel.SetActive(false);
			
			// The dialog replaces the performance panel. The models, kept inactive until now, are
			// shown next.
			dialogPanel.basePanel.SetActive(true);

			// モデル表示
			if( LoadedRewardModelObject != null ) LoadedRewardModelObject.SetActive(true);
			if( LoadedRewardModelObjectSub != null ) LoadedRewardModelObjectSub.SetActive(true);

			// The jingle is chosen from Dialog.Level and IsLvEndMax, using the same thresholds as
			// the effects.
			playSEDialog(info.Dialog.Level, info.Dialog.IsLvEndMax);
			
			// 操作を待つ
			while(!buttonClose)
			{
				// モデルのループ回転
				if( LoadedRewardModelObject != null )
				{
					// The rotating parent holds both models, so the sub model turns with the main
					// one. The rotation is 40 degrees per unit of TimeManager's DeltaTime3D.
					ModelPlaceRotateObject.transform.Rotate(0, 40.0f * Singleton<TimeManager>.I.DeltaTime3D, 0);
				}
				yield return null;
			}
			
			// モデル破棄
			if( LoadedRewardModelObject != null )
			{
				// The models are destroyed and the fields nulled, so the next entry's null checks
				// start fresh.
				this.LoadedRewardModelObject.SetActive(false);
				UnityEngine.Object.Destroy(LoadedRewardModelObject.gameObject);
				LoadedRewardModelObject = null;
			}
			if( LoadedRewardModelObjectSub != null )
			{
				this.LoadedRewardModelObjectSub.SetActive(false);
				UnityEngine.Object.Destroy(LoadedRewardModelObjectSub.gameObject);
				LoadedRewardModelObjectSub = null;
			}
			
			
			// アクションを初期化
			closeAction = null;
		}
		
		// クローズアクションがあったら呼ぶ
		if(dialogCloseAction != null)
		{
			// Cleared after the call, so it runs at most once per Open. An empty infoList reaches
			// it right after the sound load.
			dialogCloseAction();
			dialogCloseAction = null;
		}
	}


	/// <summary>
	/// Plays the sound for a step that is not the last one.
	/// </summary>
	void playSEOpen() {
		if ( !string.IsNullOrEmpty(dialogse.Open) ) {
			Singleton<SoundManager>.I.PlaySplitSE(dialogse.Open, false, 0f, false, false, -1f);
		}
	}
	/// <summary>
	/// Max always picks Effect3 whatever lv is. Otherwise lv 2 picks Effect1 and lv 5 picks
	/// Effect2.
	/// </summary>
	void playSEEffect(int lv, bool isLevelMax) {
		if( isLevelMax ) {
			if ( !string.IsNullOrEmpty(dialogse.Effect3) ) {
				Singleton<SoundManager>.I.PlaySplitSE(dialogse.Effect3, false, 0f, false, false, -1f);
			}
		} else if (lv <= 3 ) {
			if ( !string.IsNullOrEmpty(dialogse.Effect1) ) {
				Singleton<SoundManager>.I.PlaySplitSE(dialogse.Effect1, false, 0f, false, false, -1f);
			}
		} else {
			if ( !string.IsNullOrEmpty(dialogse.Effect2) ) {
				Singleton<SoundManager>.I.PlaySplitSE(dialogse.Effect2, false, 0f, false, false, -1f);
			}
		} 
	}
	/// <summary>
	/// All three jingles default to the same value, so the branches differ only if DialogSEInfo is
	/// changed.
	/// </summary>
	void playSEDialog(int lv, bool isLevelMax) {
		if( isLevelMax ) {
			if ( dialogse.JingleDialog3 != SoundManager.JINGLE.None ) {
				Singleton<SoundManager>.I.Play(dialogse.JingleDialog3, false);
			}
		} else if( lv <= 3 ) {
			if ( dialogse.JingleDialog1 != SoundManager.JINGLE.None ) {
				Singleton<SoundManager>.I.Play(dialogse.JingleDialog1, false);
			}
		} else {
			if ( dialogse.JingleDialog2 != SoundManager.JINGLE.None ) {
				Singleton<SoundManager>.I.Play(dialogse.JingleDialog2, false);
			}
		}
	}
	/// <summary>
	/// Shows one of the three effect objects using the same level thresholds as the sounds.
	/// </summary>
	void playEffect(int lv, bool isLevelMax) {
		GameObject go = null;
		if( isLevelMax ) {
			go = performancePanel.EffectLevelMAX;
		} else if(lv <= 3 ) {
			go = performancePanel.EffectLevel1;
		} else {
			go = performancePanel.EffectLevel2;
		}
		if(go != null)
		{
			// The layer is looked up by name and applied to every child before activation.
			Util.SetLayerInChildren(go.transform, LayerMask.NameToLayer("3DEffectFront"));
			go.SetActive(true);
		}
	}
	
	
	/// <summary>
	/// レベル数字表示の調整を行う
	/// </summary>
	void setupLvText(int lv,bool ismax)
	{
		// 今回追加ぶん
		if(ismax)
		{
			// Shows the max marker instead of the digits.
			performancePanel.LevelText.SetActive(false);
			performancePanel.LevelMax.SetActive(true);
		}
		else
		{
			performancePanel.LevelText.SetActive(true);
			performancePanel.LevelMax.SetActive(false);
			performancePanel.LevelText_Lv.enabled = true;
			// A one-digit level shows only Numbers1[lv]; for example, 7 enables Numbers1[7].
			if(lv >= 0 && lv < 10)
			{
				performancePanel.LevelText_Numbers1_Root.SetActive(true);
				performancePanel.LevelText_Numbers2_Root.SetActive(false);
				for(int i = 0; i < 10; ++i)
				{
					// Every sprite in both arrays is disabled on each pass, so digits from an
					// earlier step do not linger.
					performancePanel.LevelText_Numbers1[i].enabled = false;
					performancePanel.LevelText_Numbers2[i].enabled = false;
					if(i == lv)
					{
						performancePanel.LevelText_Numbers1[i].gameObject.SetActive(true);
						performancePanel.LevelText_Numbers1[i].enabled = true;
					}
				}
				performancePanel.LevelText.transform.localPosition = performancePanel.PositionLevelText1.transform.localPosition;
			}
			else if(lv >= 10 && lv < 100)
			{
				performancePanel.LevelText_Numbers1_Root.SetActive(true);
				performancePanel.LevelText_Numbers2_Root.SetActive(true);
				for(int i = 0; i < 10; ++i){
					performancePanel.LevelText_Numbers1[i].enabled = false;
					performancePanel.LevelText_Numbers2[i].enabled = false;
					// For 47, Numbers1[4] and Numbers2[7] are enabled, and the text moves to
					// PositionLevelText2.
					if(lv / 10 == i)
					{
						performancePanel.LevelText_Numbers1[i].gameObject.SetActive(true);
						performancePanel.LevelText_Numbers1[i].enabled = true;
					}
					if(lv % 10 == i)
					{
						performancePanel.LevelText_Numbers2[i].gameObject.SetActive(true);
						performancePanel.LevelText_Numbers2[i].enabled = true;
					}
				}
				performancePanel.LevelText.transform.localPosition = performancePanel.PositionLevelText2.transform.localPosition;
			}
			else
			{
				// A negative level or one of 100 and above hides the level text entirely.
				performancePanel.LevelText.SetActive(false);
				return;
			}
		}
	}
	
	/// <summary>
	/// OKを選択したときの動作
	/// </summary>
	public void OnClickOK()
	{
		// クローズアクションがあるならアクションを実行
		if(closeAction != null)
		{
			// Does nothing unless a reward dialog is waiting, because closeAction is null at all
			// other times.
			closeAction();
		}
	}
	
	#endregion
}
