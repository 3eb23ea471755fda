/*
 * A variant of the area attack that creates box collisions on the owner each burst instead of
 * scanning characters in range. Its Setup replaces the base one. Interval, box length and width
 * and an attach-point index come from the parameter entry, and damage attack data comes from the
 * following entry. Update bursts on the first frame and then once per interval, and each burst
 * calls the UpdateEffectSize hook before creating collisions. InitTransform attaches the effect to
 * a bone chosen by the attach-point index.
 */
using UnityEngine;

/// <summary>
/// 影分身が発生させる長方形範囲内の攻撃オブジェクト
/// </summary>
public class ShadowCloneAttackRect : ShadowCloneAttackInsideField
{
    protected int effectPoint;
    protected float length;
    protected float width;

    protected Vector3 center;
    protected Vector3 size;
    private AttackTable.Data damageAtkData;

    /// <summary>
    ///初期設定を行う
    /// </summary>
    public override void Setup(int atkId, int paramHitId)
    {
        this.IsSendPacket = true;

        AttackTable.Data data = AttackTable.Datas[atkId];

        AttackTable.HitData param = data.hitDatas[paramHitId];

        this.intervalTime = param.value / 1000.0f;
        // num1 and num2 are thousandths. For example, 6000 and 2000 make a 6 by 2 box that is 5
        // tall and centred 2.5 up, so it spans heights 0 to 5.
        length = param.num1 / 1000f;
        width = param.num2 / 1000f;

        // ダメージ  ヒット情報
        int hitIndex = paramHitId + 1;

        hit = data.hitDatas[hitIndex];

        size = new Vector3(length, 5, width);
        center = new Vector3(0f, 2.5f, 0f);
        // The knockBack field is read as the attach-point index. It is assigned before
        // InitTransform, which depends on it.
        effectPoint = param.knockBack;
        InitTransform();

        damageAtkData = AttackTable.Datas[hit.attackId];
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected override void Update()
    {

        // The check runs before the timer advances, and this Setup never touches timer, so the
        // first Update bursts immediately.
        if (timer - beforeAttackTime > intervalTime || timer == 0.0f)//寄生開始時に一度だけ判定させる
        {
            beforeAttackTime = timer;

            OnBurst();
        }

        timer += Singleton<TimeManager>.I.DeltaTime3D;
    }

    /// <summary>
    /// バースト
    /// </summary>
    protected override void OnBurst()
    {
        UpdateEffectSize();

        if (!IsHitCheck())
        {
            return;
        }

        // The returned collisions are not passed to the character-scanning OnBurst overload.
        // orderIdNum keeps the builder's value, since this Setup does not read num0.
        CreateAttackColision(orderIdNum);
    }

    protected virtual void UpdateEffectSize()
    {
    }

    /// <summary>
    /// 攻撃コリジョンを生成する（多段ヒットのみ）
    /// </summary>
    protected override AttackCollision[] CreateAttackColision(int num)
    {
        AttackCollision[] acList = new AttackCollision[num];
        //魅惑Ⅰ、Ⅱ共通なので、攻撃を指定して共通化

        int orderId = hit.orderId;

        for (int i = 0; i < num; i++)
        {
            // Uses damageAtkData resolved in Setup together with the current center and size, so
            // the size computed by UpdateEffectSize just before applies.
            AttackCollision atkCol = AttackCollision.CreateAttackBoxCollision(
                                        owner, owner.gameObject,
                                        damageAtkData, orderId + i,
                                        center,
                                        size,
                                        string.Empty,
                                        0.1f);

            atkCol.skillId = skillId;

            acList[i] = atkCol;
        }

        return acList;
    }

    protected override void InitTransform()
    {
        if (effectController != null)
        {
            string effectAttachPointObjectName = string.Empty;
            switch (effectPoint)
            {
                case 1:
                    effectAttachPointObjectName = "Root_d";
                    break;
                case 2:
                    effectAttachPointObjectName = "Spine_d";
                    break;
                case 3:
                    effectAttachPointObjectName = "Neck1_d";
                    break;
                case 4:
                    effectAttachPointObjectName = "Neck2_d";
                    break;
                case 5:
                    effectAttachPointObjectName = "Head_d";
                    break;
                case 6:
                    effectAttachPointObjectName = "Mouth_d";
                    break;
            }

            // An index of 0 or any value outside 1 to 6 leaves the name empty and attaches the
            // effect to the owner root.
            if (string.IsNullOrEmpty(effectAttachPointObjectName))
            {
                effectController.myTransform.parent = owner.transform; //root
            }
            else
            {
                effectController.myTransform.parent = owner.SearchTransform(effectAttachPointObjectName);
            }
            effectController.myTransform.localRotation = Quaternion.identity;
        }
    }
}
