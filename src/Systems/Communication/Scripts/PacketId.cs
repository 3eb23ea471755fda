using UnityEngine;

/// <summary>
/// Members without an initializer take the previous value plus one, so inserting, removing or
/// reordering any member from ROOM_JOIN to EFFECT renumbers every member after it; new ids belong
/// after EFFECT.
/// </summary>
public enum PACKET_TYPE {
	/// <summary>
	/// The only negative id. It is set explicitly, so changes to the rest of the list never move
	/// it. The member after it would be -1 + 1 = 0 even without NONE's initializer.
	/// </summary>
	ERROR_CONNECT_FAILED = -1,

	//プレイヤー間同期
	NONE = 0 ,					//なし
	/// <summary>
	/// Implicit numbering starts here at 1: ACK is 2, ROOM_LEAVE 3, and so on up to CLIENT_ACTION
	/// at 9.
	/// </summary>
	ROOM_JOIN                    ,			//ルームに参加
	ACK                          ,			//確認応答
	ROOM_LEAVE                   ,			//ルームから離脱
	ROOM_STATUS_REQUEST          ,			//ルーム状態要求
	ROOM_STATUS_RESPONSE         ,			//ルーム状態応答
	ROOM_KICK                    ,			//ルームからの強制退場
	CLIENT_INFO                  ,			//クライアント情報
	CLIENT_STATE                 ,			//クライアントの状態
	CLIENT_ACTION                ,			//クライアントの詳細なアクション

	//マッチング
	MATCH_START                  ,			//同期ゲームスタート

	//StateMachine同期
	STAGEMANAGER_STAGE_CHANGE    ,			//ステージ変更
	STAGEMANAGER_PLAYING         ,			//ゲームプレイ中の同期
	STAGEMANAGER_CONTINUE        ,			//コンティニュー
	STAGEMANAGER_CLEAR           ,			//クリアしたとき
	STAGEMANAGER_STAGE_IN        ,			//ステージイン(クエスト開始演出時)

	//キャラクターステート用
	CHARACTER_IDLE               ,			//Idle
	CHARACTER_DEAD               ,			//Dead
	CHARACTER_DAMAGE             ,			//Damage
	CHARACTER_DAMAGE_BLAST       ,			//ダメージブラスト
	CHARACTER_DAMAGE_UPPER       ,			//ダメージアッパー
	CHARACTER_MOVE_TO_POS        ,			//指定した座標への移動
	CHARACTER_MOVE_TO_TARGET     ,			//登録済みのターゲット位置への移動
	CHARACTER_MOVE_TO_TARGET_PATHS ,			//指定した座標(ターゲットに登録)への移動
	CHARACTER_MOVE_TURNING       ,			//向きを変更する
	CHARACTER_PREDATION          ,			//捕食
	CHARACTER_ACTION             ,			//通常次ぎを出す
	CHARACTER_SKILL_WAITING      ,			//スキル発動後硬直
	CHARACTER_ROLLING            ,			//回避
	CHARACTER_ROTATE             ,			// 回転
	//プレイヤー
	PLAYER_MOVE                  ,			//プレイヤー移動
	PLAYER_ACTION                ,			//プレイヤーが行う踏み込み以外の自発的行動（スキルや通常攻撃など）
	PLAYER_SETP_IN               ,			//踏み込みステート	
	PLAYER_ROLLING               ,			//状態異常：回避状態
	PLAYER_DAMAGE_BLAST          ,			//状態異常：ブラスト
	PLAYER_DAMAGE_UPPER          ,			//状態異常：跳ね上げ

	//モンスター
	MONSTER_MOVE                 ,			//モンスター移動
	MONSTER_CAUTION_IDLE         ,			//モンスター注意Idle
	MONSTER_DOWN                 ,			//モンスターダウン状態

	//ジャガー
	JAGGER_ACTION                ,			//ジャガー独自行動
	JAGGER_IDLE_TIRED           ,			//ジャガー疲労状態
	JAGGER_JUMP                 ,			//ジャガー独自行動（ジャンプ）

	//ストーンゴーレム
	STONEGOLEM_GET_ANGRY        ,			//ストーンゴーレム激怒状態開始
	STONEGOLEM_KNOCK_DOWN       ,			//ストーンゴーレムダウン状態

