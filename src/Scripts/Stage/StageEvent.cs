/*
 * Turns trigger contacts on a stage object into stage events. OnTriggerEnter first checks that the
 * stage is playing. It then uses the event ID to choose which colliders count, sorts the collider
 * into target, player or boss enemy, and calls TouchCharacter. TouchCharacter reports to
 * StageManager and sets IsTouchTrigger, which stays set until the next LateUpdate clears it. On a
 * co-op client that is not the room owner, the touching character's position is also broadcast, at
 * most once per event object. An eventID of -1 means no event, so the object is not registered and
 * reports no touches.
 */
using UnityEngine;

/// <summary>
/// ステージイベント
/// </summary>
public class StageEvent : StageObject
{
	// タッチしたキャラの種類
	public enum TouchCharacterType
	{
		None = 0,	// 無し
		Player,		// プレイヤー
		Enemy,		// 敵
		Target,		// 主人公
		
		Max,
	};

	/// <summary>
	/// Reserved IDs that select the touch rules in OnTriggerEnter. Any other ID that is not -1,
	/// including the two point IDs above, falls to the last branch, where a player touch triggers
	/// the event and a player attack collider calls OnDamaged.
	/// </summary>
	public const int RebornPointEventId = 9994; //リスポーン地点
	public const int EnemyMoveTargetEventId = 9995; //敵が近づきに行くポイント
	public const int TargetTouchEventId = 9996; //主人公限定 
	public const int CharacterTouchEventId = 9997; //characterのみ反応(主人公or敵or味方)
	public const int EnemyTouchEventId = 9998; //敵のみ反応
	public const int PlayerTouchEventId = 9999; //プレイヤー or 敵 or 物体

	/// <summary>
	/// Serializable snapshot of an event's name, ID and transform. SetParam copies world position
	/// and rotation but local scale, so the stored scale equals the world scale only when no parent
	/// is scaled.
	/// </summary>
	[System.Serializable]
	public class SaveData
	{
		public string name = string.Empty;
		public int eventID = -1;
		public Vector3 position = Vector3.zero;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 scale = Vector3.one;

		public void SetParam(StageEvent ev)
		{
			this.name		= ev.name;
			this.eventID	= ev.EventID;
			this.position	= ev.myTransform.position;
			this.rotation	= ev.myTransform.rotation;
			this.scale  	= ev.myTransform.localScale;
		}
	}

	private int		generalPropertys	= 0;

	// Sendをしたか(すでに送っていたら送信しない用)
	private bool	alreadySendPacket	= false;

	/// <summary>
	/// イベント ID
	/// </summary>
	[SerializeField]
	private int		eventID		= -1;
	/// <summary>
	/// -1 is the unset value: Start skips registration for it and TouchCharacter returns early on
	/// it.
	/// </summary>
	public	int		EventID		{ get{ return eventID; } set{ eventID = value; } }		///< ID の取得・設定

	/// <summary>
	/// Set by TouchCharacter and cleared in LateUpdate, so readers see it only between a touch and
	/// the next LateUpdate.
	/// </summary>
	public bool IsTouchTrigger { get; protected set; } // タッチされてるか
	public TouchCharacterType TouchCharacterTypeValue { get; protected set; } // タッチしたキャラの種類

	/// <summary>
	/// 開始時
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// Only events with an ID are registered with StageManager, and only after base.Start has
		// run.
		if( eventID != -1 )
		{
			Singleton<StageManager>.I.OnStartEvent( this );			
		}

		// タッチしたキャラの種類
		TouchCharacterTypeValue = TouchCharacterType.None;
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 最終更新
	/// </summary>
	protected override void LateUpdate()
	{
		// タッチ状態解除
		IsTouchTrigger = false;

		base.LateUpdate();
	}

	/// <summary>
	/// ダメージを受けた時
	/// </summary>
	protected virtual void OnDamaged( TouchCharacterType type )
	{
		// Only a player hit is reported as an attack; other types do nothing here unless a
		// subclass overrides this method.
		switch( type )
		{
		case TouchCharacterType.Player:
			Singleton<StageManager>.I.OnAttackEvent( this );
			break;
		}
	}

