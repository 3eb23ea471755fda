/// <summary>
/// Tracks a terrain effect that lasts as long as its owner carries the status named by hit.value.
/// The timer never counts down; the status destroys itself once the owner or that status is gone.
/// On setup, the host, or any player outside co-op, records the terrain data, increments the shared
/// priority id and broadcasts it with the attack and order ids. A non-host instead takes the id
/// passed to SetTerrainEffect. It is not a bad status, and on destroy it ends the terrain data for
/// the owner.
/// </summary>
public class CharacterStatusTerrainEffect : CharacterStatus
{
    Refer.Status targetStatus;

	public CharacterStatusTerrainEffect(){}

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 0);

        this.statusId = (int)Refer.Status.TerrainEffect;
        targetStatus = (Refer.Status)hit.value;

		if( Singleton<InGameManager>.IsValid() && this.IsHost() ) {
			this.SetTerrainEffect(owner, hit);

			//地形効果データを送信する
			int localPriorityId = Singleton<InGameManager>.I.terrainEffectData.PriorityId;
			Coop_Model_TerrainEffect model = new Coop_Model_TerrainEffect(
				localPriorityId,
				hit.attackId,
				hit.orderId
			);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
			Singleton<CoopManager>.I.SendInGamePacketBroadcast<Coop_Model_TerrainEffect>(
				model,
				true
			);
		}
	}

    protected override void Update()
    {
        base.Update();

        if (owner == null || owner.GetStatus(targetStatus) == null)
        {
            Destroy(this);
        }
    }

    protected override void UpdateTimer()
    {
    }

    public override bool IsBad()
    {
        return false;   // プレイヤーも敵もなかよし
    }

    protected override void OnDestroy()
    {
		if( Singleton<InGameManager>.IsValid() ) {
			Singleton<InGameManager>.I.terrainEffectData.EndStatus( owner );
		}

        base.OnDestroy();
    }

	// (ローカル専用)ホストかどうか
	bool IsHost()
	{
		if( !Singleton<CoopManager>.IsValid() ||
			!Singleton<CoopManager>.I.IsCoop )
		{
			return true;
		}

		if( Singleton<CoopManager>.I.IsHostPlayer() ||
			Singleton<CoopManager>.I.IsSinglePlayer() )
		{
			return true;
		}
		return false;
	}

	//地形効果データ設定する
	public void SetTerrainEffect(
		Character owner,
		AttackTable.HitData hit,
		int updatePriorityId=-1)
	{
		Singleton<InGameManager>.I.terrainEffectData.SetTerrainEffectData( owner, hit );

		if( this.IsHost() ) {
			Singleton<InGameManager>.I.terrainEffectData.PriorityId++;
		} else {
			Singleton<InGameManager>.I.terrainEffectData.PriorityId = updatePriorityId;
		}
	}
}
