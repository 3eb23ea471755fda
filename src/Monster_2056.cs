/*
 * Runs a boss that builds a damage score from double-sword parries and spear just guards, turning
 * every ten points into a stun message for its AI at most three times. It also pulls nearby
 * players into up to eight follower slots and drops one set of bullets on each friend in range.
 * Start registers the two damage kinds, creates and hides the slots, and reads both ranges from
 * skill data. SetupForceMovePolayer fills the slots, StartForceMovePlayer launches them, and
 * CatchPlayer runs the catch at each slot before hiding them again. OnActionEnd hides the slots
 * after every action, and a public event lets a linked part react when a combination skill starts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AI = AISystem;

public class Monster_2056 : BossMonster
{
    // AI Message名
    private const string AIMessageKye_StunStart = "StunStart";
    // ダメージデータ識別文字列
    private const string DamageDataParamMessage_DoubleSwordParry = "DoubleSwordParry";
    private const string DamageDataParamMessage_SpearJustGuard = "SpearJustGuard";
    // ActionObjectから呼び出す際のメソッド名
    string[] execActionObjectName = { "SetTargetable", "SetHitMode", "Visible", "SetupRotateSpeed","SetParameterBoolOrdering" };
    // AI Parameter名
    private const string ParameterKey_DamageScore = "DamageScore";
    private const string ParameterKey_StunCount = "StunCount";
    private const string ParameterKey_IsOneDamage = "IsOneDamage";
    // このｽｺｱ以上の攻撃を受けたら
    private const int DamageScore_DoubleSwordParry = 1;
    private const int DamageScore_SpearJustGuard = 2;
    private const int DamageScoreMax = 10;
    // スタンをさせる最大の回数
    private const int StunCountMax = 3;

    /// <summary>
    /// Raised by StartCombinationSkill; a linked part subscribes to it and forwards it to its own
    /// AI.
    /// </summary>
    public Action OnStartCombinationSkill;

    // ダメージデータのMessageとEnumの対応表
    private static Dictionary<string, int> enb;

    /// <summary>
    /// Keys passed to SetupDamageDataParam in Start and mapped back from each param's Message in
    /// GetDamageScore.
    /// </summary>
    private enum eDamageDataParamKey
    {
        DoubleSwordParry = 0,
        SpearJustGuard = 1
    }

    // 追従するTransform
    private Transform[] forceMoveAndCatchPlayerTransforms = new Transform[8];
    // 引っ張ってくるときの範囲
    private float forceMoveAndCatchPlayerRange = 5f;
    // メテオの範囲
    private float meteoRange = 5f;

    // SkillNumberにマジックナンバーを使用したくないので使用全く同じのが欲しい
    private enum eSkillNoType
    {
        /// <summary>
        /// Skill numbers whose ranges Start reads into meteoRange and forceMoveAndCatchPlayerRange;
        /// the 5f field values are only used until then.
        /// </summary>
        PlayersMeteo = 6,
        ForceMoveAndCatchPlayer = 9,
    }
    
    /// <summary>
    /// Hands the base class the method names listed in execActionObjectName.
    /// </summary>
    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }
    
    protected override void Start()
    {
        base.Start();
        // ダメージの管理
        DamageDataParam param = SetupDamageDataParam((int)eDamageDataParamKey.DoubleSwordParry);
        param.SetWeaponType(Refer.WeaponType.DoubleSword);
        param.SetSpecialActionType(Refer.SpecialActionType.Parry);
        param.Message = DamageDataParamMessage_DoubleSwordParry; // ダメージデータ識別文字列

        param = SetupDamageDataParam((int)eDamageDataParamKey.SpearJustGuard);
        param.SetWeaponType(Refer.WeaponType.Spear);
        param.SetSpecialActionType(Refer.SpecialActionType.JustGuard);
        param.Message = DamageDataParamMessage_SpearJustGuard; // ダメージデータ識別文字列

        // ForceMoveAndCatchで使うPositionを先に作っておく
        for (int i = 0; i < forceMoveAndCatchPlayerTransforms.Length; i++)
        {
            // Slots are named _pos_1 to _pos_8 and placed as children at the monster's origin; the
            // name is later passed to PlayEffect.
            GameObject gameObject = new GameObject(string.Format("ForceMoveAndCatchPlayer_pos_{0}", i + 1));
            Transform trans = gameObject.transform;
            trans.parent = myTransform;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;
            // Slot i is stored before SetupForceMovePlayerParam(i) is called with the same index,
            // so slot indices and parameter indices match.
            forceMoveAndCatchPlayerTransforms[i] = gameObject.transform;
            // ForceMoveAndCatchPlayerをActionObjectから呼び出すことが不可能なので
            // ここで送りだしておく
            SetupForceMovePlayerParam(i);
        }
        // ActionObjectからForceMoveとCatchを同時に発生させたいので
        // 初期化で実行することにした
        InitForceMoveAndCatchPlayer();
        // メテオの範囲
        meteoRange = GetEnemySkillRangeWithEnemySkillNo((int)eSkillNoType.PlayersMeteo);
        // 引っ張ってくるときの範囲
        forceMoveAndCatchPlayerRange = GetEnemySkillRangeWithEnemySkillNo((int)eSkillNoType.ForceMoveAndCatchPlayer);
    }

    /// <summary>
    /// 引っ張る袋・キャッチする袋を初期化し非アクティブにする
    /// </summary>
    private void InitForceMoveAndCatchPlayer()
    {
        // An inactive slot counts as free; the other slot methods only act on active slots.
        for (int i = 0; i < forceMoveAndCatchPlayerTransforms.Length; i++)
        {
            forceMoveAndCatchPlayerTransforms[i].gameObject.SetActive(false);
        }
    }

    protected override void SetupShadow()
    {
        // Bones are searched only while the list is empty, so repeated calls don't add the same
        // shadows twice.
        if (shadows.Count == 0)
        {
            string[] names = { "Root", "R_Weapon", "L_Weapon", "R_Leg", "L_Leg" };
            SearchShadows(names, myTransform, ref shadows);
        }
        base.SetupShadow(0.8f, false, false);
    }

    /// <summary>
    /// 動作終了時
    /// </summary>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);
        // 玉の処理を行っているので初期化しておく
        InitForceMoveAndCatchPlayer();
        // Restores the turn speed that an action may have changed; IsOneDamage is cleared next, so
        // the perfect-hit rule in Damage ends with the action.
        RotateSpeed = GetDefaultRotateSpeed();
        // 攻撃データの設定
        this.SetParameter(ParameterKey_IsOneDamage, false);
    }

    public override void PlayMotionRun()
    {
        // Running plays the walk motion instead.
        base.PlayMotionWalk();
    }

    /// <summary>
    /// ダメージ発生時に値の保持を行う（DoubleSwordパリィ）
    /// ※ダークゴーストと処理類似
    /// </summary>
    public override void DamageDataParamCallBack(DamageDataParam param, DamageData damageData)
    {

        base.DamageDataParamCallBack(param, damageData);

        // 何回スタンしてるか
        int stunCount = this.GetParameter<int>(ParameterKey_StunCount);
        // After the base handling, scoring stops for good once the stun count has reached
        // StunCountMax (3).
        if (stunCount >= StunCountMax)
        {
            return;
        }
        // The score keeps growing across hits; a Message not in the table adds 0.
        AddParameterInt(ParameterKey_DamageScore, GetDamageScore(param));

        // スコア取得
        int dmgScore = this.GetParameter<int>(ParameterKey_DamageScore);
        // Example: a score of 9 plus a spear just guard (2) gives 11, which is at least 10, so the
        // score resets to 0 and the extra point is dropped, StunCount goes up by one and the AI
        // receives StunStart.
        if (DamageScoreMax <= dmgScore)
        {
            // スコアリセット
            this.SetParameter(ParameterKey_DamageScore, 0);
            // スタン回数インクリメント
            AddParameterInt(ParameterKey_StunCount, 1);
            // スタン開始
            this.OnMessageTrriger(AIMessageKye_StunStart);
        }
    }

    /// <summary>
    /// ダメージデータに付与されたEnumで、ダメージスコアを返す
    /// </summary>
    private int GetDamageScore(DamageDataParam param)
    {
        string message = param.Message;

        // A null Message scores 0.
        if (message != null)
        {
            // message:enumの名で辞書をつくっておく
            // ダメージデータのMessageを辞書に引っ張ってEnumを取得する
            if (enb == null)
            {
                // The table is static and built on first use, so every instance shares it.
                enb = new Dictionary<string, int>(2)
                {
                    { Monster_2056.DamageDataParamMessage_DoubleSwordParry, (int)eDamageDataParamKey.DoubleSwordParry },
                    { Monster_2056.DamageDataParamMessage_SpearJustGuard  , (int)eDamageDataParamKey.SpearJustGuard }
                };
            }
            int keys;
            if (enb.TryGetValue(message, out keys))
            {
                // The switch turns the enum key back into points: DoubleSwordParry gives 1 and
                // SpearJustGuard gives 2.
                switch (keys)
                {
                    // パリィ
                    case (int)eDamageDataParamKey.DoubleSwordParry: return DamageScore_DoubleSwordParry;
                    // ジャストガード
                    case (int)eDamageDataParamKey.SpearJustGuard: return DamageScore_SpearJustGuard;
                }
            }
        }
        return 0;
    }

    // Pos・Range・Speed
    private void SetupForceMovePolayerOrdering(object[] args)
    {
        // Argument layout: [0] radius, [1] degree and [2] speed as boxed floats, then an optional
        // [3] effect id as a boxed int; unboxing needs these exact types.
        float radius = (float)args[0];
        float degree = (float)args[1];
        float speed = (float)args[2];
        // -1 means no effect id was passed, and SetupForceMovePolayer then uses its default.
        int effectId = -1;
        // 第4引数の有無
        if (args.Length >= 4)
        {
            effectId = (int)args[3];
        }
        this.SetupForceMovePolayer(radius, degree, speed, effectId);
    }

    // Pos・Range・Speed
    private void SetupForceMovePolayer(float radius, float degree, float moveSpeed, int effectId = -1)
    {
        // 初期化の実行
        InitForceMoveAndCatchPlayer();
        // STAGE側を操作しているかどうか
        if (!Singleton<CharacterManager>.IsValid())
        {
            // Without a character manager there are no players to search, so all slots stay hidden
            // by the init above.
            return;
        }
        // Playerを探して実行
        float forceMoveAndCatchPlayerRangeSqr = Mathf.Pow(forceMoveAndCatchPlayerRange, 2f);
        // indexChara counts filled slots; the loop stops once all eight are used, so any further
        // players are skipped.
        int indexChara = 0;
        List<Character> friends = Singleton<CharacterManager>.I.GetFriends();
        for (int i = 0; i < friends.Count && indexChara < forceMoveAndCatchPlayerTransforms.Length; i++)
        {
            // オブジェクトが無かったら何もしない
            Player player = friends[i] as Player;
            // Non-player friends, inactive players and players who are appearing or returning are
            // skipped.
            if (player == null || !player.gameObject.activeInHierarchy || player.IsAppearing || player.IsReturning)
            {
                continue;
            }
            // 距離計算
            Vector3 distance = player.myTransform.position - myTransform.position;
            distance.y = 0f;
            // 最大距離を超えている
            if (forceMoveAndCatchPlayerRangeSqr < distance.sqrMagnitude)
            {
                continue;
            }
            Transform trans = forceMoveAndCatchPlayerTransforms[indexChara];
            // アクティブにする
            trans.gameObject.SetActive(true);
            trans.position = player.myTransform.position;
            // SetupSteepMoveParamと同じ感じの追従を行う
            SetForceMovePlayerParam(indexChara, radius, moveSpeed, degree, trans, 0f);

            // Without an effect id the fixed default is used, and it stays set for the players
            // that follow.
            if (effectId == -1)
            {
                effectId = 9018;
            }
            PlayEffect(effectId, trans.name, Vector3.zero);
            // オブジェクトを増やした
            indexChara++;
        }
    }

    private void StartForceMovePlayer()
    {
        // SetupForceMovePolayer fills slots from index 0 upward, so cnt counts active slots and
        // matches each one's index.
        int cnt = 0;
        for (int i = 0; i < forceMoveAndCatchPlayerTransforms.Length; i++)
        {
            Transform trans = forceMoveAndCatchPlayerTransforms[i];
            // オブジェクトが無かったら何もしない
            if (!trans.gameObject.activeInHierarchy)
            {
                continue;
            }
            // スタートうちだしていく
            StartForceMovePlayerParam(cnt);
            cnt++;
        }
    }

    // Positionを置き換えてActionを実行する
    private void CatchPlayer(int key)
    {
        // Without a catch param for the key nothing happens, and the slots stay active.
        CatchParam catchParam = GetCatchParam(key);
        if (catchParam == null)
        {
            return;
        }
        // 元々のポジションを退避
        Vector3 tempPosition = catchParam.CatchTransform.position;
        // The single catch transform is moved onto each active slot in turn and CatchParamOnse
        // runs once per slot; afterwards the original position is restored and all slots are
        // hidden.
        for (int i = 0; i < forceMoveAndCatchPlayerTransforms.Length; i++)
        {
            Transform trans = forceMoveAndCatchPlayerTransforms[i];
            // オブジェクトが無かったら何もしない
            if (!trans.gameObject.activeInHierarchy)
            {
                continue;
            }
            // 繰り返し位置を置き換える
            catchParam.CatchTransform.position = trans.position;
            // １度だけ実行する
            CatchParamOnse(key);
        }
        // 元々のポジションを戻す
        catchParam.CatchTransform.position = tempPosition;
        // 全て捕まえたら、玉を非アクティブに戻す
        InitForceMoveAndCatchPlayer();
    }

    protected override void MonsterDropBulletOrdering(object[] args)
    {
        // Argument layout: [0] resource id, [1] use radius, [2] use max count, [3] drop time, [4]
        // drop max count, [5] drop radius, [6] attack id.
        int resourceID = (int)args[0];
        // use bullet range
        float useBulletRadius = (float)args[1];
        int useBulletMaxNum = (int)args[2];
        float dropTime = (float)args[3];
        // drop bullet range
        int dropBulletMaxNum = (int)args[4];
        float dropBulletRadius = (float)args[5];
        int attackId = (int)args[6];
        // プレイヤーの居る範囲にプレイヤー数個数分の隕石を降らせる
        float meteoRangeSqr = Mathf.Pow(meteoRange, 2f);
        List<Character> friends = Singleton<CharacterManager>.I.GetFriends();
        for (int i = 0; i < friends.Count; i++)
        {
            Character player = friends[i];
            // オブジェクトが無かったら何もしない
            if (!player.gameObject.activeInHierarchy)
            {
                continue;
            }
            // Only Player friends are checked for appearing or returning; other active friends in
            // range still get bullets.
            Player p = player as Player;
            if (p != null)
            {
                // 登場中か
                if (p.IsAppearing || p.IsReturning)
                {
                    continue;
                }
            }
            // 距離計算
            Vector3 distance = player.myTransform.position - myTransform.position;
            distance.y = 0f;
            // 最大距離を超えている
            if (meteoRangeSqr < distance.sqrMagnitude)
            {
                continue;
            }
            // 生成
            this.MonsterDropBullet(player, resourceID, useBulletRadius, useBulletMaxNum, dropTime, dropBulletMaxNum, dropBulletRadius, attackId);
        }
    }

    private void StartCombinationSkill()
    {
        if (OnStartCombinationSkill != null)
        {
            OnStartCombinationSkill();
        }
    }

    /// <summary>
    /// While IsOneDamage is set, the hit is marked perfect before the base damage runs.
    /// </summary>
    public override int Damage(DamageData damage)
    {
        // ダークゴーストの真実の瞳を使用したときに、GUARD以上が無いようにする
        if (this.GetParameter<bool>(ParameterKey_IsOneDamage))
        {
            // GUARD以上が無効
            damage.SetPerfect(this);
        }
        
        return base.Damage(damage);
    }
}