	/// <summary>
	/// タッチした時
	/// </summary>
	protected virtual void OnTriggerEnter( Collider collider )
	{
		// プレイ中でない場合は何もしない
		if( ! Singleton<StageManager>.I.IsPlaying() )
		{
			return;
		}

		// Unset events react to nothing. Each reserved ID below returns after its own check, and
		// every other ID uses the final branch.
		if( eventID != -1 )
		{
			// キャラクターがタッチした場合
			if( eventID == CharacterTouchEventId )
			{
				// The tests run in the order target, player, enemy, and the first match wins. For
				// example, a Player on the Player layer with TargetId 3 becomes Target even if
				// IsTouchPlayer would also accept it.
				TouchCharacterType type = TouchCharacterType.None;

				// ターゲットか？
				if( IsTouchTarget( collider ) )
				{
					type = TouchCharacterType.Target;
				}
				// プレイヤーか？
				else	if( IsTouchPlayer( collider ) )
				{
					type = TouchCharacterType.Player;
				}
				// 敵か？
				else	if( IsTouchEnemy( collider ) )
				{
					type = TouchCharacterType.Enemy;
				}
				if( TouchCharacterType.None != type )
				{
					TouchCharacter( collider, type );
				}
				return;
			}
			// ターゲットのみ有効
			else	if( eventID == TargetTouchEventId )
			{
				// ターゲットのみ有効
				if( IsTouchTarget( collider ) )
				{
					// A collider that is not the target but passes IsShowTouchTargetHint gets a
					// line dialog instead. Its text is formatted with the current quest's clear
					// requirement.
					TouchCharacter( collider, TouchCharacterType.Target );
				}
				else	if( IsShowTouchTargetHint( collider ) )
				{
					// ターゲット必要ですのヒント
					Singleton<UIManager>.I.CommonUI.OpenLineDialog( string.Format(
						Singleton<MessageManager>.I.GetMessage( Message.Common_msg.NON_MATCH_COMPLETE_CONDITIONS ),
						Singleton<GlobalDataManager>.I.m_CurrentQuest.clearRequirement ),
						null );
				}
				return;
			}
			
			// 敵かプレイヤー
			if( eventID == EnemyTouchEventId )
			{
				// 敵か？
				if( IsTouchEnemy( collider ) )
				{
					TouchCharacter( collider, TouchCharacterType.Enemy );
				}
				return;
			}
			else
			{
				// Default branch for every other ID. A valid player touch and a hit from a
				// PlayerAction-layer collider are checked separately, so one collider can trigger
				// both.
				if( IsTouchPlayer( collider ) )
				{
					TouchCharacter( collider, TouchCharacterType.Player );
				}

				// プレイヤーの武器ならば
				if( collider.gameObject.layer == LayerMask.NameToLayer( "PlayerAction" ) )
				{
					// The attack path reports through OnDamaged only. It neither sets
					// IsTouchTrigger nor sends a co-op packet.
					OnDamaged( TouchCharacterType.Player );
				}
			}
		}
	}


