/*
 * View event for returning from deck editing, carrying a callback that takes a bool and,
 * optionally, a unit id that flags an update.
 */
using System;

namespace CoopPortal
{
	/// <summary>
	/// ユニット編成画面の戻りがわからないので
	/// とりあえずそれ用のevent作る
	/// </summary>
	public class CompleteEditDeckViewEvent : ViewEventBase
	{
		public CompleteEditDeckViewEvent(Action<bool> onComplete)
		{
			// Without an id, IsNeedUpdate is false and UeId stays at its default of 0.
			IsNeedUpdate			= false;
			OnComplete				= onComplete;
		}

		public CompleteEditDeckViewEvent(ulong ueid, Action<bool> onComplete)
		{
			// Passing an id is the only way IsNeedUpdate becomes true.
			IsNeedUpdate			= true;
			OnComplete				= onComplete;
			UeId					= ueid;
		}


		public override ViewEventId GetEventId()
		{
			return ViewEventId.CompleteEditDeck;
		}

		// ==============
		// public property
		// ==============
		public bool		IsNeedUpdate	{ get; private set; }
		public ulong	UeId			{ get; private set; }
		public Action<bool> OnComplete	{ get; private set; }
	}

}
