/*
 * Shows a world-space HP bar and level label for one character. It registers with the in-game
 * event observer on Awake, creating the observer through InGameManager if it is absent, and
 * unregisters on destroy. Setup hides the bar and label and writes the level text. Update shows
 * them while a target is set and copies its HP rate into the slider. A handedness event shifts the
 * root by 33 units to either side, and a destroyed-monster event for this target destroys the
 * gauge's object.
 */
using UnityEngine;

/// <summary>
/// ワールド座標に配置されるHPゲージ
/// </summary>
public class UI_InGameHpGauge : MonoBehaviour, IInGameEventObserve
{
	[SerializeField] protected Transform		m_rootObj		= null;	// 回転用のルートオブジェクト
	[SerializeField] protected UISlider			m_hpBar			= null;	// HP
	[SerializeField] protected UILabel			m_nameLabel		= null;	// 名前
	[SerializeField] protected UISprite			m_gauge			= null;	// ゲージ全体
	

	private Character		m_target;			// 対象とするキャラ

	private void Awake()
	{
		if (!InGameEventObserver.IsValid())
		{
			// インゲームマネージャに生成してもらう
			InGameManager.I.CreateInGameEventObserver();
		}

		InGameEventObserver.I.Register(this);
	}

	private void OnDestroy()
	{
		if (InGameEventObserver.IsValid())
		{
			InGameEventObserver.I.Unregister(this);
		}
	}
	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="target">target.</param>
	public virtual void Setup(Character target)
	{
		// ゲージを格納しておく
		m_hpBar.gameObject.SetActive(false);
		m_nameLabel.gameObject.SetActive(false);

		m_target = target;
		if (m_target != null)
		{
			var enemyData = m_target.stageEnemyData;
			if (enemyData != null)
			{
				// Level text is only written when the target has stage enemy data.
				m_nameLabel.text = string.Format("Lv.{0}", enemyData.param.level);
			}
		}
	}

	// ハンドネス変更イベント
	private void OnHandednessTypeChanged(InGameEventChangeHandednessType ev)
	{
		Vector3 pos = this.m_rootObj.localPosition;
		pos.x = ev.IsLeft ? 33 : -33;
		this.m_rootObj.localPosition = pos;
	}

	/// <summary>
	/// モンスター破壊通知
	/// </summary>
	private void OnDestroyedMonster(InGameEventDestroyedMonster ev)
	{
		Character character = ev.Target;
		if (character != m_target)
		{
			// 対象者では無かった
			return;
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// 更新
	/// </summary>
	public virtual void Update()
	{
		// Once the HP rate reaches zero the whole gauge object is deactivated, and nothing in this
		// class activates it again.
		bool isActive = (m_target != null);

		m_hpBar.gameObject.SetActive(isActive);
		m_nameLabel.gameObject.SetActive(isActive);

		if (m_target != null)
		{	// hp
			if (m_target.HpRate > 0.0f)
			{
				if (m_hpBar.gameObject.activeSelf == false)
				{
					m_hpBar.gameObject.SetActive(true);
				}

				m_hpBar.value = m_target.HpRate;
			}
			else
			{
				if (m_gauge.gameObject.activeSelf == true)
				{
					m_gauge.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Events other than handedness and monster destruction are ignored.
	/// </summary>
	public void RecvEvent(InGameEventBase ev)
	{
		switch (ev.EventId)
		{
			case InGameEventBase.Id.ChangeHandednessType:
				// 利き手を変更する
				OnHandednessTypeChanged((InGameEventChangeHandednessType)ev);
				break;
			case InGameEventBase.Id.DestroyedMonster:
				OnDestroyedMonster((InGameEventDestroyedMonster)ev);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Always reports idle.
	/// </summary>
	public bool IsIdle()
	{
		return true;
	}
}
