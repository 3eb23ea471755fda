/*
 * Runs a quick time event against the owner through the game's QuickTimeEventManager. StartEvent
 * clears the user players' statuses and every character's bullets, then installs the judge and
 * complete callbacks and starts the event. Each judge result either rolls the local player's
 * character or hits it with the owner's current attack. The final result is passed to the owner.
 * The interface methods forward to the manager only while an event is running, and a disabled
 * follower object parented to the owner carries the camera animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MonsterBehaviourQTE : MonsterBehaviour
{
    /// <summary>
    /// Stays null when InGameManager is not valid at Setup. Every method then does nothing, and
    /// IsActiveQTE and IsDamageFlag report false.
    /// </summary>
    private QuickTimeEventManager qteMgr;
    private bool damageFlag = false;
    private FollowingTransform followingTransform;

    public MonsterBehaviourQTE(Monster owner) : base(owner)
    { }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.QTE;
    }

    public override void Setup()
    {
        if (Singleton<InGameManager>.IsValid())
        {
            qteMgr = Singleton<InGameManager>.I.QuickTimeEventManager;
        }

        // Unity runs Awake inside AddComponent on this new active object, so myTransform is set
        // before it is parented to the owner. The component starts disabled, so its per-frame
        // follow does not run.
        GameObject go = new GameObject("TargetCamera");
        followingTransform = go.AddComponent<FollowingTransform>();
        followingTransform.myTransform.parent = owner.myTransform;
        followingTransform.enabled = false;
    }

    public override void Update()
    {
    }

    public override void OnDestroy()
    {
        EndEvent();
    }

    public void ResetEvent()
    {
        if (qteMgr != null)
        {
            qteMgr.Reset();
        }
    }

    public void StartEvent()
    {
        if (qteMgr == null)
        {
            return;
        }

        // プレイヤーのステータス異常を除外
        List<Character> chrList = Singleton<CharacterManager>.I.GetUserPlayers();
        // All user players lose every status before the event, not only the local one.
        for (int i = 0, max = chrList.Count; i < max; i++)
        {
            Character chr = chrList[i];
            if (chr == null)
                continue;

            chr.RemoveStatusAll();
        }

        // 出しているバレットを除去
        List<Character> charaList = Singleton<CharacterManager>.I.GetCharas();
        for (int i = 0, max = charaList.Count; i < max; i++)
        {
            Character chara = charaList[i];
            if (chara == null)
                continue;

            chara.RemoveAllBullets(false);
        }

        // QTE開始
        qteMgr.InputJudge = QuickTimeEventInputJudge;
        qteMgr.InputComplete = QuickTimeEventInputComplete;
        qteMgr.StartEvent();
    }

    /// <summary>
    /// QTEをマニュアル操作で行う用.
    /// </summary>
    /// <param name="isManual">If set to <c>true</c> is manual.</param>
    public void StartEvent(bool isManual)
    {
        StartEvent();

        // IsManual is set after the event has started, and only when a manager exists.
        if (qteMgr != null)
        {
            qteMgr.IsManual = isManual;
        }
    }

    public void PlayerStartAction()
    {
        if (qteMgr == null)
        {
            return;
        }

        qteMgr.PlayerStartAction();
    }

    public void SetDamageFlag(bool flag)
    {
        if (qteMgr == null)
        {
            return;
        }

        damageFlag = flag;
    }

    public bool IsDamageFlag{ get{ return qteMgr != null && damageFlag; } }

    public void EndEvent()
    {
        if (!IsActiveQTE)
        {
            return;
        }

        // damageFlag is reset together with the event. When no event is running, neither of them
        // changes.
        qteMgr.EventEnd();
        damageFlag = false;
    }

    private void QuickTimeEventInputJudge(QuickTimeEventBase judge)
    {
		// Outside co-op, the time scale is set back to 1 on every judge and on completion. In
		// co-op it is left as it is.
		if (!Singleton<CoopManager>.I.IsCoop)
        	Singleton<TimeManager>.I.SetTimeScale(1);

        if (judge.IsSuccess())
        {
            OnJudgeSuccess(judge);
        }
        else
        {
            OnJudgeFailed(judge);
        }
    }

    private void QuickTimeEventInputComplete(bool isSuccess)
    {
		if (!Singleton<CoopManager>.I.IsCoop)
        	Singleton<TimeManager>.I.SetTimeScale(1);
        if (isSuccess)
        {
            OnCompleteSuccess();
        }
        else
        {
            OnCompleteFailed();
        }
    }

    public void OnJudgeSuccess(QuickTimeEventBase judge)
    {
        // Event types 2 to 5 roll the local player right, left, up or down respectively. Any other
        // type only sends the success message.
        if (judge.EventType == 2 ||
            judge.EventType == 3 ||
            judge.EventType == 4 ||
            judge.EventType == 5)
        {
            // QTE用の回避
            Character target = Singleton<CharacterManager>.I.myChara;
            if (IsValidTarget(target))
            {
                var controller = target.controller as UserController;
                if (controller != null)
                {
                    var rollingDirection = Vector3.up;
                    switch (judge.EventType)
                    {
                        case 2: rollingDirection = Vector3.right; break;
                        case 3: rollingDirection = -Vector3.right; break;
                        case 4: rollingDirection = Vector3.up; break;
                        case 5: rollingDirection = -Vector3.up; break;
                    }
                    controller.SetRollingDirection(rollingDirection);
                    controller.Rolling();
                }
            }
        }
        owner.OnMessageTrriger("OnJudgeSuccessQTE");
    }

    public void OnJudgeFailed(QuickTimeEventBase judge)
    {
        // 攻撃をくらわせる
        Character target = Singleton<CharacterManager>.I.myChara;
        // The player is hurt only when alive and the owner has a current attack.
        if (IsValidTarget(target) && owner.currentAttack != null)
        {
            var atkData = AttackTable.Datas[owner.currentAttack.attackId];
            for (int i = 0; i < atkData.hitDatas.Count; i++)
            {
                // One collision is built for each hit entry of the attack and applied at once. An
                // attack with three entries therefore hurts the player three times.
                var atkInfo = AttackCollision.CreateAttackBoxCollision(owner, target.gameObject, atkData, i, Vector3.zero, Vector3.zero, string.Empty, 1.0f);
                target.BeHurt(target.gameObject, atkInfo);
            }
        }
        owner.OnMessageTrriger("OnJudgeFailedQTE");
    }

    public void OnCompleteSuccess()
    {
        owner.OnCompleteSuccessQTE();
    }

    public void OnCompleteFailed()
    {
        owner.OnCompleteFailedQTE();
    }

    #region Interface

    public void SetQuickTimeEvent(int id)
    {
        if (!IsActiveQTE)
            return;

        qteMgr.SetQuickTimeEvent(id);
    }

    public void ShuffleCommands()
    {
        if (!IsActiveQTE)
        {
            return;
        }

        qteMgr.ShuffleCommands();
    }

    public void StartJudge()
    {
        if (!IsActiveQTE)
        {
            return;
        }

        qteMgr.StartJudge(owner);
    }

    public void SetNextIconManually()
    {
        if (!IsActiveQTE)
            return;

        qteMgr.SetNextIconManually();
    }

    public bool IsActiveQTE { get { return qteMgr != null && qteMgr.IsEventTime; } }

    public int GetQTECurrentIndex()
    {
        if (!IsActiveQTE)
        {
            // A value of -1 marks that no event is running.
            return -1;
        }

        return qteMgr.CurrentIndex;
    }

    #endregion

    bool IsValidTarget(Character target)
	{ 
		return target != null && !target.IsDead();
	}

    #region 演出

    public void PlayTargetCamera()
    {
		Character target = Singleton<CharacterManager>.I.myChara;
		if (!IsValidTarget(target)) return;

        GameObject cameraPartsRoot = owner.GetActionSkillPlayCamera();

        if (cameraPartsRoot == null)
            return;

        // The camera root is parented to the follower, so the animation plays from the follower's
        // position and facing.
        cameraPartsRoot.transform.parent = followingTransform.myTransform;

        CameraAnimePlayer playerComponent = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
        playerComponent.SetAnim(cameraPartsRoot);
        playerComponent.Play();

        // The follower is placed once at the player, facing the owner. It stays disabled here, so
        // it follows every frame only if something enables it.
        followingTransform.Target = target.myTransform;
        followingTransform.UpdateTarget();
    }
    #endregion

    #region FollowingTransform
    /// <summary>
    /// Moves to Target each frame and turns toward its parent. It disables itself and drops Checker
    /// once Target is null or Checker returns false.
    /// </summary>
    class FollowingTransform : MonoBehaviour
    {
        public Transform myTransform { get; set; }

        public Transform Target { get; set; }
		public Func<bool> Checker {get;set;}

        public void Awake()
        {
            myTransform = transform;
        }

        public void Update()
        {
			if (Target == null || (Checker != null && !Checker.Invoke())) {
				enabled = false;
				Checker = null;
				return;
			}

            UpdateTarget();
        }

        public void UpdateTarget()
        {
            myTransform.position = Target.position;
            // The parent is the owner transform set at Setup, so the object looks from the target
            // toward the monster.
            myTransform.LookAt(myTransform.parent.position);
        }
    }
    #endregion
}
