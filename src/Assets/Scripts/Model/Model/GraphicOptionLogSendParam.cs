/*
 * Carries the user id and two graphics flags that GraphicOptionLogModel.MakeSendParam fills in.
 */
using UnityEngine;

public class GraphicOptionLogSendParam
{
    public int userId;
	public int simple;
	public int coop;
}
