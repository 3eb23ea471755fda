/*
 * Shrinks the rectangular attack area and its particles over time. After the rectangle setup,
 * Setup records each particle's start size and speed and reads a decay time. Every burst then
 * scales the box and the particles together by one curved rate.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 影分身が発生させる指定長方形範囲内の攻撃オブジェクト
/// </summary>
public class ShadowCloneAttackInsideRectField : ShadowCloneAttackRect {

    protected List<float> particleSizes = new List<float>();
    protected List<float> particleSpeed = new List<float>();

    protected float decreaseBreathPowerTime = 2f;

    public override void Setup(int atkId, int paramHitId)
    {
        // The base Setup runs first. effectController must already be set, and the sizes are
        // stored by index to match its particle array.
        base.Setup(atkId, paramHitId);

        // 各Particleの初期サイズを保存
        foreach (var particle in effectController.particles)
        {
            particleSizes.Add(particle.startSize);
            particleSpeed.Add(particle.startSpeed);
        }
        
        AttackTable.Data data = AttackTable.Datas[atkId];
        AttackTable.HitData param = data.hitDatas[paramHitId];
        // num0 is in milliseconds, so 2000 gives 2 s.
        decreaseBreathPowerTime = param.num0 / 1000f;
    }

    protected override void UpdateEffectSize()
    {
        float ratio = Mathf.Clamp01((decreaseBreathPowerTime - timer) / decreaseBreathPowerTime);
        // A logistic curve of the remaining fraction, centred at 0.3. With a 2 s decay, timer 1.4
        // s gives ratio 0.3 and rate 0.5, while ratio 0 gives about 0.0025, under the cutoff, so
        // the box collapses to zero.
        float rate = 1f / (1f + Mathf.Exp(-20f * (ratio - 0.3f)));

        // 拡縮
        if (rate > 0.005f)
        {
            size = new Vector3(length * rate, 5, width * rate);
            // A centre z of half the depth puts the box's near face at the origin, so it grows
            // forward.
            center = new Vector3(0f, size.y / 2f, size.z / 2f);
        }
        else
        {
            size = Vector3.zero;
            center = Vector3.zero; 
        }

        // ParticleのSizeを調整
        for (int i = 0; i < effectController.particles.Length; ++i)
        {
            effectController.particles[i].startSize = particleSizes[i] * rate;
            effectController.particles[i].startSpeed = particleSpeed[i] * rate;
        }
    }
}