	//配置物系ステート
	PLACEMENTOBJECT_IDLE        ,			//配置物Idle
	PLACEMENTOBJECT_CRUSH       ,			//配置物とのあたり判定       

	//スイッチベース
	SWITCHBASE_VALIDATE      ,				//有効化
	SWITCHBASE_INVALIDATE    ,				//無効化

	//閉じた扉の開く閉じるを同期
	DOOR_OPEN                   ,			//閉じた扉開く
	DOOR_CLOSE                  ,			//閉じた扉閉じる

	//多数の通信時情報同期用
	DAMAGE                      ,			//キャラダメージ発生
	POSITION                    ,			//キャラの位置同期
	COLLIDE                     ,			//衝突判定
	STATUS                      ,			//ステータス(大回転ゲージ減算値)
	TARGET                      ,			//ターゲット
	HATE                        ,			//ヘイト(タゲ取り増減値)
	HIT                         ,			//ヒット数
	HEAL                        ,			//回復
	SP                          ,			//SP
	/// <summary>
	/// A separate id from STAGEMANAGER_CONTINUE, which is 13; this one is 59.
	/// </summary>
	CONTINUE                    ,			//継続ダメージ
	INTEGER                     ,			//整数値
	SPAWN_ENEMIES               ,			//敵出現
	KINGCRAB_ANGRY              ,			//キングクラブ激怒
	KINGCRAB_KNOCK_DOWN         ,			//キングクラブダウン
	TURTLE_KNOCK_DOWN           ,			//タートル打ち上げダウン
	REQUEST_CLIENT_STATE		,			// クライアント状態要求

	/// <summary>
	/// Implicitly 66. MATCH_START_ACCEPT follows at 67, and MATCH_START itself is 10.
	/// </summary>
	MATCH_START_CONFIRM			,			// 戦闘開始時の相手の状態確認

	MATCH_START_ACCEPT			,			//ホストから全クライアントに対して、キックする対象を通達する。キックされた人はその時点でキックされたようにすることで、その次のステートであるMATCHING_STARTの通達時にキックされた人が持っている情報を最新にしてからゲームにはいる

	MONSTER_WARP				,			// モンスターワープ

	//第10章、第28章イベントでエネミーが怒りエフェクトを出す用
	MONSTER_ANGRYEXPRESSION     ,			//モンスター怒り

	//第10章7の宝箱潰し用
	TREASUREBOX_CRUSH           ,			//宝箱潰し

	//シャドウクローン潰し用
	SHADOW_CLONE_CRUSH			,			// シャドウクローン潰し

	// シャドウクローン潰し用
	SHADOW_CLONE_FUNNEL_CRUSH	,			// シャドウクローンファンネル

	// パンプキンボム潰し用
	PUMPKINBOM_CRUSH			,			// パンプキンボム潰し

	// モンスター AIモード

	MONSTER_MODECHANGE			,			// モンスターAIの変更
	//キャラクター
	CHARACTER_CHANGE			,			// キャラクター変更

	// spの回復、ダメージ、参照の取得
	SP_HEAL						,			// spの回復
	SP_DAMAGE					,			// spのダメージ
	BURST_HEAL					,			// 大回転 受けた後に回復

	FLOWER_SP_RECOVERY_BUD		,			// フラワースキルSP回復 蕾の状態
	FLOWER_SP_RECOVERY_BLOOMING	,			// フラワースキルSP回復 開放の状態

	STAGE_OBJECT_ID_CHECK		,			// ステージオブジェクトの番号チェック

	QUEST_FAIL					,			// クエスト失敗

	CHARACTER_MOVE_BACK			,			// ノックバック

	// 鍾乳シスカンドス用
	FLOWER_BELL_RINGING			,
	PLAYER_PRE_PUPPET	,
	PLAYER_PUPPET	,
	FUNNEL_BULLET_ACTION,
	SHIELD,
	// 凍結キャノン用
	MONITORING_CAMERA_OBJECT_MONITORING,
	MONITORING_CAMERA_OBJECT_STOP,

	// マリキッドレーザー ドス用
	STATUS_END ,									// 状態終了
	BREAKABLE_SPAWN			,			// MimicBreakableのスポーンリクエスト
	BREAKABLE_WAITING		,			// MimicBreakableのOctの破棄を待つ、　の下ごしらえ

