/// <summary>
/// Closes through the base class, then hands the result to m_CompleteHandle if one is set.
/// </summary>
public class UI_DialogInfiniteAuto : UI_PartyRecommedBase
{
	public override void Close(Dialog.Result result)
	{
		base.Close(result);

		if(m_CompleteHandle != null)
		{
			m_CompleteHandle(result);
		}
	}
}
