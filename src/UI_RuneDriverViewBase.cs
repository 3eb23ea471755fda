/*
 * Base for rune driver views: Open stores the owner and area for subclasses, Close just runs its
 * callback, and OnDestroy unloads resources held for this component.
 */
using UnityEngine;

public class UI_RuneDriverViewBase : MonoBehaviour
{
	protected UI_RuneDriver m_Owner;
	protected AreaModel.Param m_areaInfo;

	public virtual void Open(UI_RuneDriver owner, AreaModel.Param areaInfo)
	{
		m_Owner = owner;
		m_areaInfo = areaInfo;
	}

	public virtual void Close(System.Action oncomplete)
	{
		if(oncomplete != null)
		{
			oncomplete();
		}
	}

	public virtual void OnDestroy()
	{
		if(Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}

		iTween.ClearInvalidTweeens();
	}
}