	SKILL_TOUCH ,									// 汎用スキルステートのクライアントと同期する描画用ステート

	CHARGE ,										// チャージ

	// ファンタズマ用
	STAGEMANAGER_STAGE_IN_BOSSCAMERA ,

	CHARACTER_IMMOBILE ,						// 動けない

	CHARACTER_STANDBY_CANNON_WARP ,			// キャノン用ワープ待機
	CHARACTER_CANNON_WARP ,					// キャノン用ワープ

	CHARACTER_STANDBY_JETCANNON ,					// ジェットキャノン用ワープ待機
	CHARACTER_JETCANNON  ,							// ジェットキャノン用ワープ

	/// <summary>
	/// MOVEOBJECT_IDLE to MOVEOBJECT_RESET take 102 to 105, in the order listed.
	/// </summary>
	MOVEOBJECT_IDLE , 							//動く床 Idle
	MOVEOBJECT_WAIT , 							//動く床 Wait
	MOVEOBJECT_MOVE , 							//動く床 Move
	MOVEOBJECT_RESET , 							//動く床 Reset

	/// <summary>
	/// SWITCHBASE_ALPHA to SWITCHBASE_GAMMA take 106 to 108, apart from SWITCHBASE_VALIDATE and
	/// SWITCHBASE_INVALIDATE at 46 and 47.
	/// </summary>
	SWITCHBASE_ALPHA ,									// アルファスイッチ
	SWITCHBASE_BETA , 									// ベータスイッチ
	SWITCHBASE_GAMMA , 									// ガンマスイッチ

	CHARACTER_RESURRECTION , 					// キャラクター復帰（スクォローニ・カリブ用)

	RECOVER_CAPSULE			,					// ヘルス回復カプセルステート追加

	SHADOW_CLONE_ROUND_CRUSH ,

	CHARACTER_INHOTSPRINGS ,				// 温泉だから体力回復で興奮状態

	SHADOW_CLONE_STAND_CRUSH ,					// スタンドで潰されたキ

	SP_DISTRIBUTE	,				// 誰かのSPから同じパーティのメンバーのSPに分け与える

	ACTION_SKILL_MOVE	,			// アクションスキルの移動

	FOOK_SHOT_MOVE	,				// フックショットの移動
	CARRYABLE_OBJECT_CARRIED	,	// 持ち運び可能なオブジェクトが運ばれている
	REMOVE_CARRYING		,			// 持ち運んでいるものを降ろす

	SUMMONS_MONSTER		,			// モンスターを召喚する
	CHARACTER_MOUNTABLE_BALLISTA ,		// バリスタステート

	SKILL_CHARGE ,					// スキルチャージ

	WEAPON_SUB_TYPE ,				// 武器のサブタイプ

	CHARACTER_MOVE_FLOOR_STEP ,		// 落ち葉オブジェクトに乗って移動中
	CONDITIONAL_GUARD ,				// 送られてきた方向から攻撃を受けた時にガードするか

	CLIENT_EDIT_STATUS , // ステータスを一時的に改変する

	BULLET_SHOOT_SYNC ,

	MONSTER_WARP_POSITION ,			// モンスターが、ターゲットのプレイヤーと同じ位置のランダムな場所にワープする

	OPERATE_BOMB ,					// クライアントで親とタイミングがずれた子を親と同じタイミングで爆発させる

	STAGEMANAGER_STAGE_IN_PLAYERCAMERA ,		// 第１０章 インロビア聖堂前のステージイン用 カリブを見ている時は後になる。

	STAMP_ROOM,		// リザルト画面の部屋でのスタンプ表示
	STAMP_INGAME ,	// ゲーム画面でのスタンプ表示

	MONSTER_MOVEACTION , // 移動を含んだアクションモードを同期する
	MONSTER_MOVESYNC,			// プレイヤー側がモンスターのモーションに合わせて動きを調整する

	PITFALL_AT_TWICE_HALFBREAK,		// 1回目に落ちて割れた床がまたわれる時に
	PITFALL_AT_TWICE_COMPBREAK,		// ステートが 予期せず床と一緒に消える場合の同期用ステート

	RAYS_CHARGE,

	RAYS_ACTION,

