/*
 * A two-stage floor trap for user-controlled players: the first counted step cracks the floor and
 * the second one breaks through. Trigger callbacks pass each collider through CheckValidUser. The
 * CheckOnUser override counts a new foot only once per continuous stay and reports true from the
 * second foot on. The count goes to UpdateState, whose HALFBREAK and COMPBREAK states write
 * footCount back, pass it to the animator and play the sound effect names read by SetupParamater.
 * In co-op, HandleCoopEvent applies incoming state packets or an integer foot count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PitfallAtTwice : Pitfall
{
	///////////////////////////////////////////////////////////// define

	// 状態ID
	public enum StateID
	{
		INIT = 0,		// 初期化のみ
		HALFBREAK,		// 片足のせ(ハーフブレイク)
		COMPBREAK,		// 両足のせ(グンニャリ落下)
		Max
	}

	/// <summary>
	/// 初期化のみのアイドル状態
	/// </summary>
	public class PitfallAtTwiceStateInit : PlacementObjectStateIdle
	{
		public PitfallAtTwiceStateInit( PitfallAtTwice p ) : base( p ){}
		public override int GetID() { return (int)PitfallAtTwice.StateID.INIT; }
		public override void OnEnter( IState prev_state )
		{
			base.OnEnter( prev_state );
		}
	}

	/// <summary>
	/// 片足が乗った状態
	/// </summary>
	public class PitfallAtTwiceStateHalfBreak : PlacementObjectStateIdle
	{
		public PitfallAtTwiceStateHalfBreak( PitfallAtTwice p ) : base( p ){}
		public override int GetID() { return (int)PitfallAtTwice.StateID.HALFBREAK; }
		public override void OnEnter( IState prev_state )
		{
			base.OnEnter( prev_state );

			PitfallAtTwice owner = this.owner as PitfallAtTwice;

			// Each break state writes footCount itself, so the count stays in step with the state
			// even when the state comes from a co-op packet rather than from CheckOnUser.
			owner.footCount = 1;
			owner.animator.SetInteger( "footCount", owner.footCount );
			Singleton<SoundManager>.I.PlaySE( owner.halfBreakSEName );
		}
	}

	/// <summary>
	/// 両足が乗った状態
	/// </summary>
	public class PitfallAtTwiceStateCompBreak : PlacementObjectStateIdle
	{
		public PitfallAtTwiceStateCompBreak( PitfallAtTwice p ) : base( p ){}
		public override int GetID() { return (int)PitfallAtTwice.StateID.COMPBREAK; }
		public override void OnEnter( IState prev_state )
		{
			base.OnEnter( prev_state );

			PitfallAtTwice owner = this.owner as PitfallAtTwice;

			// With footCount fixed at 2, CheckOnUser's footCount > 1 test answers true from now
			// on, however this state was reached.
			owner.footCount = 2;
			owner.animator.SetInteger( "footCount", owner.footCount );
			Singleton<SoundManager>.I.PlaySE( owner.completelyBreakSEName );
		}
	}

	///////////////////////////////////////////////////////////// delegate

	///////////////////////////////////////////////////////////// const

	///////////////////////////////////////////////////////////// static

	///////////////////////////////////////////////////////////// variable
	/// <summary>
	/// 足場の上に特定のuserが乗っているか
	/// </summary>
	private List<Collider> usersOnMyself = new List<Collider>();

	// 自身の足場へ乗った人数
	private int footCount = 0;
	// 自身へ踏まれた状態フラグ
	private bool stayFlag = false;

	//QuestGenerateModel.Stage.PlacementObject.variable内の変数管理用テーブル
	private Hashtable variableHash = new Hashtable();
	//片足が置いてあるときの足場が割れるSE名
	private string halfBreakSEName = string.Empty;
	//両足が置いてあるときの足場が割れるSE名
	private string completelyBreakSEName = string.Empty;

	///////////////////////////////////////////////////////////// function

	#region MonoBehaviour functions

	/** Constructor */
	public PitfallAtTwice()
	{
	}

	/** Awake */
	protected override void Awake()
	{
		base.Awake();

		doesUpdateNumTrapHitsOnHit = false;

		// 足場に乗っている人の初期化
		usersOnMyself.Clear();

		// animatorを取っておく
		this.animator = this.GetComponent<Animator>();

		// ステートコンテキストの初期化
		this.StateContext = new PitfallAtTwiceStateContext();

		// コープの対応
		if (Singleton<CoopManager>.IsValid() &&
			Singleton<CoopManager>.I.IsCoop == true) {

			// This only runs in a co-op session: the room owner gets ORIGINAL and every other
			// client gets MIRROR. Outside co-op, CoopMode keeps whatever the base class set.
			if (Singleton<CoopManager>.I.IsRoomOwner()) {
				// オブジェクトセットオーナー
				this.CoopMode = StageObject.CoopModeType.ORIGINAL;
			} else {
				// 遊撃
				this.CoopMode = StageObject.CoopModeType.MIRROR;
			}
		}
	}

	/** Start */
	protected override void Start()
	{
		base.Start();

		// 初期化ステートへ移行する
		StateContext.SetState( new PitfallAtTwiceStateInit( this ), false );
	}

	/** 初期データセットアップ */
	public override void SetupQuestData( InGameManager.PlacementObject data )
	{	
		// プレイスメント情報（QuestGenerateModel.Stage.PlacementObjectの親)のベースクラススーパーセットアップ関数
		base.SetupQuestData( data );

		// 詳細の編集情報にダウンキャストする
		InGameManager.PlacementObject placementData = this.baseData as InGameManager.PlacementObject;
		// Without placement data or its generateData, SetupParamater never runs, so both sound
		// effect names keep their initial values.
		if( null == placementData )
		{
			return;
		}
		if( null == placementData.generateData )
		{
			return;
		}

		SetupParamater(placementData.generateData);
		return;
	}

	///////////////////////////////////////////////////////////// OnTriggerイベント関数

	private Player CheckValidUser(Collider collider)
	{
		// レイヤーがPlayerに設定されているか
		if( collider.gameObject.layer != LayerMask.NameToLayer("Player") )
		{
			return null;
		}

		// Past the layer test, the object must carry a Player whose controller is a
		// UserController. Anything else gives null, which every caller treats as a collider to
		// ignore.
		Player l_player = collider.gameObject.GetComponent<Player>();
		if( null == l_player || null == l_player.controller )
		{
			return null;
		}

		// 所属がユーザーか
		UserController l_controller = l_player.controller as UserController;
		if( null == l_controller )
		{
			return null;
		}

		return l_player;
	}

	/// <summary>
	/// 何かが近づいて来た
	/// </summary>
	/// <param name="collider">Collider.</param>
	protected override void OnTriggerEnter( Collider collider )
	{
		// プレイヤーかのチェック
		if( null == CheckValidUser(collider) )
		{
			return;
		}

		// リスト管理してるテーブルをクリアする
		usersOnMyself.Clear();

		// The list is emptied on each valid entry, before the base handler runs, so the same
		// collider can be counted again on this new visit.
		base.OnTriggerEnter(collider);
	}

	/// <summary>
	/// 足場の上にコライダーが乗っかっている
	/// </summary>
	/// <param name="collider">Collider.</param>
	protected override void OnTriggerStay( Collider collider )
	{
		Player l_player = CheckValidUser(collider);
		if( null == l_player )
		{
			return;
		}

		// If a teleporting player is on the list, the list is emptied and stayFlag is reset, so
		// the next stay counts as a fresh foot. While the player is teleporting, the base stay
		// handling is skipped.
		if( l_player.IsTelepo() )
		{
			if( usersOnMyself.Contains( collider ) )
			{
				usersOnMyself.Clear();
				this.stayFlag = false;
			}
		}
		else
		{
			base.OnTriggerStay(collider);
		}
	}

	/// <summary>
	/// コライダーが足場から降りた
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerExit( Collider collider )
	{
		// プレイヤーかのチェック
		if( null == CheckValidUser(collider) )
		{
			return;
		}

		// Leaving clears both guards that CheckOnUser sets, which lets the next step raise
		// footCount again.
		stayFlag = false;
		// リスト管理してるテーブルをクリアする
		usersOnMyself.Clear();
	}

	/// <summary>
	/// 落とし穴発動の条件チェック
	/// </summary>
	/// <param name="collider"></param>
	/// <returns></returns>
	protected override bool CheckOnUser( Collider collider )
	{
		// Once the floor is broken through, every later check reports true without changing the
		// count.
		if( footCount > 1 )
		{
			return true;
		}

		// The stayFlag and the list make one continuous stay count only once. Example: a first
		// step takes footCount from 0 to 1 and returns false. After an exit, a second step takes
		// it to 2 and returns true.
		if( !usersOnMyself.Contains(collider) &&
			false == stayFlag )
		{
			stayFlag = true;
			usersOnMyself.Add(collider);
			++footCount;

			// A mirror only sends its new count to the host and leaves its own state unchanged
			// here. The original applies the count at once through UpdateState.
			if( this.CoopMode == StageObject.CoopModeType.MIRROR )
			{
				// 足場活性をホストへ送信する
				SendFootCountPacket();
			}
			else
			{
				UpdateState();
			}
		}

		return ( footCount > 1 );
	}

	/** コープの受け取り */
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		// 状態変更の同期
		PACKET_TYPE packetType = model.packet_type;
		switch(packetType)
		{
			case PACKET_TYPE.PITFALL_AT_TWICE_HALFBREAK:
			{
				Coop_Model_PitfallAtTwiceHalfBreak pitfallAtTwiceHalfBreak = model as Coop_Model_PitfallAtTwiceHalfBreak;
				IState state = pitfallAtTwiceHalfBreak.ToState();
				this.StateContext.SetState( state, false );
			}
			break;

			case PACKET_TYPE.PITFALL_AT_TWICE_COMPBREAK:
			{
				Coop_Model_PitfallAtTwiceCompBreak pitfallAtTwiceCompBreak = model as Coop_Model_PitfallAtTwiceCompBreak;
				IState state = pitfallAtTwiceCompBreak.ToState();
				this.StateContext.SetState( state, false );
			}
			break;

			case PACKET_TYPE.INTEGER:
			{
				// An INTEGER packet carries a count like the one SendFootCountPacket sends. The
				// count replaces footCount, and UpdateState picks the matching state.
				Coop_Model_Integer footCountInteger = model as Coop_Model_Integer;
				footCount = footCountInteger.IntegerValue;
				UpdateState();
			}
			break;

			default:
				return base.HandleCoopEvent(model);
		}

		return true;
	}

	/** 足場の活性タイミングをホストへ送信する */
	void SendFootCountPacket()
	{
		Coop_Model_Integer integer = new Coop_Model_Integer();
		integer.IntegerValue = footCount;
		integer.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Integer>(integer, true);
	}

	/// <summary>
	/// variableをパースして、生成物に情報を格納する
	/// </summary>
	/// <param name="obj"></param>
	public void SetupParamater( QuestGenerateModel.Stage.PlacementObject objData )
	{
		if( objData != null )
		{
			//区切り記号毎に変数展開していく　「|」を区切りにしている
			string variable = objData.variable;
			if( !string.IsNullOrEmpty( variable ) )
			{
				// The expected format is key:value pairs joined by '|'. A piece without exactly
				// one colon is skipped, and a repeated key keeps its last value. Example:
				// halfbreakse:se_a|completelybreakse:se_b sets both names.
				string[] paramInfo = variable.Split( '|' );		//各引数情報の種別に分解する
				foreach( string info in paramInfo )
				{
					string[] splitted = info.Split( ':' );	//パラメータを分解する
					if( splitted.Length == 2 )		//分類→パラメータと2行ある
					{
						//すでにキーがあったら挿入済み
						if( variableHash.ContainsKey( splitted[0] ) )
						{
							variableHash[ splitted[0] ] = splitted[ 1 ];
						}
						//まだキーが挿入されていない場合は挿入
						else
						{
							variableHash.Add( splitted[ 0 ], splitted[ 1 ] );
						}
					}
				}
			}
		}

		//SE名の文字データをクラスメンバー変数に入れる。SEのパラメータがなかった場合は、デフォルトの値を入れる。
		if( variableHash.ContainsKey( "halfbreakse" ) )
		{
			// variableHash is never cleared, so keys from an earlier call still apply. A missing
			// key falls back to the default name.
			halfBreakSEName = (string)variableHash[ "halfbreakse" ];
		}
		else
		{
			halfBreakSEName = "pitfall";
		}

		if( variableHash.ContainsKey( "completelybreakse" ) )
		{
			completelyBreakSEName = (string)variableHash[ "completelybreakse" ];
		}
		else
		{
			completelyBreakSEName = "pitfall_falling";
		}

	}

	#endregion

	#region ステートに関する関数

	/// <summary>
	/// A footCount of 1 gives HALFBREAK and anything above 1 gives COMPBREAK. Zero or less leaves
	/// the current state as it is.
	/// </summary>
	void UpdateState()
	{
		// 1足
		if( footCount == 1 )
		{
			// 状態変更
			StateContext.SetState( new PitfallAtTwiceStateHalfBreak( this ), true );
		}
		// 2足
		else if( footCount > 1 )
		{
			// 状態変更
			StateContext.SetState( new PitfallAtTwiceStateCompBreak( this ), true );
		}
	}
	#endregion
}
