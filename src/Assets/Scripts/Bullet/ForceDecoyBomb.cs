/*
 * Decoy bomb that makes enemies within a horizontal radius of the bomb target its decoy.
 * SetupHateMap gives each nearby enemy a hate entry for m_DecoyCore with infinite accumulation.
 * Bursting or deleting the bomb clears the hate maps of enemies that hold that decoy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 陽動爆弾(写すけ)専用ボンバー
/// </summary>
public class ForceDecoyBomb : BouquetDecoyBomb
{
    /*
     *  ※BouquetDecoyBombのほうは、射程内にいる敵全員のヘイトを写すけにするのに対し
     *    こちらはburstHeightで指定した値の周囲の敵を対象にする
	*/
    //ターゲットする敵の距離の2乗
    float targetSqrDist;

	/// <summary>
	/// burstHeight is squared once here (8 gives 64), so the per-enemy check in SetupHateMap needs
	/// no square root.
	/// </summary>
	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		// burstHeight にはターゲットする敵の距離が入っている
        targetSqrDist = (weaponData.burstHeight * weaponData.burstHeight);

		base.Setup(weaponData, startTransform);
	}

    protected override void SetupHateMap()
    {
        if (m_DecoyCore != null)
        {
            StageObject img = m_DecoyCore;

            // 何となく莫大なアクミュレーションを設定しておく.
            float hateAccimulation = float.PositiveInfinity;
            
            // 敵の距離を調べてヘイトを設定する
            List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(false);
            for (int index = 0; index < enemies.Count; ++index)
            {
                Character enemy = enemies[index];
                if (enemy == null)
                {
					continue;
				}
                
				// 範囲内の場合はヘイト管理に追加.
                float dist = Util.SqrMagnitudeIgnoreHeight(myTransform.position, enemy.myTransform.position);
				// The distance ignores height. With radius 8, an enemy 7 units away horizontally
				// (49 < 64) qualifies even if it is far above or below.
				if (dist < targetSqrDist)
				{
					Character.HateWrapper hayato = enemy.GetHate (img);
					if (hayato == null) 
					{
						// A new entry also retargets the enemy at once; an existing entry only has
						// its accumulation raised.
						enemy.HateMap.Add (new Character.HateWrapper (img, new Hate () {
							Accumulation = hateAccimulation, 
							Volatilization = 0}));

						enemy.TargetObject = img;
					} 
					else 
					{
						hayato.Value.Accumulation = hateAccimulation;
					}
				}
            }
        }
    }

    /// <summary>
    /// ボムが破裂した（ターゲット取得開始）
    /// </summary>
    protected override void OnBurst()
    {
		// Hate pointing at this bomb's decoy is cleared before the base burst runs.
		ResetHate(this);
        base.OnBurst();
    }

    /// <summary>
    /// 陽動状態を削除
    /// </summary>
    protected override void DeleteBullet(PumpkinBomb firstBullet)
    {
		ResetHate(firstBullet);
        base.DeleteBullet(firstBullet);
    }

	private void ResetHate(PumpkinBomb firstBullet)
	{
		// This acts only when the bomb passed in is a ForceDecoyBomb with a decoy core.
		ForceDecoyBomb decoy = firstBullet as ForceDecoyBomb;
		if( decoy != null && decoy.m_DecoyCore != null )
		{
			// 画像オブジェクトのポインタ.
			StageObject imgPointer = decoy.m_DecoyCore;
			
			// 写すけにヘイトを持つエネミーのヘイトを削除
			List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(false);
			for( int index = 0 ; index < enemies.Count ; ++index ) 
			{
				Character enemy = enemies[index];
				if( enemy == null )
				{
					continue;
				}
				
				// 対象の写すけを持っている場合はターゲットから削除
				if (enemy.ContainsHateMap(imgPointer) ) 
				{
					// The whole hate map is cleared, not just the decoy's entry, so the enemy
					// loses its other hate as well.
					enemy.HateMap.Clear();
				}
			}
		}
	}
}
