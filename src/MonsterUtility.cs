/*
 * Tests whether monsters can target characters, finds related enemies by cluster id, and reads
 * monster and model ids as decimal digit fields. It also picks which defeated player becomes a
 * puppet. IsTargettableCharacterInRanges adds a horizontal distance check on top of
 * IsTargettableCharacter. Puppet.GetTargetSlotNo routes by co-op mode to one of three slot
 * searches, which share CheckPuppetableTarget and return -1 when nothing qualifies.
 */
using UnityEngine;
using static Refer;

public static class MonsterUtility
{
    /// <summary>
    /// ターゲット可能な対象なのか
    /// </summary>
    public static bool IsTargettableCharacter(Character chara)
    {
        if (chara == null)
        {
            return false;
        }
        if (chara.gameObject.activeInHierarchy == false)
        {
            return false;
        }
        if (chara.IsDead())
        {
            return false;
        }
        if (chara.IsTargetable == false)
        {
            return false;
        }

        // Enemies are excluded, so only non-enemy characters pass; players are also rejected while
        // appearing or returning.
        if (chara.IsEnemy())
        {
            return false;
        }

        Player player = chara as Player;
        if (player != null)
        {
            if (player.IsAppearing)
            {
                return false;
            }

            if (player.IsReturning)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// ターゲットに出来る＆指定位置近くのキャラなのか
    /// </summary>
    public static bool IsTargettableCharacterInRanges(Character chara, Vector3 pos, float range)
    {
        if (IsTargettableCharacter(chara) == false)
        {
            return false;
        }

        Vector3 dis = chara.myTransform.position - pos;
        dis.y = 0;

        // Squared range is compared with squared horizontal distance, so a character exactly at
        // range still passes. Example: range 5 and offset (3, 10, 4) give 25 after dropping y,
        // which is not above 25, so the result is true.
        if (Mathf.Pow(range, 2) < dis.sqrMagnitude)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 引数のステージの敵データからクラスターIdが一致する敵データを取得する
    /// </summary>
    public static InGameManager.Enemy GetEnemyDataFromClusterId(InGameManager.Enemy stageEnemyData, int clusterId)
    {
        InGameManager.Stage stage = null;
        // Finds the stage whose enemy list holds this entry, as judged by List.Contains. That
        // stage is then searched for the same group and the given cluster id; the result is null
        // if no stage or entry matches.
        foreach (var kv in InGameManager.I.stages)
        {
            if (kv.Value.enemies.Contains(stageEnemyData))
            {
                stage = kv.Value;
                break;
            }
        }

        if (stage != null)
        {
            InGameManager.Enemy enemyData = stage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.clusterId == clusterId);
            return enemyData;
        }

        return null;
    }

    /// <summary>
    /// 現在のステージの敵の中から、基準のステージ内の敵との外部同期情報からクラスターIDを使い相対的に取得する
    /// </summary>
    public static Monster GetMonsterFromOffsetClusterId(InGameManager.Enemy stageEnemyData, int offsetClusterId)
    {
        InGameManager.Stage stage;
        if (!InGameManager.I.stages.TryGetValue(InGameManager.I.currentStageId, out stage))
        {
            return null;
        }

        // Searches the current stage, not the stage holding stageEnemyData, for an entry in the
        // same group whose clusterId plus offsetClusterId equals stageEnemyData's clusterId.
        // Example: base clusterId 5 with offset 2 selects clusterId 3.
        InGameManager.Enemy enemyData = stage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.clusterId + offsetClusterId == stageEnemyData.data.clusterId);
        if (enemyData == null)
        {
            return null;
        }

        // Maps the table entry to a live character by matching group and the stageEnemyData
        // reference. Returns null when no enemy uses it, or when the match is not a Monster.
        foreach (Character chara in CharacterManager.I.GetEnemies())
        {
            if (chara.GroupID != stageEnemyData.data.group)
            {
                continue;
            }

            if (chara.stageEnemyData != enemyData)
            {
                continue;
            }

            return chara as Monster;
        }

        return null;
    }

    public static void SetMiniMapVisible(Character chara, bool isShow)
    {
        // Both minimap calls do nothing without a valid InGameManager.
        if (InGameManager.IsValid())
        {
            InGameManager.I.InGameUI.MiniMap.SetCharaMarkVisible(chara, isShow);
        }
    }

    public static void RemoveMiniMapEnemyMark(Character chara)
    {
        if (InGameManager.IsValid())
        {
            InGameManager.I.InGameUI.MiniMap.RemoveCharacter(chara);
        }
    }

    /// <summary>
    /// モンスターIDからプレイヤーが操作出来る人間型モンスターか？
    /// </summary>
    public static bool IsHuman(int monsterId)
    {
        // Example: 130012345 / 10000000 is 13, and 13 % 10 is 3, so the id counts as human.
        return (monsterId / 10000000) % 10 == 3; // モンスターID：[1]サイズ　[2]予備領域　[3]システム固定(3)　[4][5][6]モデルサイズ種類　[7][8][9]通し番号　[0]制御。
    }

    /// <summary>
    /// モデルIDからモデルタイプを取り出す。
    /// </summary>
    public static int GetModelType(int modelId)
    {
        // Drops the last digit and keeps the next three: 12345670 becomes 1234567, and 1234567 %
        // 1000 gives 567.
        return (modelId / 10) % 1000;
    }

    /// <summary>
    /// モデルIDからサイズタイプを取り出す。
    /// </summary>
    public static Monster.SizeType GetSizeType(int modelId)
    {
        // Everything above the lowest seven digits becomes the size type: 12345670 gives 1.
        return (Monster.SizeType)(modelId / 10000000);
    }

    /// <summary>
    /// スケルトンのモデルタイプ、モーションIDからアニメーション名を取得する。
    /// </summary>
    public static string GetAnimationName(int modelId, Monster.DefaultMotionId motionId)
    {
        return GetAnimationName(GetSizeType(modelId), GetModelType(modelId), motionId);
    }

    /// <summary>
    /// スケルトンのサイズタイプ、モデルタイプ、モーションIDからアニメーション名を取得する。
    /// </summary>
    public static string GetAnimationName(Monster.SizeType sizeType, int modelType, Monster.DefaultMotionId motionId)
    {
        int suffix = (int)motionId; // モーション種類：[1][2][3]

        int modeltype3 = 1000 * modelType; // モデル種類：[4][5][6]
        int sizetype = 1000000 * (int)sizeType; // モデルサイズ：[7][8][9]
        int typeprefix = 10000000; // 予約：[0]

        // Example: sizeType 1, modelType 23 and motionId 4 give 10000000 + 1000000 + 23000 + 4 =
        // 11023004, named anm_11023004. The format pads to at least eight digits.
        int monsterId = typeprefix + sizetype + modeltype3 + suffix;

        return "anm_" + monsterId.ToString("00000000");
    }

    public static Color GetElementColor(Refer.ElementType elementType)
    {
        // Light gets a fixed RGB of 101, 69, 49 out of 255; every other element gets white.
        return (elementType == Refer.ElementType.Light) ? new Color(101.0f / 255f, 69.0f / 255f, 49.0f / 255f) : Color.white;
    }

    public static class Puppet
    {
        /// <summary>
        /// A player qualifies only when it exists, is completely dead, is not appearing and is not
        /// an enemy.
        /// </summary>
        private static bool CheckPuppetableTarget(Player p)
        {
            if (p == null)
            {
                return false;
            }

            if (p.IsCompleteDead == false)
            {
                return false;
            }

            if (p.IsAppearing)
            {
                return false;
            }

            if (p.IsEnemy())
            {
                return false;
            }

            return true;
        }

        private static int GetTargetSlotNo_Coop2p()
        {
            if (!InGameManager.IsValid()) return -1;

            // 操作キャラ
            Player p1 = InGameManager.I.players[InGameManager.I.CurrentCharacterSlotNo];
            // 未操作キャラ
            Player p2 = InGameManager.I.players[CoopManager.I.buddyPlayerSlotNo];
            // 無効チェック
            if (null == p1 || null == p2) return -1;
            // どっちも全滅していたらパペット化は無効
            if (p1.IsDead() && p2.IsDead()) return -1;

            // パペット化対象のスロットNo
            int targetSlotNo = -1;

            // 操作中キャラ優先にチェックする
            if (CheckPuppetableTarget(p1))
            {
                targetSlotNo = p1.PlayerSlotNo;
            }
            else if (CheckPuppetableTarget(p2))
            {
                targetSlotNo = p2.PlayerSlotNo;
            }

            return targetSlotNo;
        }

        private static int GetTargetSlotNo_Coop4p()
        {
            if (!InGameManager.IsValid()) return -1;

            // Puppeting happens only while at least one non-enemy, non-appearing player is alive.
            // In that case, the first qualifying player in array order is chosen.
            bool isAliveMember = false;

            for (int i = 0; i < InGameManager.I.players.Length; i++)
            {
                Player p = InGameManager.I.players[i];

                if (p == null)
                {
                    continue;
                }

                if (p.IsEnemy())
                {
                    continue;
                }
                if (p.IsAppearing)
                {
                    continue;
                }

                if (p.IsAlive())
                {
                    isAliveMember = true;
                    break;
                }
            }

            if (isAliveMember)
            {
                for (int i = 0; i < InGameManager.I.players.Length; i++)
                {
                    Player p = InGameManager.I.players[i];

                    if (CheckPuppetableTarget(p))
                    {
                        return p.PlayerSlotNo;
                    }
                }
            }

            return -1;
        }

        private static int GetTargetSlotNo_Single()
        {
            if (!InGameManager.IsValid()) return -1;

            // Scans the first five helpers; entries that are not a Player cast to null and fail
            // CheckPuppetableTarget.
            for (int i = 0; i < 5; ++i)
            {
                // プレイヤーではなくサブキャラの可能性がある為変換に失敗した場合はnullになる
                Player p = CharacterManager.I.helpers[i] as Player;

                if (CheckPuppetableTarget(p))
                {
                    return p.PlayerSlotNo;
                }
            }

            return -1;
        }

        public static int GetTargetSlotNo()
        {
            // In co-op that is neither two-player nor four-player, the result is -1.
            if (CoopManager.IsValid() && CoopManager.I.IsCoop)
            {
                if (CoopManager.I.IsCoop2p)
                {
                    return GetTargetSlotNo_Coop2p();
                }

                if (CoopManager.I.IsCoop4)
                {
                    return GetTargetSlotNo_Coop4p();
                }
            }
            else
            {
                return GetTargetSlotNo_Single();
            }

            return -1;
        }
    }
}
