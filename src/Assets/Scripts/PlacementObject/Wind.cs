/*
 * Pushes characters standing in a trigger volume along the object's forward axis, and drives a
 * grass particle effect to match. Trigger callbacks collect eligible characters into a shared
 * list. While the blowing flag is set, each Update adds forward × speed to their PushVelocity and
 * then prunes characters that became inactive, died, or are appearing or returning. Start sizes
 * the particles from the object's z scale and speed, then starts a timing coroutine chosen by
 * modeId. SetupQuestData reads modeId from the quest data's atk value, so the mode only takes
 * effect if SetupQuestData has run before Start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;


/// <summary>
/// 風のエフェクト.
/// </summary>
public class Wind : PlacementObject
{
    //--------------------
    //定数
    //--------------------

    //移動モード
    public enum WindMode
    {
        NORMAL = 0,      //無限にふき続ける
        ChangeDeltaTime, //一定時間で逆方向に
        StopDeltaTime,   //一定時間で停止する
    }

    //--------------------
    //メンバー変数
    //--------------------
    //モードID
    private int modeId;

    private WindMode wm;

    //風の強さ
    [SerializeField]
    private float speed = 2.5f;
    //特定時間ごとに風の向き変更、停止を行うためのデルタ時間
    [SerializeField]
    private float windChangeTime = 6.0f;
    //風をふかすフラグ
    private bool blowing = true;
    //風の開始地点から伸びる距離
    private float distance;
    //パーティクル
    private ParticleSystem grassParticle;

    //対象のキャラクター
    private List<Character> charas = new List<Character>();

    //-----------------------
    //初期化、終了
    //-----------------------

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // A single object matched by its exact name gets speed 5.0 in place of the serialized
        // value. This must come before the particle setup, which scales from speed. SetWindSize
        // must also run before SetPerticleSystem, because the particle offset and lifetime read
        // distance.
        if (this.gameObject.name == "obj_00160039") // WindMapのみ
            this.speed = 5.0f;

        // 風の強さ調整
        SetWindSize();
        // 強さに応じてパーティクル調整
        SetPerticleSystem();
        // 風のデフォルトモード
        SetWindMode();
    }
    

    //-----------------------
    //更新
    //-----------------------
    protected override void Update()
    {
        //基底の更新
        base.Update();


        //消すリスト
        List<Character> delList = new List<Character>();

        //風の更新
        if (this.blowing)
        {
            // StartBlow and StopBlow run every frame but only set the particle emission rate; the
            // push itself is applied further down under the same flag.
            StartBlow();
        }
        else
        {
            StopBlow();
        }

        //オブジェクトにかかっているキャラクターたち
        foreach (Character c in charas)
        {
            // Null entries are skipped but stay in the list.
            if (c == null)
            {
                continue;
            }

            // 非アクティブであればリストから外す
            if (c.gameObject.activeInHierarchy == false)
            {
                // Entries are queued in delList rather than removed here, because removing from
                // charas while the foreach enumerates it would throw.
                delList.Add(c);
                continue;
            }

            // HPが0以下ならリストから外す(死掛け用救済)
            if (c.IsDead())
            {
                delList.Add(c);
                continue;
            }


            // プレイヤー専用処理
            Player p = c as Player;
            // Players that are appearing or returning are dropped from the list. Flying players
            // stay in the list but get no push this frame.
            if(p != null)
            {
                // 出現中or復活中
                if(p.IsAppearing || p.IsReturning) {
                    delList.Add(c);
                    continue;
                }
                // 飛行中 
                if (p.IsFlying()) {
                    continue;
                }
            }

            
            if (this.blowing)
            {
                // The push accumulates once per Update and is not scaled by frame time. With speed
                // 2.5 and the wind facing +z, a character in the volume gets (0, 0, 2.5) added to
                // PushVelocity every frame.
                c.PushVelocity += transform.forward * speed;
            }

        }

        foreach (Character del in delList)
        {
            //リストに存在しなければ飛ばす
            if (!charas.Contains(del))
            {
                continue;
            }
            charas.Remove(del);
        }
    }

    //------------------
    //コライダー
    //------------------

    //あたり判定
    protected override void OnTriggerEnter(Collider collider)
    {
        AddCharaFromCollider(collider);
    }
    //あたり判定
    protected void OnTriggerStay(Collider collider)
    {
        // Stay also adds, so a character that was rejected or pruned earlier (for instance while
        // appearing) is picked up again once it qualifies and is still inside.
        AddCharaFromCollider(collider);
    }

    //判定からはずれたときにキャラクターを取り外す
    protected void OnTriggerExit(Collider collider)
    {
        RemoveCharaFromCollider(collider);
    }

    //判定からキャラクターたちをcharasリストに追加する
    private void AddCharaFromCollider(Collider collider)
    {
        // Only colliders on the CharacterPusher layer count, and the character is taken from that
        // object's CharacterPushListener.parentChara.
        GameObject obj = collider.gameObject;
        int layer = obj.layer;
        //キャラクタプッシャーだけ
        if (layer == LayerMask.NameToLayer("CharacterPusher"))
        {

            //キャラクターを押すリスナーをとる
            CharacterPushListener cpl = obj.GetComponent<CharacterPushListener>();
            // A character is added at most once, and only if it is not an enemy (stageEnemyData is
            // null), not dead and, for a player, neither appearing nor returning.
            Character parentChara = cpl.parentChara;
            //キャラクターのポインタがなかったら
            if (parentChara == null)
            {
                return;
            }
            //キャラクターがすでに入っていたら
            if (charas.Contains(parentChara))
            {
                return;
            }
            //敵キャラクターだったら
            if (parentChara.stageEnemyData != null)
            {
                return;
            }
            //キャラクターが死んでいたら
            if (parentChara.IsDead())
            {
                return;
            }

            //対象キャラクター
            Player player = parentChara as Player;

            //プレイヤ専用処理
            if (player != null)
            {
                //登場中or復活中
                if(player.IsAppearing || player.IsReturning) {
                    return;
                }
            }

            //風の影響をうけるキャラクターに追加する.
            charas.Add(parentChara);
        }
    }
    
    //判定からキャラクターを外す
    private void RemoveCharaFromCollider(Collider collider)
    {
        GameObject obj = collider.gameObject;
        int layer = obj.layer;
        //キャラクタプッシャーだけ
        if (layer == LayerMask.NameToLayer("CharacterPusher"))
        {
            CharacterPushListener cpl = obj.GetComponent<CharacterPushListener>();
            // Removal mirrors the add path; a character not in the list is ignored.
            Character parentChara = cpl.parentChara;

            //親のキャラクターが null だったら
            if (parentChara == null)
            {
                return;
            }
            //親のキャラクターがリストに存在しなかったら
            if (!charas.Contains(parentChara))
            {
                return;
            }
            //親のキャラクターをリストから外す
            charas.Remove(parentChara);
        }
    }

    //----------------------
    //メソッド
    //----------------------
    //ある一定時間ごとに風の向きを変更する
    private IEnumerator WindReturnDeltaTime(float deltaTime)
    {
        while (true)
        {
            // The flip happens before the first wait, so in ChangeDeltaTime mode the wind starts
            // reversed and then turns 180° every deltaTime seconds.
            base.gameObject.transform.Rotate(0.0f, 180.0f, 0.0f);
            yield return new WaitForSeconds(deltaTime);
        }
    }
    //ある一定時間ごとに風を停止する
    private IEnumerator WindStopDeltaTime(float deltaTime)
    {
        while (true)
        {
            // The toggle also runs before the first wait. With windChangeTime 6, the wind is off
            // for the first 6 s, on for the next 6 s, and so on.
            if (this.blowing == false)
            {
                this.blowing = true;
            }
            else
            {
                this.blowing = false;
            }
            yield return new WaitForSeconds(deltaTime);
        }
    }
    //モード設定。デフォルト == Normal
    private void SetWindMode()
    {
        // modeId 0, or any value outside the enum, starts no coroutine, so the wind blows
        // constantly.
        switch ((WindMode)modeId)
        {
            case WindMode.NORMAL:
                break;
            case WindMode.ChangeDeltaTime:
                StartCoroutine(WindReturnDeltaTime(this.windChangeTime));
                break;
            case WindMode.StopDeltaTime:
                StartCoroutine(WindStopDeltaTime(this.windChangeTime));
                break;
        }
    }
    //
    private void SetPerticleSystem()
    {
        //パーティクルのCompnent取る↓
        GameObject obj = gameObject.transform.FindChild("GrassParticle").gameObject;

        if (obj != null)
        {
            // Worked example: with z scale 2 (distance 12) and speed 2.5, the particles move back
            // 8 along z. startSpeed gains 0.5, and startLifetime changes by −0.0625 + 1.2. At
            // speed 2 and distance 6, both the speed and lifetime adjustments are zero.
            this.grassParticle = obj.particleSystem;

            //ゲームオブジェクトの長さ伸ばしたら長さも伸ばす
            //距離 / 1.5(長さ)

            grassParticle.transform.Translate(0.0f, 0.0f, -this.distance / 1.5f);

            //スピード強化↓
            grassParticle.startSpeed += (this.speed - 2.0f);
            //被り解消↓
            grassParticle.startLifetime -= (this.speed - 2.0f) / 8.0f;

            //横に長くしたらマズイのでその調整↓
            grassParticle.startLifetime += (this.distance - 6.0f) / 5.0f;

            //パーティクルの調整終了
        }
    }

    private void SetWindSize()
    {
        // This is the volume's length: 6 units times the z scale, so a z scale of 2 gives 12.
        this.distance = base.transform.localScale.z * 6.0f;
    }

    //WindMoveからも呼び出すだろうpublicに変更
    public void ChangeWindDirection(float direction)
    {
        // Rotates about local y by the given degrees, relative to the current heading. This also
        // turns the push, since Update uses transform.forward.
        base.gameObject.transform.Rotate(0.0f, direction, 0.0f);
    }

    private void StopBlow()
    {
        if (grassParticle != null)
        {
            this.grassParticle.emissionRate = 0.0f;
        }
    }

    private void StartBlow()
    {
        if (grassParticle != null)
        {
            this.grassParticle.emissionRate = 25.0f;
        }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        var baseData = this.baseData as InGameManager.PlacementObject;
        if (baseData.generateData == null)
        {
            var wrodingMaster = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_PLACEOBJ_WIND_DONT_SET_STGOBJMASTER);
            return;
        }
        // The quest data's atk field is used as the mode index (0 NORMAL, 1 ChangeDeltaTime, 2
        // StopDeltaTime). Without generateData the mode stays NORMAL.
        this.modeId = baseData.generateData.atk;
    }
}
