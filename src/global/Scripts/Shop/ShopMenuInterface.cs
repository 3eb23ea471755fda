/*
 * Contract for shop menus: open with a bool completion callback, close, and refresh the display.
 */
using UnityEngine;

public interface ShopMenuInterface
{
	void Open(System.Action<bool> onComplete);
	void Close(bool decision=false);
	void UpdateDisplay();
}
