/*
 * Runs a boss with a fire-breath area and a quick-time event. Start records the boss's rotation
 * and each friend's position and rotation, keyed by stage object id, and replaces all behaviours
 * with a QTE behaviour. A failed QTE puts every recorded friend back where it stood.
 * CreateFireBreath draws an angle area and FireBreathDamage keeps hurting other-team characters
 * inside it. OnActionEnd erases the area, which also ends the damage loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monster_2073 : BossMonster
{
    /// <summary>
    /// Snapshot of a transform's world position and rotation, taken when it is constructed.
    /// </summary>
    private class TmpTransform
    {
        public Vector3 Pos;
        public Quaternion Rot;
        public TmpTransform(Transform t)
        {
            Pos = t.position;
            Rot = t.rotation;
        }
        public void SetTransform(Character chara)
        {
            chara.myTransform.position = Pos;
            chara.myTransform.rotation = Rot;
            // TargetRotate is set too, so the character's turning matches the restored rotation.
            chara.TargetRotate = Rot;
        }
    }

    private AngleArea fireBreathArea;
    private Quaternion defaultRotate = Quaternion.identity;
    /// <summary>
    /// Filled once in Start; Dictionary.Add throws if two friends report the same id.
    /// </summary>
    private Dictionary<int, TmpTransform> playerStartTransform = new Dictionary<int, TmpTransform>();

    private string[] execActionObjectName = new[] {
        "SetHitMode",
        "SetTargetable",
        "Visible"
    };
    protected override bool IsNewAngleArea()
    {
        return true;
    }

    protected override void Start()
    {
        base.Start();

        defaultRotate = myTransform.rotation;
        // Any behaviours created before this point are discarded, leaving only the QTE behaviour.
        behaviours.Clear();

        behaviourQTE = CreateBehaviour(MonsterBehaviour.BehaviourType.QTE) as MonsterBehaviourQTE;

        List<Character> cs = CharacterManager.I.GetFriends();
        for (int i = 0; i < cs.Count; i++)
        {
            Character c = cs[i];
            if (c == null) continue;

            int id = Singleton<StageManager>.I.GetStageObjectId(c);
            playerStartTransform.Add(id, new TmpTransform(c.myTransform));
        }
    }

    protected override void SetupShadow()
    {
        // The search under Root runs only while the list is empty, so repeated setup adds no
        // duplicates; the value passed is 3 (5 × 0.6).
        if (shadows.Count == 0)
        {
            string[] shadowSearchObjNames = new[] { "Root" };
            SearchShadows(shadowSearchObjNames, myTransform, ref shadows);
        }
        base.SetupShadow(5f * 0.6f, false, false);
    }

    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        // A monster that is not targetable takes no damage, whatever the base checks say.
        if (!IsTargetable) return false;
        return base.IsDamageableState(hitObj, ac);
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        ClearFireBreath();
    }

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    /// <summary>
    /// Arguments are the angle range, life time, maximum distance, and an RGB colour packed in a
    /// Vector3. Any earlier area is erased first, so at most one exists.
    /// </summary>
    private void CreateFireBreath(params object[] args)
    {
        float angleRange = (float)args[0];
        float lifeTime = (float)args[1];
        float maxDistance = (float)args[2];
        Vector3 color = (Vector3)args[3];

        ClearFireBreath();

        fireBreathArea = CreateAngleArea(angleRange, lifeTime, maxDistance, new Color(color.x, color.y, color.z));
    }

    private void ClearFireBreath()
    {
        if (fireBreathArea == null) return;

        EraseAngleArea(fireBreathArea, 0f);
        fireBreathArea = null;
    }

    private void FireBreathDamage(params object[] args)
    {
        int attackId = (int)args[0];
        float spaceTime = (float)args[1];

        StartCoroutine(FireDamageImp(attackId, spaceTime));
    }

    /// <summary>
    /// Each pass hurts every other-team character inside the area with a fresh attack collision,
    /// waits spaceTime seconds, then starts a new copy of itself. The chain stops once the area is
    /// cleared or there is no current attack; with spaceTime 0.5, hits land at 0, 0.5, 1.0 seconds
    /// and so on.
    /// </summary>
    private IEnumerator FireDamageImp(int attackId, float spaceTime)
    {
        if (fireBreathArea == null) yield break;
        if (currentAttack == null) yield break;

        List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOtherTeamId);
        AttackCollision ac = AttackCollision.CreateAttackBoxCollision(
            this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.zero, string.Empty);
        for (int i = 0; i < charas.Count; i++)
        {
            Character chara = charas[i];
            if (chara == null) continue;
            if (chara.IsDead()) continue;

            Player player = chara as Player;
            if (player != null)
            {
                // Players that are appearing or returning are not hurt.
                if (player.IsReturning || player.IsAppearing) continue;
            }
            chara.BeHurt(chara.gameObject, ac);
        }

        yield return new WaitForSeconds(spaceTime);
        StartCoroutine(FireDamageImp(attackId, spaceTime));
    }

    private void InitRotation()
    {
        // Restores the rotation captured in Start, both the current one and the target.
        TargetRotate = myTransform.rotation = defaultRotate;
    }

    public override void OnCompleteFailedQTE()
    {
        base.OnCompleteFailedQTE();

        // Friends that can no longer be found by id are skipped.
        foreach (KeyValuePair<int, TmpTransform> kv in playerStartTransform)
        {
            Character chara = Singleton<StageManager>.I.GetStageObject(kv.Key) as Character;
            if (chara == null) continue;

            kv.Value.SetTransform(chara);
        }
    }

    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }
}
