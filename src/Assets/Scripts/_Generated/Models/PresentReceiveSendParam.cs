/*
 * Holds a list of string ids, which starts out empty rather than null.
 */
using System.Collections.Generic;

public class PresentReceiveSendParam
{
	public List<string> ids = new List<string>();
}
