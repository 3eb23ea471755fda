/*
 * Sends a log-tab flag, page, int category, challenge ID and selected area.
 */
using UnityEngine;

public class TownMissionListSendParam {
	public bool isLog;
	public int page;
	public int category;
	public int questChallengeId;
	public int areaId;				// どの施設を選んでいるか。
}
