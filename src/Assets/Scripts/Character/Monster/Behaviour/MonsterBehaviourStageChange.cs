/*
 * Moves the quest on to the next stage when a monster's stage-change behaviour fires, and pauses
 * the battle around that move. On the room owner only, Update calls StageChange every frame once
 * stageChangable is true. StageChange needs a positive next stage id and the stage manager in its
 * playing state; it then sets the flag and asks the stage manager to change stage.
 * StageChangeEffectable switches the battle UI on or off and holds the player, the other enemies
 * and the playing state.
 */
using UnityEngine;
using System.Collections.Generic;

//ステージ遷移処理基底
public class MonsterBehaviourStageChange : MonsterBehaviour
{
    ////ステージ遷移処理が可能かどうかのフラグ
    public bool stageChangable = false;

    public MonsterBehaviourStageChange(Monster owner) : base(owner) {}

    public override void Update()
    {
        // Only the room owner starts the change; after the first accepted call the flag stays
        // true, so this runs again each frame.
        if (stageChangable && Singleton<CoopManager>.I.IsRoomOwner()) StageChange();
    }

    public override MonsterBehaviour.BehaviourType GetBehaviourType()
    {
        return MonsterBehaviour.BehaviourType.StageChange;
    }

    //遷移先がクエストのステージリストに存在しているか
    public bool IsChangeNextStage()
    {
        // Ids of zero or below mean no destination; GetNextStageId returns 0 when there is no
        // owner.
        return 0 < GetNextStageId();
    }

    public void StageChange()
    {
        //遷移先ステージが存在しなかったら実行しない
        if (!IsChangeNextStage()) return;

		// The change is only requested while the stage is in its playing state; in any other state
		// nothing happens and the flag is left as it was.
		StageManagerStatePlaying Playing = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
		if(Playing != null)
		{
			stageChangable = true;
			Singleton<StageManager>.I.ChangeStage(GetNextStageId(), -1, Vector3.forward);
		}
    }

    public virtual int GetNextStageId()
    {
        // Subclasses may override this; with a null owner, 0 makes IsChangeNextStage false.
        return owner != null ? owner.GetNextStageId() : 0;
    }


    //プレイヤーの攻撃処理を無効
    public void StageChangeEffectable(bool enable)
    {
        //UI
        if (Singleton<InGameManager>.IsValid())
        {
			// Damage numbers, cut-ins and skill buttons are cleared and touch input is released
			// whatever the value of enable; only UI and stick visibility follow it.
			Singleton<InGameManager>.I.InGameUI.ClearDamageFont();
			Singleton<InGameManager>.I.InGameUI.ResetSkillCutIn();
			Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(enable);
            Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(enable);
            Singleton<InGameManager>.I.virtualStick.OnTouchUpArrowAction();
            Singleton<InGameManager>.I.virtualStick.powerController.SetSkillVisible(false);
        }

        //プレイヤー
        if (Singleton<CharacterManager>.IsValid())
        {
            if(Singleton<CharacterManager>.I.myChara != null)
            {
                // The local player is put into idle in both directions.
                Singleton<CharacterManager>.I.myChara.Idle(false);
            }

            var characters = Singleton<CharacterManager>.I.characters;

            for (int i = 0; i < characters.Count; ++i)
            {
                Character c = characters[i];
                if (c == null) continue;
                c.HideHpBar();
            }
        }

        //オブジェクト
        if (Singleton<StageManager>.IsValid())
        {
            if (Singleton<StageManager>.I.StateContext != null)
            {
                var Playing = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
                if (Playing != null)
                {
                    // While effects are disabled, the playing state is told to wait for
                    // characters.
                    Playing.SetWaitCharacter(!enable);
                }
            }

            var stageObjects = Singleton<StageManager>.I.stageObjects;

            for(int i = 0; i < stageObjects.Count; ++i)
            {
                StageObject s = stageObjects[i];
                if (s == null) continue;
                s.HideHpBar();
            }
        }


        //モンスター
        List<Character> enemyList = Singleton<CharacterManager>.I.GetEnemies();
        // The owning monster and dead enemies are skipped; every other enemy goes idle and stops
        // thinking while enable is false.
        for (int i = 0; i < enemyList.Count; ++i)
        {
            Character e = enemyList[i];

            if (e == owner) continue;
            if (e.IsDead())continue;

            e.Idle(false);

            if (e.controller != null)
            {
                e.controller.isStopThinking = !enable;
            }
        }
    }

}
