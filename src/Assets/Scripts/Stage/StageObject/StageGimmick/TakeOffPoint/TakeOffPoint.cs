/*
 * Makes a takeoff spot that launches a player outward. Settings are read from the placement's
 * variable string, written as "key:value" pairs joined by '|'. SetupQuestData parses that string
 * into fields, and GetPreloadPaths reads the same string statically to collect effect asset paths.
 * Each trigger enter or stay event runs a chain of checks on the colliding Player. If all pass,
 * the player is put into a PlayerStateMoveOutside state aimed along its move direction, and a
 * takeoff effect is attached if one is set. Until SetupQuestData parses a job entry the weapon
 * mask is 0, so no player can take off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <para>離陸ポイント</para>
/// <para>配置するとステージ上に円が表示される。Y軸回転で指定の角度の扇状に見える。</para>
/// <para>指定ステージボックスの追加パラメータ</para>
/// <para>　job: 離陸可能ジョブID</para>
/// <para>　ef: 離陸時再生エフェクトID</para>
/// <para>　dist: 外側方向へ移動する距離を付加して計算する(ボックス押しのけ時、1ボックス分外側に移動する処理がある)</para>
/// <para>　angle: キャラクターが進む向きとの角度制限(0～180) 指定の角度差より大きくければ離陸できない</para>
/// <para>　colef: 障害物に当たったときの演出</para>
/// <para>　toh: 離陸時の高さ (マイナスの場合はデフォルト値を使用)</para>
/// <para>　camOff: カメラの高さ (マイナスの場合はデフォルト値を使用)</para>
/// </summary>
public partial class TakeOffPoint : PlacementObject
{
    /// <summary>
    /// Keys recognised in the variable string. Any other key is ignored.
    /// </summary>
    private const string EFFECT_KEY = "ef";
    private const string JOB_KEY = "job";
    private const string DISTANCE_KEY = "dist";
    private const string ANGLE_KEY = "angle";
    private const string DETECT_COLLISION_EFFECT_KEY = "colef";
    private const string TAKE_OFF_HEIGHT = "toh";
    private const string CAMERA_OFFSET = "camOff";

    /// <summary>
    /// For the -1 defaults, LetPlayerTakeOff only applies a value above 0; anything else leaves the
    /// state's or effect's own default.
    /// </summary>
    private int m_EffectId = -1;
    /// <summary>
    /// Bitmask of allowed weapon types, one bit per job id, built up by OR over every job entry.
    /// </summary>
    private int m_TargetWeaponType;
    private int m_CollisionEffectId = -1;
    private float m_AdditionalDistance = 0.0f;
    /// <summary>
    /// Largest allowed angle, in degrees, between this point's forward and the player's move
    /// direction. OnExtract clamps it to 0..180.
    /// </summary>
    private float m_Angle = 45.0f;
    private float m_TakeOffHeight = -1.0f;
    private float m_CameraOffsetHeight = -1.0f;
    
    /// <summary>プレロードアセットパスを作る</summary>
    public static List<string> GetPreloadPaths(InGameManager.PlacementObject po)
    {
        List<string> ret = new List<string>();
        // Only ef and colef entries whose value parses as an integer add an asset path; every
        // other key is skipped here.
        ExtractForVariable(strs =>
        {
            int v = 0;
            if (strs[0] == EFFECT_KEY && Int32.TryParse(strs[1], out v))
            {
                ret.Add(AssetModel.Effect.GetAssetPath(v));
            }
            else if (strs[0] == DETECT_COLLISION_EFFECT_KEY && Int32.TryParse(strs[1], out v))
            {
                ret.Add(AssetModel.Effect.GetAssetPath(v));
            }
        }, po.generateData.variable, new char[] { '|', ':' });
        return ret;

    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        
        ExtractForVariable(OnExtract, data.generateData.variable, new char[] { '|', ':' });
    }

    private void OnExtract(string[] array)
    {
        // Segments that don't split into exactly a key and a value are dropped.
        if (array.Length != 2)
        {
            return; // 壊れていたらスルー
        }
        switch (array[0])
        {
            case JOB_KEY:
            {
                // Cardクラスでは AttackType/WeaponClass/WeaponType を weaponType と呼んでいるので注意
                int v = 0;
                if (Int32.TryParse(array[1], out v))
                {
                    // Masking with 31 keeps the shift inside an int. For example, job 3 sets bit
                    // value 8, and job 35 maps to the same bit.
                    m_TargetWeaponType |= (1 << (v & 31));
                }
                break;
            }
            case EFFECT_KEY:
            {
                // A failed TryParse writes 0, which turns the effect off because only positive ids
                // are played.
                Int32.TryParse(array[1], out m_EffectId);
                break;
            }
            case DISTANCE_KEY:
            {
                // A failed parse gives 0, so no extra distance is added.
                float.TryParse(array[1], out m_AdditionalDistance);
                break;
            }
            case ANGLE_KEY:
            {
                float.TryParse(array[1], out m_Angle);
                // A failed parse gives 0 before the clamp, which leaves no angle tolerance at all.
                m_Angle = Mathf.Clamp(m_Angle, 0, 180);
                break;
            }
            case DETECT_COLLISION_EFFECT_KEY:
            {
                int.TryParse(array[1], out m_CollisionEffectId);
                break;
            }
            case TAKE_OFF_HEIGHT:
            {
                // A failed parse gives 0, which keeps the state's default height because only
                // positive heights are applied.
                float.TryParse(array[1], out m_TakeOffHeight);
                break;
            }
            case CAMERA_OFFSET:
            {
                float.TryParse(array[1], out m_CameraOffsetHeight);
                break;
            }
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        Check(other);
    }

    private void OnTriggerStay(Collider other)
    {
        // Checking on stay as well lets a player who entered while not eligible, for example not
        // yet in Move, take off once the conditions hold inside the trigger.
        Check(other);
    }

    private void Check(Collider other)
    {
        // ターゲットがまだキャラクターが付いてなかったらスルー
        Player player = other.gameObject.GetComponent<Player>();
        if (player == null)
        {
            return;
        }

        if (!CanPlayerTakeOff(player))
        {
            return;
        }

        LetPlayerTakeOff(player);
    }

    private bool CanPlayerTakeOff(Player player)
    {
        // Checks run in this order: stage manager present and in Playing, weapon bit set, player
        // not appearing, player in Move state, and direction within the angle.
        if (!Singleton<StageManager>.IsValid())
        {
            return false;
        }
        if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing)
        {
            return false;
        }

        if ((m_TargetWeaponType & (1 << (int)player.unit.Card.WeaponType)) == 0)
        {
            return false;
        }

        if (player.IsAppearing)
        {
            return false;
        }

        if (player.StateContext.CurrentState.GetID() != (int)Character.StateID.Move)
        {
            return false;
        }

        // Both directions are flattened to XZ and normalised, then the cosine is compared with
        // cos(m_Angle). With 45°, checkCos ≈ 0.707: a move 30° off forward (cos 0.866) passes and
        // one 60° off (cos 0.5) fails. With 180°, checkCos is -1, so any direction passes. A zero
        // move direction normalises to zero, giving cos 0.
        Vector3 myForward = Util.XZ(myTransform.forward);
        double cos = Vector3.Dot(myForward.normalized, Util.XZ(player.MoveDirection).normalized);
        double checkCos = Math.Cos(m_Angle * Math.PI / 180);
        if (cos < checkCos)
        {
            return false;
        }

        return true;
    }

    private void LetPlayerTakeOff(Player player)
    {
        Vector3 axis = player.GetCollisionCenterPosition();
        Vector3 dir = player.MoveDirection;
        // The target is the collision centre plus MoveDirection times twice the sum of both radii
        // and dist. With radii 0.5 and 1.5, dist 1 and a unit direction, that is 6 units ahead.
        Vector3 targetPos = axis + dir * 2f * (player.GetRadius() + this.GetRadius() + m_AdditionalDistance);
        var state = new PlayerStateMoveOutside(player, targetPos);
        // Each optional setting reaches the state only when positive; otherwise the state keeps
        // its own value.
        if (m_CollisionEffectId > 0)
        {
            state.SetDetectCollisionEffect(m_CollisionEffectId);
        }

        if (m_TakeOffHeight > 0)
        {
            state.SetOffsetHeight(m_TakeOffHeight);
        }

        if (m_CameraOffsetHeight > 0)
        {
            state.SetCameraOffsetHeight(m_CameraOffsetHeight);
        }
        player.StateContext.SetState(state, true);

        if (m_EffectId > 0)
        {
            // The effect is parented to the player with its local transform reset, so it stays
            // centred on the player and follows it.
            EffectController effect = Singleton<EffectManager>.I.Create(m_EffectId, player.myTransform);
            effect.Parent = player.myTransform;
            effect.LocalPosition = Vector3.zero;
            effect.LocalRotation = Quaternion.identity;
            effect.LocalScale = Vector3.one;
        }
    }
}
