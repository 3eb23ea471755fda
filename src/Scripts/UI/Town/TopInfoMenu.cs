/*
 * Copies the player's gold and crystal counts from global player data into two labels every frame.
 */
using UnityEngine;

public class TopInfoMenu : MonoBehaviour {
	[SerializeField]
	UILabel goldText = null;
	[SerializeField]
	UILabel crystalText = null;

	PlayerModel.Param player;
	void Start () {
		player = Singleton<GlobalDataManager>.I.m_Player;
	}

	void Update(){
		goldText.text = player.status.gold.ToString();
		crystalText.text = player.status.crystal.ToString();
	}
}
