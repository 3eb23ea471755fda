/*
 * Serializable data pairing a change target id with a level number.
 */
using System;

[Serializable]
public class HandicapLevelChangeSendParam
{
	public int changeTargetId;

	public int level;
}
