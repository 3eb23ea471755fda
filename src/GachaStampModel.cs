/*
 * Pairs the updated stamp card state with the list of presents received.
 */
using System.Collections.Generic;

public class GachaStampResult
{
	public GachaStampModel gachaStamp;
	public List<PresentModel.Param> getPresent;

	public GachaStampResult() { }
}
