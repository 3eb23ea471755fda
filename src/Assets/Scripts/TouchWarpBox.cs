/*
 * Trigger volume that starts a warp when a valid, non-enemy player collider enters it during the
 * Playing stage state. OnTriggerExit stamps the frame a player leaves, and OnTriggerEnter ignores
 * entries within a few frames of that, so leaving and re-touching the box does not warp again at
 * once. In co-op, an entry either warps locally and broadcasts a collide packet, or, for mirror
 * boxes, only reports to the host; HandleCoopEvent applies received collide packets. Same-stage
 * warps with a move target change the object's position instead of touching the warp box.
 */
using Message;
using UnityEngine;


/// <summary>
/// 接触でワープするイベントボックス
/// </summary>
public class TouchWarpBox : StageEvent
{
	[System.Serializable]
	public class SaveData : StageEvent.SaveData
	{
		public int boxId = -1;
	}

	/// <summary>
	/// 出口判定を発生させないフレーム数
	/// </summary>
	private const int BLOCK_WARP_FRAME_FROM_EXIT = 3;

	public int boxId = -1;
	
	private EffectController effect;
   
	//コピーされた時用ワープデータ
	public QuestGenerateModel.Stage.Warp generateWarpDate;
	/// <summary>
	/// Time.frameCount of the last valid player exit; it is -1 until one happens, which still
	/// blocks entries on frames 0 to 2.
	/// </summary>
	private int exitFrame = -1;

	public SaveData CreateSaveData()
	{
		SaveData data	= new SaveData();
		data.SetParam(this);
		data.boxId		= this.boxId;
		return data;
	}
	
	public virtual void SetupWarpPointEffect()
	{
		this.effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.WarpPoint, transform);
	}
	
	private bool IsValidLayer(Collider col)
	{
		// nullチェック
		if( col == null ) {
			return false;
		}
		
		// Player、CharacterIgnore、Telepoの三種類をチェック
		if( col.gameObject.layer == LayerMask.NameToLayer("Player")
		   || col.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore")
		   || col.gameObject.layer == LayerMask.NameToLayer("Telepo")
		   ) {
			return true;
		}
		return false;
	}
	
	private bool IsValidPlayer( StageObject anotherObject )
	{
		// nullチェック
		if( anotherObject == null ) {
			return false;
		}
		
		// プレイヤーか
		var player	= anotherObject as Player;
		if( player == null ) {
			return false;
		}
		
		// 敵ならだめ
		if( player.IsEnemy() ) {
			return false;
		}
		
		// ワープ中はダメ
		if(Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.IsDuringWarp) {
			return false;
		}
		
		// Coliderがなくても無効
		if (player.controller == null || player.controller.enabled == false) {
			return false;
		}
		
		if(anotherObject.IsMirror || anotherObject.IsPuppet) {
			return false;
		}
		
		return true;
	}
	
	private void OnTriggerExit(Collider col)
	{
		// Playerか
		if (!IsValidLayer(col)) {
			return;
		}
		StageObject sObj = col.gameObject.GetComponent<StageObject>();
		if (!IsValidPlayer(sObj)) {
			return;
		}
		exitFrame = Time.frameCount;
	}
	
	protected override void OnTriggerEnter(Collider col)
	{
		// 出口判定になるフレームはBLOCK_WARP_FRAME_FROM_EXIT以内か
		if (Time.frameCount - exitFrame <= BLOCK_WARP_FRAME_FROM_EXIT) {
			return;
		}
		// ステートがプレイ中の時のみ
		if( Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing ) {
			return;
		}
		if (!IsValidLayer(col)) {
			return;
		}
		StageObject sObj = col.gameObject.GetComponent<StageObject>();
		if (!IsValidPlayer(sObj)) {
			return;
		}
		
		// Co-op same-stage relocation: warp locally and broadcast the collide, which receivers
		// apply through HandleCoopEvent.
		if ((IsChangePositionWarp()) && (Singleton<CoopManager>.I.IsCoop == true)) {
			Singleton<StageManager>.I.OnTouchWarpBox(this);
			
			Coop_Model_Collide model = new Coop_Model_Collide();
			model.anotherObjectId = Singleton<StageManager>.I.GetStageObjectId(sObj);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Collide>(model);
			
		} else if (this.CoopMode == CoopModeType.MIRROR) {
			// Mirror boxes take no local action; only the host is told of the collide.
			Coop_Model_Collide model = new Coop_Model_Collide();
			model.anotherObjectId = Singleton<StageManager>.I.GetStageObjectId(sObj);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Collide>(model);
			
		} else {
			Singleton<StageManager>.I.OnTouchWarpBox(this);
		}
	}
	
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch(model.packet_type) {
		case PACKET_TYPE.COLLIDE:
			{
				// A received collide relocates the touching object by its id for same-stage moves,
				// and otherwise triggers the warp box as a local touch would.
				if (IsChangePositionWarp()) {
					Coop_Model_Collide collide = model as Coop_Model_Collide;
					Singleton<StageManager>.I.OnChangePosition(this, collide.anotherObjectId);
					
				} else {
					Singleton<StageManager>.I.OnTouchWarpBox(this);
				}
			}
			return true;
		}
		
		return base.HandleCoopEvent(model);
	}
	
	/// <summary>
	/// Releases the warp point effect, if SetupWarpPointEffect made one, before the base teardown.
	/// </summary>
	protected override void OnDestroy()
	{
		if (this.effect != null) {
			Singleton<EffectManager>.I.Destroy(this.effect, true);
			this.effect = null;
		}
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// True only when generated warp data exists, targets the current stage and has a moveId other
	/// than -1.
	/// </summary>
	private bool IsChangePositionWarp()
	{
		QuestGenerateModel.Stage.Warp warp = Singleton<StageManager>.I.GetWarpDataFromGenerate(this);
		if (warp == null) {
			return false;
		}
		if (warp.warpStageId == Singleton<StageManager>.I.CurrentStage.data.stageId && warp.moveId != (-1)) {
			return true;
		}
		return false;
	}
}
