/*
 * Maps a monster slot to a scene anchor by group size: totals 1 to 3 pick Anchors1 to Anchors3 and
 * index picks the entry; any other total or an index past the array end returns this object.
 */
using UnityEngine;

public class UI_AreaShowMonsterModelAnchor : MonoBehaviour {
	
	public GameObject[] Anchors1;
	public GameObject[] Anchors2;
	public GameObject[] Anchors3;
	public Camera MonsterCamera;

	void Awake(){
		MonsterCamera.depth = 5f;
	}

	public GameObject GetMonsterRoot(int total, int index){
		switch(total){
		case 1:
			if(index < Anchors1.Length){
				return Anchors1[index];
			}
			break;
		case 2:
			if(index < Anchors2.Length){
				return Anchors2[index];
			}
			break;
		case 3:
			if(index < Anchors3.Length){
				return Anchors3[index];
			}
			break;
		}
		return gameObject;
	}
}
