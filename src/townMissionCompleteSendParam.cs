/*
 * Sends a list of ID strings along with page, int category, challenge ID and selected area.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownMissionCompleteSendParam {
	public List<string> ids = new List<string>();
	public int page;
	public int category;
	public int questChallengeId;
	public int areaId;				// どの施設を選んでいるか。
}
