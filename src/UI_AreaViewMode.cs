using UnityEngine;

using DeviceIcon = UIImageButton.DeviceIcon;


/// <summary>
/// Area View Mode Class
/// </summary>
public class UI_AreaViewMode : MonoBehaviour {

	/// <summary>
	/// Enumeration of parts.
	/// </summary>
	public enum Parts
	{
		None     = 0,
		Top      = 1,
		Bottom   = 2,
		Location = 4,
		EventButton = 8,
		ALL      = 0xff,

		/// <summary>
		/// 21 is 16 | 4 | 1, so this value also carries the Top and Location bits.
		/// </summary>
		OnLocationBG = 21,
	}

	public UI_Area				Area;			///< Belongs UI_Area
	public IStateContext		StateContext = new StateContext<UI_AreaViewMode>();	///< State


	/// <summary>
	/// Initialize
	/// </summary>
	protected void Awake()
	{
		Area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
	}

	/// <summary>
	/// Set the view mode.
	/// </summary>
	public void SetViewMode(int modeMask)
	{
		StateContext.SetState(new AreaViewState(this, modeMask), true);
	}

	public bool CanChangeState(int modeMask)
	{
		// allMask is 1 | 2 | 4 | 8 = 15. The result is false only when all four bits are set,
		// which includes ALL (0xff).
		int allMask = (int)(Parts.Top | Parts.Bottom | Parts.Location | Parts.EventButton);
		return ((modeMask & allMask) != allMask);
	}

	/// <summary>
	/// Exit
	/// </summary>
	public void Exit()
	{
		Destroy(gameObject);
		Area.m_AreaViewMode = null;
	}
}