	FORCE_TARGET_COMPONENT , // 強制ターゲット対象

	MONSTER_STATE_MOVE_ACTION_MOVE_SYNC , // MonsterStateMoveActionPinpointPositionでのプレイヤーのキャラクターターン後の移動後の位置を通達して、ズレを防ぐ

	DEFENCE_CHANGE_BARRIER_DAMAGE,		// 攻撃でディフェンスチェンジして、バリアが破られた際の一ダメージのみ

	SET_PARENT_MONSTER , // 子供スポナーの親がMonsterComponentになったので、子供のスポナーに親の情報を渡す

	MONSTER_PARAMETER_INT ,// 城壁制圧用 エネミータワーに受けるダメージの下限を草タワーの本数から設定する
	MONSTER_STATE_FORCE_MOVE , // プレイヤーとモンスターで位置が違う場合に同じ通りになるような移動をさせる

	SPECIALACTION,

	MONSTER_DEATHACTION,

	PLAYER_EXTREME_KNOCK_DOWN,
	LEVELUP_BULLET,

	CHARACTER_STATUS_LEVELUP_ATTACK_RECT,	// 限界突破後の攻撃実態でのステート同期

	BUFF,
	BOOLEAN,
	MONSTER_PARAMETER_BOOL,
	TERRAIN_EFFECT,	// 隕石とか

	HPRATE_DAMAGE ,		// 最大HPに今のHPに対して一定の割合分だけ減らすダメージの通達

	TOTAL_DAMAGE,

	QTE_JUDGE_UPDATE,
	QTE_JUDGE_END,
	MONSTER_STATE_VECTOR_MOVE ,	// 攻撃の規定距離まで移動する

	POP_ENEMY , // モンスター出現

	DRAW_LINE_ATTACK , // ラインを引き、引いた線が出現するステート

	DRAG_LOCK_ON_ATTACK , //☆ライン化とロックオン攻撃の合わせ技

	PLAY_SE,

	COUNTDOWN_DEATH ,	// 爆弾タイマー用

	REBORN_FROM_QUEST_SETTING ,	// ワープ後にバリアを張りたい場合の同期用
	PORTAL_PLAYER_MOVE ,
	PORTAL_PLAYER_POSITION ,
	SWITCHBASE_PRESSING , //☆スイッチベースを押している人も同期

	REMACTH   ,		//ソースコード上でパーティ入りしたプレイヤーを退居させる際に既存プレイヤーに行うリマッチをする

	PORTAL_QUEST_CHANGE,	//☆クエスト変更だけポータルのステートの手前に

	PLAYER_MOVE_OUTSIDE ,
	PLAYER_MOVE_OUTSIDE_SYNC ,

	TAP_AREA_ATTACK ,		//☆タップ攻撃エリア

	CHARACTER_PREDATION_UNABLE_ACT ,

	PLAYER_AUTO_SUPPORT ,		// 自動サポート用

	SKIPACTION ,

	MONSTER_MOVE_CIRCULATE ,

	STATUS_FROM_OTHERS ,

	CHARACTER_STANDBY_JUMP_WARP ,

	CHARACTER_JUMP_WARP ,

	RUNE_DRIVE_SET ,

	/// <summary>
	/// A separate id from SKIPACTION, which is 174; this one is 180.
	/// </summary>
	ACTION_SKIP ,

	SPECIAL_ACTION_BUFF , //スペシャルアクションへ掛けるバフ

	SPECIAL_ACTION_AREA , //スペシャルアクションに使うエリア

	RENSEN_OK,

	MONSTER_CATCH,

	/// <summary>
	/// Last implicit member, value 185. The run must stay below 1000: C# accepts duplicate enum
	/// values, so reaching 1000 would silently share HEARTBEAT's id.
	/// </summary>
	EFFECT ,		//格ゲー用

	//通信基礎処理用
	HEARTBEAT = 1000 ,					// ハートビート
	/// <summary>
	/// Explicit, so SUSPEND stays 1100 however many members are added above it; no member takes
	/// 1001 to 1099.
	/// </summary>
	SUSPEND = 1100 ,					// サスペンド
	/// <summary>
	/// Implicitly 1101. A member inserted after SUSPEND would take 1101 and push RESUME to 1102.
	/// </summary>
	RESUME ,							// レジューム
}
