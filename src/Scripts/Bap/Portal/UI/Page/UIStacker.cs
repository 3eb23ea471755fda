/*
 * Stackable UI contract: creation with its stacker, destruction, and coroutine Show (taking a
 * parameter), Hide, Suspend and Resume steps.
 */
using System.Collections;

namespace CoopPortal
{
	public interface IStackableUI
	{
		string name { get; }

		void OnCreate(UIStacker stacker);

		void Destroy();

		IEnumerator Show(object param);

		IEnumerator Hide();

		IEnumerator Suspend();

		IEnumerator Resume();
	}
}
