// A stand-in for the NGUI UI library (not NGUI itself): UIPopupList, a choice among text items; choosing one sets
// the value and fires onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	/// <summary>The list whose onChange delegates are running.</summary>
	internal static UIPopupList current;

	/// <summary>The atlas the list's background and highlight sprites come from.</summary>
	public UIAtlas atlas;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	/// <summary>The chosen item.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}
}
