/*
 * Keeps a list of event receivers, passes each in-game event to them in registration order, and
 * reports whether they are busy. Receivers join with Register and leave with Unregister, or all at
 * once when this singleton is destroyed. Busy checks work by asking receivers for IsIdle.
 */
using System;
using System.Collections.Generic;

public class InGameEventObserver : Singleton<InGameEventObserver>
{
	#region Static

	public static string PrefabPath = "Common/Prefabs/Observer/InGameEventObserver"; 

	#endregion

	#region Members

	List<IInGameEventObserve> m_ObserverList = new List<IInGameEventObserve>();

	#endregion

    #region Public Methods

	public bool Register(IInGameEventObserve observer)
	{
		// Duplicates are refused, so one receiver never gets the same event twice; the false
		// return tells the caller it was already listed.
		if( m_ObserverList.Contains(observer) )
			return false;

		m_ObserverList.Add(observer);

		return true;
	}

	public void Unregister(IInGameEventObserve observer)
	{
		m_ObserverList.Remove(observer);
	}

	public void NotifyEvent( InGameEventBase ev )
	{
		for( int i = 0 ; i < m_ObserverList.Count ; ++i )
		{
			m_ObserverList[i].RecvEvent(ev);
		}
	}

	//観測者が動作中かどうか
	public bool IsObserverIdle(Type targetType)
	{
		for( int i = 0 ; i < m_ObserverList.Count ; ++i )
		{
			// Exact runtime type match, so subclasses of targetType do not count; only the first
			// match is asked, and no match at all counts as idle.
			if( m_ObserverList[i].GetType() == targetType )
			{
				return m_ObserverList[i].IsIdle();
			}
		}

		return true;
	}

	public bool IsAllObserverIdle()
	{
		bool isIdle = true;
		
		// Uses &= rather than an early return, so IsIdle runs on every receiver; an empty list
		// yields true.
		for( int i = 0 ; i < m_ObserverList.Count ; ++i )
		{
			isIdle &= m_ObserverList[i].IsIdle();
		}

		return isIdle;
	}

	#endregion

	#region Unity Event

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		ClearObserver();
	}

	#endregion

	#region Private Methods	

	void ClearObserver()
	{
		m_ObserverList.Clear();
	}

	#endregion
}
