/*
 * Zone heal variant that counts bullets by its own type. As a monster bullet, it registers hits
 * only on the Player, StageObject, Friend and StageAction layers.
 */
using UnityEngine;


public class ZoneHealBulletControllerStageAction : ZoneHealBulletController2
{
	
	protected override void CheckBulletNum ()
	{
		CheckBulletCount<ZoneHealBulletControllerStageAction>();
	}
	
	protected override bool IsHitLayerMonsterBullet(int layerId)
	{
		return layerId == LayerMask.NameToLayer(LayerName.Player) //強制ダウン無敵も適用のゾーンヒールはプレイヤーにあたらないよう修正する(他の攻撃判定の弾を貫通しながら、プレイヤーに強制ダウンで当たるタイミングで消滅してしまい当たらない)
			|| layerId == LayerMask.NameToLayer(LayerName.StageObject)
			|| layerId == LayerMask.NameToLayer(LayerName.Friend)
			|| layerId == LayerMask.NameToLayer(LayerName.StageAction);
	}
}