	/// <summary>
	/// プレイヤーがタッチしたか
	/// </summary>
	protected virtual bool IsTouchPlayer( Collider collider )
	{
		// プレイヤーか？
		if( collider.gameObject.layer == LayerMask.NameToLayer( "Player" ) || collider.gameObject.layer == LayerMask.NameToLayer( "CharacterIgnore" ) || collider.gameObject.layer == LayerMask.NameToLayer( "Telepo" ))
		{
			// Accepts the Player, CharacterIgnore and Telepo layers, but only for non-enemy
			// players whose IsValidStageEvent is true.
			Player player = collider.gameObject.GetComponent<Player>();
			if( player != null && ! player.IsEnemy() && player.IsValidStageEvent() )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 主人公がタッチしたか
	/// </summary>
	protected virtual bool IsTouchTarget( Collider collider )
	{
		// 敵か？
		if( collider.gameObject.layer == LayerMask.NameToLayer( "Monster" ) ||
			collider.gameObject.layer == LayerMask.NameToLayer( "Player" ) )
		{
			// Counts either an enemy Monster or any Player, as long as its TargetId is positive.
			// Both components are looked up on the same object, Monster first.
			Monster monster = collider.gameObject.GetComponent<Monster>();
			if( monster != null && monster.IsEnemy() && monster.TargetId > 0 )
			{
				return true;
			}
			Player player = collider.gameObject.GetComponent<Player>();
			if( player != null && player.TargetId > 0 )
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// True only while StageManager exists and is in its playing state, for a Player on the Player
	/// or Telepo layer whose TargetId is zero or below and which is IsOriginal or IsStandalone.
	/// </summary>
	private bool IsShowTouchTargetHint( Collider collider )
	{
		if( !Singleton<StageManager>.IsValid() )
		{
			return false;
		}
		if( !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) )
		{
			return false;
		}
		// 味方か？
		if( collider.gameObject.layer == LayerMask.NameToLayer( "Player" ) || collider.gameObject.layer == LayerMask.NameToLayer( "Telepo" ) )
		{
			Player player = collider.gameObject.GetComponent<Player>();
			if( player != null && player.TargetId <= 0 )
			{
				if( player.IsOriginal || player.IsStandalone )
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// ボスがタッチしたか
	/// </summary>
	protected virtual bool IsTouchEnemy( Collider collider )
	{
		// 敵か？
		if( collider.gameObject.layer == LayerMask.NameToLayer( "Monster" ) )
		{
			// Only Monster-layer enemies whose stage enemy data marks them as stage AI bosses
			// qualify, so ordinary enemies never fire EnemyTouchEventId.
			Character chara = collider.gameObject.GetComponent<Character>();
			if( chara != null && chara.IsEnemy() && chara.stageEnemyData.data.IsStageAIBoss() )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// タッチされた時（当たり判定）
	/// </summary>
	protected virtual void TouchCharacter( Collider collider, TouchCharacterType type )
	{
		// Reports locally first, then tries the co-op broadcast. Calling the public overload
		// directly skips the broadcast.
		TouchCharacter( type );

		// 協力プレイ中の場合、タッチイベントを発生させた事を通知
		SendOnTouchEventPacket( collider );
	}

	/// <summary>
	/// タッチされた時（外部用）
	/// </summary>
	public void TouchCharacter( TouchCharacterType type = TouchCharacterType.None )
	{
		// イベントが未定義. 
		if( eventID == -1 )
		{
			return;
		}

		// When called from outside without a type, the stored type is None.
		Singleton<StageManager>.I.OnTouchEvent( this );
		IsTouchTrigger = true;
		TouchCharacterTypeValue = type;
	}
	
	/// <summary>
	/// 強制的にタッチイベントをおこさせる
	/// </summary>
	public void TouchCharacterForced( Character character )
	{
		// Runs the full OnTriggerEnter rules on the character's collider, so the playing check,
		// the ID rules and the co-op broadcast all apply as for a real contact.
		OnTriggerEnter( character.collider );
	}

	/// <summary>
	/// タッチイベント通知パケット送信
	/// </summary>
	private void SendOnTouchEventPacket( Collider collider )
	{
		// すでに送信済みの場合は送らない.
		if( alreadySendPacket )
		{
			return;
		}

		// 協力プレイ中でない場合は通知を送信しない.
		if( false == Singleton<CoopManager>.I.IsCoop )
		{
			return;
		}

		// ルームオーナーの場合は送らない.
		if( Singleton<CoopManager>.I.IsRoomOwner() )
		{
			return;
		}

		// WebSocketが接続されていない場合は送らない.
		if( false == Singleton<ValnetixWebSocket>.I.IsConnected() )
		{
			return;
		}

		// Sends only when the touching object's StageObject is the locally controlled character;
		// touches by any other character produce no packet.
		StageObject so = collider.gameObject.GetComponent<StageObject>();
		if( so == null )
		{
			return;
		}

		// 操作キャラじゃない場合は送らない.
		if( Singleton<CharacterManager>.I.myChara != so )
		{
			return;
		}

		//パケットを生成
		Coop_Model_Position packet = new Coop_Model_Position();

		// The packet carries the world position, the yaw in degrees taken from the Euler Y angle,
		// and the character's stage object ID as the destination.
		packet.position		= so.myTransform.position;
		packet.direction	= so.myTransform.rotation.eulerAngles.y;

		packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( so );

		// 送信する！
		try
		{
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast( packet, packet.GetType(), true, null );
			// The flag is set only after the broadcast returns. An exception is swallowed and
			// leaves the flag false, so a later touch can retry. Nothing here resets the flag, so
			// each event object sends at most one packet.
			alreadySendPacket = true;
		}
		catch( System.Exception )
		{
		}
	}

	/// <summary>
	/// イベントIdが一致するオブジェクトを破壊する
	/// </summary>
	private void DestroyObject( int eventeId )
	{
		var driftPoints = Singleton<StageManager>.I.GetObjects( eventeId );
		foreach( var item in driftPoints )
		{
			GameObject.Destroy( item.gameObject );
		}
	}

	/// <summary>
	/// このオブジェクトを破壊する
	/// </summary>
	private void DestroyMyself()
	{
		GameObject.Destroy( this.gameObject );
	}
}
