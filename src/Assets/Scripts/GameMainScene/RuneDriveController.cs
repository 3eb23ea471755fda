/*
 * Tracks a player's rune drive energy on a 0 to 10000 scale and which rune, if any, is equipped.
 * Energy starts full. Each TryUpdateTimer call checks IsEnableRuneDrivePower and switches rune
 * passive effects off when the player is not eligible. Otherwise it drains energy by the equipped
 * rune's cost per second or regains it at the master-data rate, firing the update, empty and
 * filled callbacks on change. SetEquipRune marks one rune as equipped and broadcasts the choice in
 * synchronized co-op, and Init binds each rune to its passive skill.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ルーンドライブ制御クラス
/// 
/// ルーンドライブの溜める・確認、発動中、発動
/// 等を管理する
/// </summary>
public class RuneDriveController
{
    private const int MAX_ENERGY = 10000;

    private float m_CurrentEnergy;
    private readonly Player Owner;

    // マスターデータから取得
    private readonly RuneDriveParam[] m_RuneParams;
    /// <summary>
    /// Energy regained per second of 3D time while no rune is equipped.
    /// </summary>
    private readonly int m_EnergyIncreaceVal;

    // ルーンエネルギーが切れたとき
    private Action m_OnEmpty = null;
    // ルーンエネルギーがMaxのとき
    private Action m_OnFilled = null;
    // ルーンを決定したとき
    private Action m_OnUpdateRune = null;

    // QTE演出中かどうか
    private bool isQTEPlaying = false;


    /// <summary>
    /// コンストラクタ
    /// </summary>
    public RuneDriveController(Player player, CardModel.Param.RuneDriveData runeDriveData)
    {
        // With no rune data, RuneParams stays null and the regain rate stays zero.
        if (runeDriveData != null)
        {
            m_RuneParams = runeDriveData.runeParams;
            m_EnergyIncreaceVal = runeDriveData.energyIncrease;
        }

        Owner = player;
        m_CurrentEnergy = MAX_ENERGY; // 初期値はEnergyMax

    }

    //--------------------------------
    public RuneDriveParam[] RuneParams
    {
        get { return m_RuneParams; }
    }

    private int EnergyIncreaceVal
    {
        get { return m_EnergyIncreaceVal; }
    }


    //--------------------------------
    /// <summary>
    /// 残りエネルギー割合
    /// </summary>
    public float EnergyRemainPer
    {
        // For example, 2500 energy gives 0.25.
        get { return m_CurrentEnergy / (float)MAX_ENERGY; }
    }

    /// <summary>
    /// 装備中のルーン
    /// </summary>
    public RuneDriveParam EquippedRune
    {
        get;
        private set;
    }


    //------------------------------------------------------
    // メソッド

    /// <summary>
    /// 初期化
    /// CharaModel.cs:SetupCharacterModelAsync 内で呼び出される。
    /// </summary>
    public void Init(List<PassiveSkill> passiveList)
    {
        // パッシブスキル設定
        EquippedRune = null;

        // Each rune whose PassiveSkillId matches a passive is re-initialised and bound to it.
        // Runes with no matching passive are skipped and keep their current flags.
        for (int i = 0; i < passiveList.Count; ++i)
        {
            PassiveSkill ps = passiveList[i];
            for (int j = 0; j < Util.Size(RuneParams); j++)
            {
                // ルーン枠に入ってない
                RuneDriveParam prm = RuneParams[j];
                if (prm == null) continue;


                if (prm.PassiveSkillId == ps.SkillId)
                {
                    prm.Init(ps);
                }
            }
        }
    }


    /// <summary>
    /// ルーン発動条件等もろもろチェック＋ゲージ計算
    /// </summary>
    public void TryUpdateTimer()
    {
        //-------------------------------
        // SP回復有効判定

        // 回復有効判定
        if (!IsEnableRuneDrivePower())
        {
            // 回復無効
            // PickUpなど無効化
            SetEnableRuneEffective(false);
            // When the player is not eligible, every rune's passive effect is switched off and
            // energy is left unchanged. Otherwise effects are switched back on and the gain or
            // drain from GetEnergyAddVal is applied.
            return;
        }

        // 読み込み完了と同時に、
        // 有効化する
        SetEnableRuneEffective(true);




        //-------------------------------
        // SP回復処理

        // 回復量計算
        float calcVal = GetEnergyAddVal();


        // Add
        if (calcVal != 0)
        {
            // 変更した
            AddEnergy(calcVal);
        }
    }


    /// <summary>
    /// エネルギーを最大に戻す
    /// </summary>
    public void ResetEnergy()
    {
        m_CurrentEnergy = MAX_ENERGY;
        // Only the update callback fires here, not the filled one.
        Util.SafeInvoke(m_OnUpdateRune);
    }


    /// <summary>
    /// 回復量を返す
    /// 減っていた場合は、マイナス値を返す
    /// </summary>
    private float GetEnergyAddVal()
    {
        float calcVal = 0f;
        // An equipped rune drains by its cost and nothing is regained, so energy can only fall
        // while a rune is worn.
        if (IsEquippedRune())
        {
            // 装備中
            calcVal = -1 * GetCurrentEnergyCost();
        }
        else
        {
            // 未装備
            calcVal = GetEnergyHealVal();
        }


        // Scaling by the 3D delta makes the rates per second: cost 500 at a 0.02 s frame gives
        // -10.
        calcVal *= Singleton<TimeManager>.I.DeltaTime3D;

        return calcVal;

    }

	// ルーン ゲージ
    private void AddEnergy(float val)
    {
        // The value is clamped to 0..10000, and callbacks fire only when it moved, so resting at a
        // bound never repeats them. From 9990 with +20, the value becomes 10000 and both update
        // and filled fire, and the next call changes nothing. Reaching zero only raises m_OnEmpty
        // and does not unequip anything here.
        float oldRate = m_CurrentEnergy;

        // gauge増加
        m_CurrentEnergy = Mathf.Clamp(m_CurrentEnergy + val, 0, MAX_ENERGY);

        if (oldRate != m_CurrentEnergy)
        {
            Util.SafeInvoke(m_OnUpdateRune);

            if (m_CurrentEnergy <= 0)
            {
                Util.SafeInvoke(m_OnEmpty);
            }
            else if (m_CurrentEnergy >= MAX_ENERGY)
            {
                Util.SafeInvoke(m_OnFilled);
            }
        }
    }



    //-----------------------
    // ルーン消費
    private int GetCurrentEnergyCost()
    {
        if (EquippedRune == null) return 0;

        return EquippedRune.EnergyCost;
    }

    // ルーン 回復
    private int GetEnergyHealVal()
    {
        return EnergyIncreaceVal;
    }

    //--------------------------
    // コールバック登録
    public void SetDelegates(Action onEmpty, Action onFilled, Action onUpdateRune)
    {
        m_OnEmpty = onEmpty;
        m_OnFilled = onFilled;
        m_OnUpdateRune = onUpdateRune;
    }

    private bool IsEquippedRune()
    {
        return (this.EquippedRune != null);
    }



    /// <summary>
    /// ルーンをセットする
    /// (ルーン選択ＵＩから呼ばれる)
    /// </summary>
    public void SetEquipRune(int id)
    {
        RuneDriveParam equipRune = null;

        // A negative id unequips every rune.
        bool val = (id >= 0);

        for (int i = 0; i < Util.Size(RuneParams); i++)
        {
            RuneDriveParam prm = RuneParams[i];
            if (prm == null) continue;

            // Every rune whose Id matches is flagged. If ids repeat, the last match becomes
            // EquippedRune.
            bool equip = val && prm.Id == id;
            // SetEquippedFlag also applies the effect at once, before the next TryUpdateTimer
            // rechecks eligibility.
            prm.SetEquippedFlag(equip, Owner);

            if (equip)
            {
                equipRune = prm;
            }
        }

        this.EquippedRune = equipRune;

        // The packet is sent after EquippedRune is updated, including when nothing matched.
        SendEquipRunePacket(this.EquippedRune);
    }


    // ルーンドライブ有効無効（PickUp考慮)
    private void SetEnableRuneEffective(bool isEffective)
    {
        for (int i = 0; i < Util.Size(RuneParams); i++)
        {
            if (RuneParams[i] == null) continue;
            RuneParams[i].SetEnableEffective(isEffective, Owner);
        }
    }



    //-----------------------
    // ルーンが収束完了・破棄
    public void OnCompleteCharaChangeApper()
    {
        SetEnableRuneEffective(true);
    }

    public void OnBeforeCharaChangeReturn()
    {
        SetEnableRuneEffective(false);
    }


    //-----------------------
    // QTE判定
    public void OnQTE(bool isStart)
    {
        // While a QTE plays, IsEnableRuneDrivePower returns false and effects stay off. Ending the
        // QTE re-enables them.
        this.isQTEPlaying = isStart;

        // 回復処理
        SetEnableRuneEffective(!isStart);
    }


    //-----------------------
    // ルーンドライブ回復条件判定

	// ルーンドライブ回復条件判定
    public bool IsEnableRuneDrivePower()
    {
        // ：バーストルーンドライブ演出中 (ローカル)
        // 　※バーストルーンドライブ演出中以外にエネルギーを回復させる設計
        if (this.isQTEPlaying) return false;


        if (Owner == null)
        {
            return false;
        }

        // 死亡中、覚醒中
        if (Owner.IsDead() || Owner.IsResurrection())
        {
            return false;
        }

        // 帰還中、出現中、敵パペットは、不可
        if (Owner.IsReturning ||
            Owner.IsAppearing ||
            Owner.IsEnemyPuppet ||
            !Owner.gameObject.activeSelf)
        {
            return false;
        }

		// サポート超必殺技 発動中
        if (Owner.IsAutoSupportSkillActive)
        {
            return false;
        }

        // ユーザ操作でない
        if (!Owner.controller.IsUser())
        {
            // Only user-controlled players gain or spend energy.
            return false;
        }


        // 必殺技 発動中(演出なし)
        // QTE詠唱中 に 演出遷移
        if (Singleton<InGameManager>.IsValid())
        {
            if (Singleton<InGameManager>.I.IsStartQuickTimeEvent() || Singleton<InGameManager>.I.IsJudgeQuickTimeEvent())
            {
                // QTE判定中なので、不可
                return false;
            }
        }

        return true;
    }


	// UI コントロール可能
    public bool CanControllRuneDriveUI()
    {
        // Builds on IsEnableRuneDrivePower and adds stage-state, character-state and pause
        // conditions.
        if (Owner == null || !Singleton<StageManager>.IsValid() || !Singleton<InGameManager>.IsValid())
        {
            return false;
        }

        // 回復不可条件スルー
        if (!IsEnableRuneDrivePower())
        {
            return false;
        }


        //------------------------------------
        // ステート除外
        IStateContext stageCtx = Singleton<StageManager>.I.StateContext;
        if (Util.IsValid(stageCtx))
        {
            // Any stage state other than Playing blocks the UI.
            switch (stageCtx.CurrentState.GetID())
            {
                case (int)StageManager.StateID.Playing:
                    break;
                default:
                    return false;
            }
        }

        // キャラクターステート
        IStateContext ownerCtx = Owner.StateContext;
        if (Util.IsValid(ownerCtx))
        {
            int stateId = ownerCtx.CurrentState.GetID();
            if (stateId == (int)CharacterState.Id.BOUNCE)                       // 吹き飛ばされ中は、操作不能
            {
                return false;
            }

			// コントロール可能ステートじゃない
            CharacterState cs = ownerCtx.CurrentState as CharacterState;
            if (cs != null && !cs.IsEnableControl()) return false;
        }

		// ポーズ中はNG
        if (Singleton<InGameManager>.I.IsDuringPause)
        {
            return false;
        }


        return true;
    }



    /// <summary>
    /// ルーンドライブを装備したパケットを送信する。
    /// ルーンを装備しなかった場合は送信しない
    /// </summary>
    /// <param name="rune">IsDead()が複数回呼ばれてしまう為に現在装備中のルードドライブを引数に渡します。</param>
    private void SendEquipRunePacket(RuneDriveParam rune)
    {
        if (!CoopManager.IsSynchronize)
        {
            return;
        }

        // Puppet copies do not broadcast; only an original or standalone owner does.
        if (!Owner.IsOriginal && !Owner.IsStandalone)
        {
            return;
        }

        // When no rune is equipped, -1 is sent as runeId.
        int id = -1;

        if (rune != null)
        {
            id = rune.Id;
        }

        Coop_Model_RuneDriveSet model = new Coop_Model_RuneDriveSet();
        model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(Owner);
        model.runeId = id;
        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_RuneDriveSet>(model);
    }
}
