/*
 * A cage variant of the pumpkin bomb that keeps characters on their side of a horizontal circle of
 * radius around itself. On the first update it records the valid enemies already inside. Each
 * later update predicts every enemy's next position and keeps caged characters on their side of
 * the edge, or just updates membership for characters whose caging is disabled. Its burst walks
 * each burst entry, fires linked sub-bullets, applies each hit entry to enemies inside the circle,
 * and sends the stage direction. It waits one frame per entry and then removes the bullet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary> かぼちゃ爆弾用・１対１ </summary>
public class PumpkinBomb1on1 : PumpkinBombCage
{
    /// <summary>
    /// Set on the first UpdateImpl so the inside list is built only once.
    /// </summary>
    public bool initTarget;

    /// <summary> カボチャ爆弾初期化 </summary>
    protected override void Start()
    {
        base.Start();
        // When IsBurst holds, the bomb bursts right after Start.
        if (IsBurst()) // 速射
        {
            Burst(null);
        }
    }

    protected override void UpdateImpl()
    {
        // 開始直後は中にキャラがいるとみなす
        if (!this.initTarget)
        {
            this.initTarget = true;
            this.InitTargetList();
        }

        this.UpdatePosition();
        TryDeleteBullet();
    }

    private void InitTargetList()
    {
        this.targetList.Clear();

        List<Character> enemyList = this.GetEnemies();

        foreach (Character f in enemyList)
        {
            // Only valid enemies standing inside at that moment become targets.
            if (!IsValidEnemy(f)) { continue; }
            if (!IsInside(f)) { continue; }

            this.targetList.Add(f);
        }
    }

    protected bool IsInside(Character chara)
    {
        if (chara == null)
        {
            return false;
        }

        Vector3 charaPos = chara.myTransform.position;

        // 弾からキャラまでの距離を求める
        Vector3 distance = charaPos - this.myTransform.position;
        // Height is ignored. With radius 3, a character 2 across and 2 deep is inside, because 8
        // <= 9.
        distance.y = 0f;
        float sqrDistance = distance.sqrMagnitude;

        // 中にキャラが入っている実力
        return sqrDistance <= this.radius * this.radius;
    }

    protected Character[] GetInsideCharacters()
    {
        List<Character> insideCharacterList = new List<Character>();
        // Unlike InitTargetList, this takes valid characters of every side; BuffBurstMulti filters
        // them by relationship.
        Character[] charaArr = Singleton<CharacterManager>.I.GetValidCharas().ToArray();

        for (int i = 0, n = charaArr.Length; i < n; ++i)
        {
            if (!IsInside(charaArr[i]))
            {
                continue;
            }

            insideCharacterList.Add(charaArr[i]);
        }

        return insideCharacterList.ToArray();
    }

    private void UpdatePosition()
    {
        List<Character> enemyList = this.GetEnemies();

        for (int i = 0; i < enemyList.Count; i++)
        {
            Character chara = enemyList[i];

            // Only main bodies are handled.
            if (chara == null || !chara.IsMainBody) { continue; }

            // ターゲット以外は判定無し
            if (!IsValidEnemy(chara) && chara.IsEnableCage)
            {
                continue;
            }

            // 次のフレームの位置を求める
            Vector3 nextPos = chara.myTransform.position + (chara.characterController.velocity*Time.deltaTime);
            Vector3 distance = nextPos - this.myTransform.position;
            distance.y = 0F;
            float sqrDistance = distance.sqrMagnitude;

            bool isIn = this.targetList.Contains(chara);

            // 強制ワープ発動のコンディション
            if (isIn && sqrDistance > this.radius * this.radius && chara.CheckUseLongWarp())
            {
                // A listed character that is about to leave and uses a long warp is placed on the
                // edge, in its current direction from the center. The update then stops for the
                // rest of this frame.
                Vector3 p2m = chara.myTransform.position - this.myTransform.position;

                p2m.Normalize();
                p2m *= this.radius;

                // 中に戻す
                chara.myTransform.position = this.myTransform.position + p2m;

                // 多重死対策
                return;
            }

            // 判定
            if (isIn == (sqrDistance > this.radius * this.radius))
            {
                // isIn equals the outside test exactly when the character is crossing the edge,
                // either listed and leaving or unlisted and entering.
                if (!chara.IsEnableCage)
                {
                    // Characters with caging disabled only change their membership.
                    if (isIn)
                    {
                        this.targetList.Remove(chara);
                    }
                    else
                    {
                        this.targetList.Add(chara);
                    }
                }
                else
                {
                    // ワープしない理由は呼ばれなければ再びターゲット登録されるため

                    // 更新予定位置を取得
                    Vector3 wantPos = distance.normalized * this.radius;
                    // The offset moves the predicted position onto the edge: with the center at
                    // the origin, radius 3 and a next position of (4,0,0), the move is (-1,0,0).
                    wantPos = this.myTransform.position + wantPos - nextPos;
                    wantPos.y = 0F;

                    chara.characterController.Move(wantPos);
                }
            }
        }
    }

    /// <summary> バースト演出 </summary>
    protected override IEnumerator BurstMulti()
    {
        // The whole sequence finishes before the bullet is removed.
        yield return StartCoroutine(this.BuffBurstMulti());

        // 移動床対策・もう当たらない
        this.RemoveBullet();
    }

    /// <summary> カボチャ爆発演出 </summary>
    protected IEnumerator BuffBurstMulti()
    {
        AttackTable.Data attack;

        if (!AttackTable.Datas.TryGetValue(this.AttackId, out attack))
        {
            yield break;
        }

        // Each burst entry is paired with its index, which is matched against sub-bullet BurstNo
        // values and the last-entry check.
        foreach (var burst in this.weaponData.Bursts.Select((v, i) => new { v, i }))
        {
            // リーダー爆発は演出目的で発生する
            BulletController.SubBulletInfo subBulletInfo = this.subBulletInfos.Find(o => o.bullet.BurstNo == burst.i);
            if (subBulletInfo != null)
            {
                // サブ弾は即時発言
                this.ShootSubBullet(subBulletInfo);
            }

            // 爆発データの作成
            GlobalDataManager.ProjectileWeapon.Burst burstData = this.weaponData.Bursts[burst.i];

            AttackTable.HitData hitData = null;
            AttackCollision collision = null;
            bool isReplace = false;

            // ダメージ判定
            foreach (var hit in attack.hitDatas.Select((v, i) => new { v, i })) // hit
            {
                hitData = hit.v;
                collision = this.CreateAttackCollision(attack, hit.v, null, attack.id, this.shooter.GetNowAttackValue(), AttackHit.Blast); // 排出
                collision.randBits = attack.kind == 0 ? 1 : 0;                  // 最大２
                // Each burst entry's Size is scaled by burstRange.
                collision.collisionSize = burstData.Size * this.burstRange;     // 大きさ算出
                collision.SetPosition(this.myTransform.position);            // 座標
                collision.SetRotation(this.myTransform.rotation);            // 回転への対応

                // 適応
                Character[] charaArr = GetInsideCharacters();

                for (int i = 0, n = charaArr.Length; i < n; ++i)
                {
                    if (this.shooter.IsMatchedRerationShip(charaArr[i], Relationship.Type.Enemy))
                    {
                        // Effect-143 entries deal damage only on the last burst entry; all other
                        // entries deal damage on every burst entry.
                        if (burst.i == (this.weaponData.Bursts.Count - 1) || hitData.effect != 143)
                        {
                            charaArr[i].BeHurt(this.gameObject, collision);
                        }

                        // An effect-143 entry with an enemy inside removes the bullet and ends
                        // this burst entry's hit loop. isReplace is declared again for each burst
                        // entry, so later burst entries still run.
                        if (hitData.effect == 143)
                        {
                            this.RemoveBullet();
                            isReplace = true;

                            break;
                        }
                    }
                }

                if (isReplace)
                {
                    break;
                }
            }

            // 爆発Dir取得
            if (this.shooter != null && burstData.Dir != InGameDefines.StageDir.None)
            {
                this.shooter.SendStageDir(burstData.Dir);
            }

            // One frame passes between burst entries.
            yield return null;
        }
    }
}
