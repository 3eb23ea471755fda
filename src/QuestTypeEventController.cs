/*
 * Base quest-type controller that owns one UI listener built from a prefab and forwards in-game
 * events to it. Awake registers the controller with the in-game event observer, creating the
 * observer first if needed. Setup or SetupExtend destroys any previous listener, parents the new
 * one under the in-game UI, runs its Setup and then broadcasts the handedness setting. That
 * broadcast returns through RecvEvent to the listener. The forwarding methods do nothing while no
 * listener exists, and GetQuestControllerType chooses which controller class a quest type uses.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestTypeEventController : MonoBehaviour
    , IInGameEventObserve
{

    void IInGameEventObserve.RecvEvent(InGameEventBase ev)
    {
        // Only handedness changes are passed on; every other event id is ignored.
        switch (ev.EventId)
        {
            case InGameEventBase.Id.ChangeHandednessType:
                if (m_Listener != null)
                {
                    m_Listener.OnHandnessTypeChanged((InGameEventChangeHandednessType)ev);
                }
                break;
        }
    }

    bool IInGameEventObserve.IsIdle()
    {
        return true;
    }

    /// <summary>
    /// Handlers attach to the current listener's own event, so they are dropped while no listener
    /// exists and do not carry over to a listener created by a later Setup.
    /// </summary>
    public event QuestTypeEventListener.ChangeScoreEventHandler ChangedScore
    {
        add
        {
            if( m_Listener!=null )
            {
                m_Listener.ChangedScore += value;
            }
        }
        remove
        {
            if( m_Listener!=null )
            {
                m_Listener.ChangedScore -= value;
            }
        }
    }

	public QuestTypeEventListener Listener {
		get {
			return m_Listener;
		}
	}

    QuestTypeEventListener	m_Listener;

    void Awake()
    {
		// Creates the observer on demand so Register has an instance to join.
		if (!Singleton<InGameEventObserver>.IsValid()) {
			Singleton<InGameManager>.I.CreateInGameEventObserver();
		}
		Singleton<InGameEventObserver>.I.Register(this);
    }

    public virtual void Setup(QuestGenerateModel.Param generate)
    {
        if (m_Listener != null)
        {
            // Destroy is deferred to the end of the frame, so the old listener still exists while
            // the new one is built.
            Object.Destroy(m_Listener.gameObject);
        }

        GameObject obj = null;
        Object prefab = null;

        // Prefab priority is the quest game-type asset, then the hit-score gauge asset, then the
        // defence HP gauge (without the UI_InGame prefix), then the game-type name; an asset value
        // Foo loads UI/Prefabs/UI_InGameFoo.
        if (!string.IsNullOrEmpty(generate.questGameTypeAsset))
        {
            prefab = Resources.Load("UI/Prefabs/UI_InGame" + generate.questGameTypeAsset);
        }
        else if (generate.hitScoreAttackInfo != null && !string.IsNullOrEmpty(generate.hitScoreAttackInfo.gaugeAsset))
        {
            prefab = Resources.Load("UI/Prefabs/UI_InGame" + generate.hitScoreAttackInfo.gaugeAsset);
        }
        else if (!string.IsNullOrEmpty(generate.defenceObjectHpGaugeAssets))
        {
            prefab = Resources.Load("UI/Prefabs/" + generate.defenceObjectHpGaugeAssets);
        }
        else
        {
            // Concatenating the enum uses its name, e.g. DestroyNumTimeAttack loads
            // UI/Prefabs/UI_InGameDestroyNumTimeAttack.
            prefab = Resources.Load("UI/Prefabs/UI_InGame" + (Refer.QuestGameType)generate.questGameType);
        }

        if (prefab != null)
        {
            obj = (GameObject)GameObject.Instantiate(prefab);
        }

        // With no prefab found, setup stops here and the listener's Setup and the handedness event
        // are skipped.
        if (obj == null)
        {
            return;
        }

        // The prefab root is expected to carry a QuestTypeEventListener component.
        m_Listener = obj.GetComponent<QuestTypeEventListener>();
        m_Listener.transform.parent = Singleton<InGameManager>.I.InGameUI.transform;
        m_Listener.transform.localPosition = Vector3.zero;
        m_Listener.transform.localScale = Vector3.one;

        m_Listener.Setup(generate);

		// Sent after the listener's Setup so it receives the current friend-icon side through
		// RecvEvent.
		if (Singleton<InGameEventObserver>.IsValid()) {
			Singleton<InGameEventObserver>.I.NotifyEvent (new InGameEventChangeHandednessType (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft));
		}
    }
    /// <summary>
    /// Extend用Setup
    /// </summary>
    public void SetupExtend(QuestGenerateModel.Param generate, GameObject obj)
    {
        if (m_Listener != null)
        {
            Object.Destroy(m_Listener.gameObject);
        }

        if (obj == null)
        {
            return;
        }

        m_Listener = obj.GetComponent<QuestTypeEventListener>();
        m_Listener.transform.parent = Singleton<InGameManager>.I.InGameUI.transform;
        m_Listener.transform.localPosition = Vector3.zero;
        m_Listener.transform.localScale = Vector3.one;

        m_Listener.Setup(generate);

        if (Singleton<InGameEventObserver>.IsValid())
        {
            Singleton<InGameEventObserver>.I.NotifyEvent(new InGameEventChangeHandednessType(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft));
        }
    }

	public virtual bool PacketProcess (Coop_Model_Base model)
	{
		// Without a listener every packet counts as handled.
		if (m_Listener == null) {
			return true;
		}
		return m_Listener.HandleCoopEvent (model);
	}

	public List<string> GetPreloadPaths()
	{
		if (m_Listener != null) {
			return m_Listener.GetPreloadPaths ();
		}
		return null;
	}

	public GameObject GetEventPointIcon( DropItem dropItem )
	{
		// Hit-score UIs return their point icon and item gauges their event object; only other
		// listeners use the dropItem argument.
		UI_InGameHitScoreAttack hitScoreAttack = m_Listener as UI_InGameHitScoreAttack;
		if (hitScoreAttack != null) {
			return hitScoreAttack.GetEventPointIcon ();
		}
		UI_IngameItemGauge ig = m_Listener as UI_IngameItemGauge;
		if (ig != null) {
			return ig.GetEventObject ();
		}
		if (m_Listener != null) {
			return m_Listener.GetDropItemPoint (dropItem);
		}
		return null;
	}

	public void ResetHitScoreAttackGauge()
	{
		var hitScoreAttck = m_Listener as UI_InGameHitScoreAttack;
		if (hitScoreAttck != null)
		{
			hitScoreAttck.ResetGauge();
		}
	}

    public void OnUpdateTime()
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnUpdateTime();
    }

    public void OnStageEvent(StageEvent stageEvent)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnStageEvent(stageEvent);
    }

    public void OnObjectDamaged(BreakableObjectBase obj, DamageData damage)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnObjectDamaged(obj, damage);
    }

    public void OnBreakObject(PlacementObject obj)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnBreakObject(obj);
    }

    /// <summary>
    /// Routes to the listener's OnCharacterDeath, not OnEnemyDeath, which OnEnemyDeath below uses.
    /// </summary>
    public void OnEnemyDeathOnce(Character chara)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnCharacterDeath(chara);
    }

    public void OnEnemyDeath(Character chara)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnEnemyDeath(chara);
    }

    public void OnCharacterDamaged(Character c, DamageData d, int v)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnCharacterDamaged(c, d, v);
    }

    public void OnStageCreate()
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnStageCreate();
    }

    public void OnStageChange(QuestGenerateModel.Stage s)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnStageChange(s);
    }

    public void OnQuestCleared()
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnQuestCleared();
    }

    public void OnQuestFailed()
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnQuestFailed();
    }

    public void OnSwitchReaction(SwitchBase sw)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnSwitchReaction(sw);
    }

    public void OnStageObjectEvent(StageObject obj)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnStageObjectEvent(obj);
    }

    public void OnCatchItem(Item value)
    {
        if (m_Listener == null)
        {
            return;
        }

        m_Listener.OnCatchItem(value);
    }

	public void OnPopedEnemy(Character enemy)
	{
		if (m_Listener == null)
		{
			return;
		}
		m_Listener.OnPopedEnemy(enemy);
	}

	public void OnAppearPlayer(Player player)
	{
		if (m_Listener == null)
		{
			return;
		}
		m_Listener.OnAppearPlayer(player);
	}

	public void OnReturnPlayer(Player player)
	{
		if (m_Listener == null)
		{
			return;
		}
		m_Listener.OnReturnPlayer(player);
	}

	public void OnEnemyTargetChanged(Character enemy, StageObject target)
	{
		if (m_Listener == null)
		{
			return;
		}
		m_Listener.OnEnemyTargetChanged(enemy, target);
	}

	public void OnAddStatus(Character character, CharacterStatus status)
	{
		if (m_Listener == null)
		{
			return;
		}
		m_Listener.OnAddStatus(character, status);
	}

	public virtual void OnRemoveStatus(Character character, Refer.Status statusId)
	{
		if (m_Listener == null)
		{
			return;
		}
		m_Listener.OnRemoveStatus(character, statusId);
	}

	public void OnUpdateCountDownTimer(float time)
	{
		if (m_Listener != null)
		{
			m_Listener.OnUpdateCountDownTimer(time);
		}
	}

	public static System.Type GetQuestControllerType(Refer.QuestGameType type)
	{
		// Only three types map to a controller, with WeaponEnhance using this base class; the
		// other listed types and any unlisted type return null.
		switch( type )
		{
		case Refer.QuestGameType.DestroyNumTimeAttack:
			return typeof(DestroyNumTimeAttackController);
		
		case Refer.QuestGameType.DangerousTimeAttack:
			return typeof(DangerousTimeAttackController);
		
		case Refer.QuestGameType.WeaponEnhance:
			return typeof(QuestTypeEventController);
		
		case Refer.QuestGameType.MonthlySeriesBoss:
		case Refer.QuestGameType.OverkillHitScoreAttack:
		case Refer.QuestGameType.EventTowerAttack:
		default:
			return null;
		}
	}

	/// <summary>
	/// The base reports true; both time-attack controllers return false.
	/// </summary>
	public virtual bool IsUpdateTime()
	{
		return true;
	}

    /// <summary>
    /// 拡張コントローラーで使用するステージ突入時処理メソッド
    /// </summary>
	public virtual void StageIn(bool isFirstStage)
	{
	}
}
