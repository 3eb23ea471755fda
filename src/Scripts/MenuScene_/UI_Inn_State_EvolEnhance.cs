public partial class UI_Inn : UIController
{
	/// <summary>
	/// 武器の強化/進化ステート共通の基底
	/// </summary>
	public abstract class State_EvolEnhance : State_Base
	{
	}
}
