/*
 * Fires a beam attack when a gauge fills. OnGaugeFilledAction calls InitSoulBattery and starts a
 * coroutine that plays a charge effect and an attack-area effect. The coroutine waits out the
 * charge effect's longest particle delay plus lifetime, then calls ShootBeam. ShootBeam spawns the
 * beam effect, attaches an AttackCollision timed from the effect's own time, and tweens the box
 * collider's width from zero to full over half a second. The first hit entry of the attack id read
 * in SetupQuestData shortens both the charge wait and the attack time, and becomes the collision's
 * hit data. OnDestroy releases the three effects itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

//Fever中にファネルに溜まったゲージを全て消費して行うエネルギー砲攻撃

public class SoulBatteryWithFeverGauge : SoulBattery, IGaugeExtendEventListner
{
    //エフェクトID
    private const int BEAM_EFFECT_ID = 14411;
    private const int CHARGE_EFFECT_ID = 14412;
    private const int ATTACK_AREA_EFFECT_ID = 14414;

    private EffectController m_ShootEffect;
    private EffectController m_ChargeEffect;
    private EffectController m_AttackAreaEffect;

    private Vector3 m_CashSize;
    private Vector3 m_CashCenter;

    private AttackTable.HitData m_HitData = null;

    //ロードしておくべきエフェクトのIDを返す
    public static List<int> GetPreLoadEffectIds()
    {
        List<int> ids = new List<int>();
        ids.Add(BEAM_EFFECT_ID);
        ids.Add(CHARGE_EFFECT_ID);
        ids.Add(ATTACK_AREA_EFFECT_ID);

        return ids;
    }
		
	/// <summary>
	/// Keeps the inherited attack id when the placement data or its generateData is missing.
	/// Otherwise it takes atkId from generateData and keeps the first hit entry only when the
	/// attack table has that id, so m_HitData stays null for unknown ids and every timing tweak
	/// below is skipped.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

		InGameManager.PlacementObject stageObject = baseData as InGameManager.PlacementObject;
		if(null == stageObject) {
			return;
		}

		if(null == stageObject.generateData) {
			return;
		}

		//MainのAttackIdではなくgenerateDataを使うように
		m_AttackId = stageObject.generateData.atkId;

		//攻撃保険処理
		if(AttackTable.Datas.ContainsKey(m_AttackId)){	
			//最初のヒット情報をエフェクト調整用に持っておく
			m_HitData = AttackTable.Datas[m_AttackId].hitDatas[0];
		}
	}

    protected override void OnDestroy()
    {
        //エフェクトはatkCollisionに登録されていないので個別に開放する
        if(Singleton<EffectManager>.IsValid())
        {
            if(m_ShootEffect != null)
            {
                Singleton<EffectManager>.I.Destroy(m_ShootEffect);
                m_ShootEffect = null;
            }
            if(m_ChargeEffect != null)
            {
                Singleton<EffectManager>.I.Destroy(m_ChargeEffect);
                m_ChargeEffect = null;
            }
            if(m_AttackAreaEffect != null)
            {
                Singleton<EffectManager>.I.Destroy(m_AttackAreaEffect);
                m_AttackAreaEffect = null;
            }
        }

		m_HitData = null;

        //元クラスのItemオブジェクトを無効化
        InitSoulBattery();

        base.OnDestroy();
	}

    //インスペクタで使ったエフェクトからassetpathを取得
    private string GetLoadEffectPath(int id)
    {
        return AssetModel.Effect.GetAssetPath(id);
    }

    //エフェクトを生成
    private EffectController CreateEffect(int id)
    {
        // The effect is parented to this object's transform and then reset to its own stored local
        // pose, so it sits where it was authored relative to the battery.
        EffectController effect = Singleton<EffectManager>.I.Create(id, gameObject.transform);

        if(effect == null) {
            return null;
        }

        //初期位置は設定済みの位置に
        effect.LocalPosition  = effect.originalPos;
        effect.LocalRotation = effect.originalRotation;
        effect.IsAutoDestroy = true;

        return effect;
    }

    //ゲージが溜まっているときに呼ばれる
    public void OnGaugeFilledAction(GameObject gaugeObj)
    {
        // ChargeBeam runs as a coroutine on this object, so destroying the object stops the charge
        // before ShootBeam can run.
        InitSoulBattery();

        StartCoroutine(ChargeBeam());
    }

    //チャージを開始し、エフェクト終了時にShootBeam()を呼ぶ
    private IEnumerator ChargeBeam()
    {
        //チャージエフェクト開始
        m_ChargeEffect = CreateEffect(CHARGE_EFFECT_ID);
        // If either effect fails to create, the coroutine ends and no beam fires; a charge effect
        // created before a failed area effect stays in m_ChargeEffect for OnDestroy to release.
        if(m_ChargeEffect == null) {
            yield break;
        }

        //攻撃範囲表示エフェクトを表示
        m_AttackAreaEffect = CreateEffect(ATTACK_AREA_EFFECT_ID);
        if(m_AttackAreaEffect == null) {
            yield break;
        }
		
		float waitTime = 0;
		ParticleSystem[] particle = m_ChargeEffect.particles;
		foreach(ParticleSystem part in particle) {
			// waitTime becomes the largest startDelay + startLifetime over the charge particles:
			// particles of 0.2 + 1.0 and 0 + 1.5 give 1.5 seconds, and with no particles it stays
			// 0.
			waitTime = (waitTime < part.startDelay + part.startLifetime )? part.startDelay + part.startLifetime :waitTime;
		}

		//エフェクトの調整
		if(null != m_HitData) {
			// Num0 is taken in hundredths of a second, so Num0 = 30 cuts 1.5 to 1.2; a result at
			// or below zero skips the loop and fires in the same frame.
			waitTime -= m_HitData.Num0/100f;
		}

		while(waitTime > 0) {
			// Counts down with the game's 3D delta time, one frame per yield.
			waitTime -= Singleton<TimeManager>.I.DeltaTime3D;
			yield return null;
		}

		ShootBeam();
	}

    //ビームを発射
    private void ShootBeam()
    {
		m_ShootEffect = CreateEffect(BEAM_EFFECT_ID);

		if(m_ShootEffect == null) {
            return;
        }
		
		// The beam effect's object doubles as the inherited beam object and must carry a
		// BoxCollider. Its authored size and center are cached as the full-size targets for
		// OnUpdateBeamHitBox.
		m_BeamObject = m_ShootEffect.gameObject;

        //あたり判定を発生
		m_AttackCol = m_BeamObject.AddComponent<AttackCollision>();
        m_BoxCol = m_BeamObject.GetComponent<BoxCollider>();
        m_CashSize = m_BoxCol.size;
        m_CashCenter = m_BoxCol.center;

		float attackTime = m_ShootEffect.Time;

		//エフェクトの調整
		if(null != m_HitData) {
			// An infinite effect time becomes 2 seconds before the Num1 hundredths are taken off,
			// so Num1 = 50 gives 1.5 seconds; without hit data the time is used as is.
			if (float.IsPositiveInfinity(attackTime)) {
				attackTime = 2.0f;
			}
			attackTime -= m_HitData.Num1/100f;
		}

        m_AttackCol.SetCollisionData(attackTime , m_BoxCol.center , m_BoxCol.size , GetAttackValueFromGenerateData() , 100);

        m_AttackCol.SetupAttacker(this);
        m_AttackCol.attack.IsSurehit = true;
        m_AttackCol.attack.IsBreakNoDamage = true;

		if(null != m_HitData) {
			m_AttackCol.hit = m_HitData;
		}

        //当たり判定をだんだん大きくする
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time" , 0.5f , "onupdate" , "OnUpdateBeamHitBox"));
    }

    //当たり判定のサイズをアップデート
    //rate：最終的な全体のボックス判定に対しての、現在のboxの大きさの割合
    void OnUpdateBeamHitBox(float rate)
    {
        // The tween runs on this object while the collider lives on the beam effect's object, so
        // updates stop once that collider is gone.
        if(m_BoxCol == null) {
            return;
        }

        // Only x of size and center scales with rate, so the box grows along x alone. At rate 0.5,
        // a cached size (10, 2, 3) and center (5, 0, 0) give size (5, 2, 3) and center (2.5, 0,
        // 0). A box whose center x is half its width therefore keeps its near edge at x = 0 while
        // it grows.
        m_BoxCol.size = new Vector3(
            m_CashSize.x * rate ,
            m_CashSize.y * 1.0f ,
            m_CashSize.z );

        m_BoxCol.center = new Vector3(
            m_CashCenter.x * rate,
            m_CashCenter.y ,
            m_CashCenter.z );
    }

	//ボスにもあたります
	public override bool IsAttackableToMonster() {
		// Overrides the inherited check so monsters are valid targets of this attack.
		return true;
	}
}
