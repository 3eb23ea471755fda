/*
 * Runs the damage-attack quest UI. It adds up each player's damage by slot from AnyDamage events,
 * hooked onto each character as CharacterManager adds it. Every valid hit updates a damage
 * counter, multiplied by the quest's damage-up rate, and feeds the raw value to the grade. The
 * co-op room owner broadcasts the per-slot array every SyncTime seconds, and receivers replace
 * their array with it in SyncData. When the quest ends, collection stops and the capped total is
 * written into the in-game result as a string. Init runs from Awake and needs InGameManager,
 * CharacterManager and the serialized child UIs already in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGameDamageAttackQuest : QuestTypeEventListener,
                                          QuestTypeInterface.IDamageUpRatable
{
    [SerializeField]
    private Transform uiWndRoot;
    [SerializeField]
    private UI_DamageCounter uiDamageCounter;
    [SerializeField]
    private UI_TimeCounter uiTimeCounter;
    [SerializeField]
    private UI_Grade uiGrade;

    private int _damageUpRate = 1;

    /// <summary>
    /// 与ダメージ計算倍率
    /// </summary>
    int QuestTypeInterface.IDamageUpRatable.GetDamageUpRate
    {
        get { return _damageUpRate; }
    }

    /// <summary>
    /// 与ダメージ増加判定
    /// </summary>
    bool QuestTypeInterface.IDamageUpRatable.CanDamageUp(int attackerTeamId)
    {
        int myTeamId = Singleton<InGameManager>.I.UserTeamId;
        if (myTeamId != attackerTeamId)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Indexed by PlayerSlotNo. SyncData can swap it for the array received from the room owner.
    /// </summary>
    public long[] TotalDamageByPlayers { get; protected set; }

    public long GetTotalDamage
    {
        get
        {
            long total = 0;
            try
            {
                // Sums every slot with overflow checking. Both a total at or above
                // TotalDamageLimit and an overflowing sum give the limit, so the value shown and
                // stored never exceeds it.
                for (int i = 0; i < TotalDamageByPlayers.Length; ++i)
                {
                    total = checked(total + TotalDamageByPlayers[i]);
                }
                if (total >= TotalDamageLimit)
                {
                    total = TotalDamageLimit;
                }
            }
            catch (System.OverflowException)
            {
                total = TotalDamageLimit;
            }
            return total;
        }
    }

    protected virtual long TotalDamageLimit
    {
        get { return 9999999999999999L; }
    }

    protected virtual float SyncTime
    {
        get { return 1f; }
    }

    float currentTime = 0f;   //経過時間
    //ダメージデータをサーバに送信するか
    bool canCollectData = true; 


    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Update()
    {
        if (uiTimeCounter)
        {
            uiTimeCounter.TickTimer();
        }

        if (!canCollectData) return;

        // Time builds up in DeltaTime3D. When it reaches SyncTime (1 second by default), the data
        // is sent and the timer resets to zero, so any time past the threshold is dropped.
        currentTime += Singleton<TimeManager>.I.DeltaTime3D;
        if (currentTime >= SyncTime)
        {
            // SendDamageData returns early except for the co-op room owner, so only the owner's
            // client broadcasts.
            SendDamageData(Coop_Model_TotalDamage.State.Playing);
            currentTime = 0f;
        }
    }

    private void Init()
    {
        // The damage-up multiplier comes from questGameVal2 of the quest's generate data.
        _damageUpRate = Singleton<InGameManager>.I.generate.questGameVal2;
        // Every character added from now on gets OnAnyDamage attached through SetupDamageListener.
        Singleton<CharacterManager>.I.addCharacter += SetupDamageListener;

        int playerCount = Singleton<InGameManager>.I.players.Length;
        // One slot per entry in InGameManager.players. Hits from slots outside this range are
        // ignored in OnAnyDamage.
        TotalDamageByPlayers = new long[playerCount];
        for (int i = 0; i < TotalDamageByPlayers.Length; i++)
        {
            TotalDamageByPlayers[i] = 0;
        }
        uiDamageCounter.Init(false);
        // Adds zero so the counter shows its starting value.
        uiDamageCounter.AddDamage(0);
        uiTimeCounter.Init();

        uiGrade.Init();
        // Each grade-up plays the damage counter's burn effect, including silent grade changes
        // from SetScore(…, false).
        uiGrade.GradeUpped += (sender, grede) =>
        {
            uiDamageCounter.PlayBurnEffect();
        };

        canCollectData = true;
    }
    public override List<string> GetPreloadPaths()
    {
        var resultList = new List<string>();
        resultList.AddRange(uiDamageCounter.GetPreloadPath);
        resultList.AddRange(uiGrade.GetPreloadPath);

        // Adds each border's own sound once. Empty names are skipped, and so are paths already in
        // the list from the counter or grade.
        var scoreRankList = Singleton<InGameManager>.I.generate.scoreRankList;
        foreach (var scoreBorder in scoreRankList)
        {
            //効果音の名前が入っていないなら
            if (string.IsNullOrEmpty(scoreBorder.se)) continue;
            var se = AssetModel.Sound.GetAssetPath(scoreBorder.se);
            if (resultList.Contains(se)) continue;
            resultList.Add(se);
        }
        return resultList;
    }

    public override void OnHandnessTypeChanged(InGameEventChangeHandednessType ev)
    {
        ConfigModel.Param.FriendIconPos fip = Singleton<GlobalDataManager>.I.m_Config.friendIcon;

        // An unset friend-icon position is handled as right.
        if (fip == ConfigModel.Param.FriendIconPos.Unknown)
        {
            fip = ConfigModel.Param.FriendIconPos.R;
        }

        Transform tf = uiWndRoot.transform;

        // Puts the window on the side opposite the friend icon. Using the absolute x makes repeat
        // calls give the same result, so x = 120 becomes -120 for R and stays 120 for L.
        switch (fip)
        {
            // 右にしてあるので左にセットする
            case ConfigModel.Param.FriendIconPos.R:
                tf.SetLocalPositionX(Mathf.Abs(tf.localPosition.x) * -1);
                break;

            // 左にしてあるので右にセットする
            case ConfigModel.Param.FriendIconPos.L:
                tf.SetLocalPositionX(Mathf.Abs(tf.localPosition.x));
                break;
        }
    }

    //プレイヤー情報追加時に呼ばれるダメージイベント設定メソッド
    private void SetupDamageListener(Character addCharacter)
    {
        addCharacter.AnyDamage += OnAnyDamage;
    }

    /// <summary>
    /// A hit counts only while collecting, only when a Player lands it on a different team, and
    /// only when the player's slot is inside the array.
    /// </summary>
    private void OnAnyDamage(StageObject owner, StageObject attacker, DamageData damage)
    {
        if (!canCollectData)
        {
            return;
        }

        Player player = attacker as Player;
        if (player == null)
        {
            return;
        }

        if (owner.TeamID == attacker.TeamID)
        {
            return;
        }

        int slot = player.PlayerSlotNo;
        if (slot >= TotalDamageByPlayers.Length
            || slot < 0)
        {
            return;
        }

        int _damageValue;
        try
        {
            // Physical and element damage are added together. An overflowing sum is clamped to
            // int.MaxValue, and so is a slot total that overflows long.
            _damageValue = checked(damage.DamageValue + damage.ElementDamageValue);
        }
        catch (System.OverflowException)
        {
            _damageValue = int.MaxValue;
        }

        // 加算
        try
        {
            ref long target = ref TotalDamageByPlayers[slot];
            target = checked(target + _damageValue);
        }
        catch (System.OverflowException)
        {
            TotalDamageByPlayers[slot] = long.MaxValue;
        }
        //総ダメージにダメージ増加倍率をかける
        uiDamageCounter.AddDamage((long)_damageValue * _damageUpRate);
        uiGrade.AddScore(_damageValue, true);

    }

    // 他のプレイヤーからダメージを受け取る
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        var triggerData = model as Coop_Model_TotalDamage;
        if (triggerData != null)
        {
            SyncData(triggerData);
        }

        // Returns true for every model, whether or not it was a total-damage packet.
        return true;
    }

    public void SyncData(Coop_Model_TotalDamage model)
    {
        if (model == null)
        {
            return;
        }

        // Takes the received array reference as the local array, so later local hits are added
        // into it until the next sync replaces it.
        TotalDamageByPlayers = model.totalDamageByPlayer;

        if (model.syncState == Coop_Model_TotalDamage.State.Clear)
        {
            // When the Clear state arrives, receivers write the owner's final total into the
            // result.
            Singleton<InGameManager>.I.result.questStringGameVal = GetTotalDamage.ToString();
        }
        //総ダメージにダメージ増加倍率をかける
        uiDamageCounter.SetDamage(GetTotalDamage * _damageUpRate, false);

        int result = 0;
        try
        {
            // The grade uses int scores, so a total above int.MaxValue is clamped to int.MaxValue.
            result = checked((int)this.GetTotalDamage);
        }
        catch (System.OverflowException)
        {
            result = int.MaxValue;
        }
        uiGrade.SetScore(result);
    }

    //他のプレイヤーにダメージ送る
    Coop_Model_TotalDamage totalDamageModel = new Coop_Model_TotalDamage();  //データ送信用モデル
    private void SendDamageData(Coop_Model_TotalDamage.State syncState)
    {
        if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop || !Singleton<CoopManager>.I.IsRoomOwner())
        {
            return;
        }

        totalDamageModel.totalDamageByPlayer = TotalDamageByPlayers;
        totalDamageModel.dest_object_id = 1004;
        totalDamageModel.syncState = syncState;

        Singleton<CoopManager>.I.SendInGameStatePacketBroadcast(totalDamageModel, true);
    }

    public override void OnQuestCleared()
    {
        uiTimeCounter.gameObject.SetActive(false);
        // Stopping collection also ends periodic syncing and any further hits being counted,
        // because Update and OnAnyDamage both check this flag.
        canCollectData = false;
        Singleton<InGameManager>.I.result.QuestGameType = 20;
        Singleton<InGameManager>.I.result.questStringGameVal = GetTotalDamage.ToString();
        if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop || !Singleton<CoopManager>.I.IsRoomOwner())
        {
            return;
        }
        // The room owner sends a final packet in the Clear state so the other clients record the
        // same total.
        SendDamageData(Coop_Model_TotalDamage.State.Clear);
    }

    public override void OnQuestFailed()
    {
        uiTimeCounter.gameObject.SetActive(false);
        canCollectData = false;
        Singleton<InGameManager>.I.result.QuestGameType = 20;
        Singleton<InGameManager>.I.result.questStringGameVal = GetTotalDamage.ToString();
        if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop || !Singleton<CoopManager>.I.IsRoomOwner())
        {
            return;
        }
        // The failure path also sends the Clear state, so receivers take the same result-writing
        // branch in SyncData.
        SendDamageData(Coop_Model_TotalDamage.State.Clear);
    }
}
