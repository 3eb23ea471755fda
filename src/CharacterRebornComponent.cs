/*
 * Counts down a respawn delay for a dead Player on the same GameObject, passes the remaining whole
 * seconds to SetHpTimer, and revives the character when the count reaches zero. The setters store
 * the delay, teleport point and effect ids; StartTimer then enables the component so Update runs,
 * and Update disables it again once the character is alive, an enemy, or the count ends. At zero,
 * in multi-player coop only original characters or the room owner's standalone characters are
 * revived. The Reborn coroutine plays the pre-effect, hides the character for half a second, then
 * revives locally or through a server continue request, and OnReborn finishes with teleport,
 * effect and HP bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラリボーンコンポーネント
/// </summary>
public class CharacterRebornComponent : MonoBehaviour
{
	#region Member
	/// <summary>リボーン</summary>
	public bool IsReborn { get; private set; }
	/// <summary>リボーン待ち状態</summary>
	public bool IsPreReborn { get { return IsReborn == true || this.timer < 1f; } }

	/// <summary>持ち主</summary>
	private Player owner;
	/// <summary>リボーンまでのタイマー</summary>
	private float timer;
	/// <summary>リボーン待機初期化時間</summary>
	private float	initTime = 10;
	/// <summary>リボーン時の疑似テレポート先の情報</summary>
	private RebornPoint rPoint;
	/// <summary>復活時の脱落防止エフェクト</summary>
	private BeforeEffectInfo beforeEffectInfo;
	/// <summary>復活時エフェクト</summary>
	private int	afterEffectId;
	#endregion
	#region User func
	/// <summary>
	/// リボーン待機時間設定（秒）
	/// </summary>
	public void SetTime( float _time )
	{
		// Resetting timer as well as initTime means IsPreReborn (timer < 1) reads false right
		// after a delay of 1 second or more is set.
		this.timer 
		= this.initTime = _time;
	}

	/// <summary>
	/// リボーン時の疑似テレポート先の位置設定
	/// </summary>
	public void SetRebornPoint( Transform _t ) { SetRebornPoint( _t.position, _t.rotation ); }
	public void SetRebornPoint( Vector3 _pos, Quaternion _rot ) { this.rPoint = new RebornPoint( _pos, _rot ); }

	/// <summary>
	/// 復活時の脱落防止エフェクト設定
	/// </summary>
	public void SetBeforeEffectInfo( int _id, float _time ) { this.beforeEffectInfo = new BeforeEffectInfo( _id, _time ); }

	/// <summary>
	/// 復活時エフェクト番号設定
	/// </summary>
	public void SetAfterEffectId( int _id )
	{
		this.afterEffectId = _id;
	}
	#endregion


	/// <summary>
	/// アウェイク
	/// </summary>
	private void Awake()
	{
		// Unity defers Start until the component is first enabled, so owner is looked up at the
		// first StartTimer, before the first Update uses it.
		this.enabled = false;
	}

	/// <summary>
	/// 開始：持ち主の代入
	/// </summary>
	void Start()
	{
		this.owner = this.GetComponent<Player>();
		if( this.owner == null )
		{
			// Removes only this component, not the GameObject.
			Destroy( this );
			return;
		}
	}


	/// <summary>
	/// タイマー作動
	/// </summary>
	public void StartTimer()
	{
		this.IsReborn = false;	// Reset

		this.enabled = true;
		this.timer = this.initTime;
	}


	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// 生存しているならリボーンコンポーネントは逝く
		if( ( owner.IsAlive() && owner.Hp > 0 )  ||  owner.IsEnemy() )	//マルチ対戦相手キャラも加味
		{
			// Ends the countdown and hides the timer display.
			this.enabled = false;
			owner.SetHpTimer( false, 0 );
			return;
		}

		// ステージが再生中ではないならリボーンしない
		if( Singleton<StageManager>.IsValid() == true
		&& Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing )
		{
			//ゲーム以外でリボーンの説明とかを出来るように
			owner.SetHpTimer(false, (int)this.timer);
			// The timer is not reduced here, so the countdown pauses and resumes when the stage
			// returns to Playing.
			return;
		}

		// 復活待機時間減少
		float d = Singleton<TimeManager>.I.DeltaTime3D;
		this.timer -= d;

		// With the default initTime of 10, this holds after about 10 seconds of Playing-state
		// deltas.
		if( this.timer <= 0 )
		{
			this.timer = 0;
			// Stops Update, so each StartTimer leads to at most one revive attempt.
			this.enabled =  false;

			// coop:混在試合でのリボーン：自キャラ,相手キャラ全て
			bool isReborn = true;
			// Outside coop or in single-player coop, isReborn stays true and every owner that
			// reaches here is revived.
			if( Singleton<CoopManager>.IsValid() == true
			&&  Singleton<CoopManager>.I.IsCoop == true && Singleton<CoopManager>.I.IsSinglePlayer() == false )	//　coop時
			{
				// オリジナルキャラor部屋主のスタンドアロンキャラの場合だけ実行
				isReborn =  ( (owner.IsOriginal == true )  ||  ( Singleton<CoopManager>.I.IsRoomOwner() == true && owner.IsStandalone == true ) );	
			}

			if( isReborn == true )
			{
				StartCoroutine( Reborn() );
			}

			else
			{
				// 脱落防止エフェクトは再生
				if( this.beforeEffectInfo != null )
				{
					// The pre-effect still plays for characters this client does not revive.
					owner.PlayEffect( this.beforeEffectInfo.Id, string.Empty, Vector3.zero );
				}

				owner.SetHpTimer( false, 0 );
			}
		}

		else
		{
			// リボーンまでの時間
			owner.SetHpTimer( true, (int)this.timer );
		}
	}

	/// <summary>
	/// キャラクターリボーン処理
	/// </summary>
	private IEnumerator Reborn()
	{
		// Stays true while the revive is in progress; OnReborn sets it back to false.
		this.IsReborn = true;

		// CoopAI判定用
		bool isCoopAI = false;
		if(Singleton<CoopManager>.IsValid() == true
		&& Singleton<CoopManager>.I.IsCoop == true )
		{
			if(Singleton<CoopManager>.I.IsMyChara(owner.PlayerSlotNo) == true) // 自キャラの場合
			{
				// reborn時に表示する必要のあるダイアログを閉じる
				if(Singleton<UIManager>.IsValid() == true
				&& Singleton<UIManager>.I.CommonUI.IsOpenDialog() == true ) {
					Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
				}
				Singleton<CoopManager>.I.CloseCoopDialogs();	// coop専用ダイアログを閉じる
			}

			else
			{
				// True only for the room owner's standalone characters in multi-player coop, which
				// sends them down the local revive branch below.
				isCoopAI =  ((owner.IsStandalone == true )  &&  ( Singleton<CoopManager>.I.IsRoomOwner() == true ))  &&  ( Singleton<CoopManager>.I.IsSinglePlayer() == false );		// 部屋主でスタンドアロン(autoやらAIs)に呼ばれるのはアリ
			}
		}

		// 復活時エフェクト
		if( this.beforeEffectInfo != null )
		{
			owner.PlayEffect( this.beforeEffectInfo.Id, string.Empty, Vector3.zero );
			Singleton<SoundManager>.I.PlaySplitSE( "dl_reborn_action" );

			// 不陰視処理
			owner.SetVisible( false );

			// Without beforeEffectInfo there is no hiding and no wait.
			yield return new WaitForSeconds( 0.5f );
		}

		// 復活時処理
		if( this.owner.IsAlive() == true )
		{
			//　１．既に生存しているので復活アクションのキャンセル
			owner.SetHpTimer(false, 0);
		}
		else if( Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Clear )
		{
			//クリア直後に呼ばれた場合は蘇生を全てキャンセル

			//キャラの不陰視処理
			if(owner != null)
			{
				owner.SetHpTimer(false, 0);
				// Undoes the SetVisible(false) from the pre-effect step.
				owner.SetVisible( true );
			}
		}
		else if( Singleton<CoopManager>.IsValid() == false || Singleton<CoopManager>.I.IsSinglePlayer() == true ||  ( isCoopAI == true )  )
		{				
			//　２．復活処理：Single
			//不陰視処理
			owner.SetVisible( true );

			// 復活処理
			Singleton<StageManager>.I.RevivePlayer( this.owner.PlayerSlotNo, StageManager.ReviveType.QuestSetting, 1, this.afterEffectId, isCoopAI );	//付与する無敵時間と復活時の演出指定可   Tokenは無しで
			OnReborn();
		}
		else
		{
			// 3．復活処理部屋主:coop時呼び出す
			// coopの場合だけ通信を行う
			List<int> requestPlayerNoList = new List<int>();
			requestPlayerNoList.Add( this.owner.PlayerSlotNo );
			// The request covers only this owner's slot.
			QuestActionContinueSendParam sendParam = Singleton<InGameManager>.I.CreateActionContinueSendParam(requestPlayerNoList);
			Singleton<InGameManager>.I.RequestQuestContinueFromAction( requestPlayerNoList, QuestContinueModel.URL_ROD, sendParam, 
				( bool b, List<QuestGenerateModel.UserContinueToken> tokens ) =>
			{
				//キャラの不陰視処理
				owner.SetVisible( true );
				// b reports whether the continue request succeeded; the character is made visible
				// either way.
				if( b == true )
				{
					// トークンの設定
					if( tokens != null )
					{
						// Tokens are stored in CoopManager and also passed on to RevivePlayer.
						Singleton<CoopManager>.I.SetTargetTokens(tokens);
					}
					// 復活処理
					Singleton<StageManager>.I.RevivePlayer( this.owner.PlayerSlotNo , StageManager.ReviveType.QuestSetting, 1, this.afterEffectId ,true ,tokens );
				}
				// Runs even when b is false, so the teleport, effect and IsReborn reset happen
				// without a revive.
				OnReborn();
				return;
			} );
		}
		
	}
	/// <summary>
	/// リボーン完了処理
	/// </summary>
	public void OnReborn()
	{
		// 疑似テレポート処理
		if( this.rPoint != null )
		{
			// The pseudo-teleport is applied after RevivePlayer, so this position and rotation are
			// what remain.
			this.owner.myTransform.position = this.rPoint.Pos;
			this.owner.myTransform.rotation = this.rPoint.Rot;
		}

		// 復活時エフェクト
		if( 0 < this.afterEffectId )	// 0以下は演出無し
		{
			// Ids of 0 or below play no effect.
			owner.PlayEffect( this.afterEffectId, string.Empty, Vector3.zero );
		}

		// HPバー表示
		owner.ShowHpBar( 0.3f );

		// Hides the countdown display now that the revive is done.
		owner.SetHpTimer( false, 0 );
		
		//リボーン(疑似テレポート)のSE再生
		Singleton<SoundManager>.I.PlaySplitSE( "dl_reborn_action" );

		// リボーンフラグ
		this.IsReborn = false;

	}
	/// <summary>
	/// リボーンポイント
	/// </summary>
	private class RebornPoint
	{
		/// <summary>位置</summary>
		public Vector3 Pos;
		/// <summary>回転</summary>
		public Quaternion Rot;

		public RebornPoint( Vector3 _pos, Quaternion _rot )
		{
			Pos = _pos;
			Rot = _rot;
		}
	}
	/// <summary>
	/// 脱落防止エフェクト情報
	/// </summary>
	private class BeforeEffectInfo
	{
		public int Id;
		/// <summary>
		/// Stored, but only Id is read in this class.
		/// </summary>
		public float Time;

		public BeforeEffectInfo( int _id, float _time )
		{
			Id = _id;
			Time = _time;
		}
	}
}
