/*
 * Builds the character for the class change effect and removes it afterwards. Setup instantiates
 * the prefab under charaRoot, registers the start and loop clips, and plays the start clip then
 * the loop. Release destroys this object and every character it spawned.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_CharaAdvancedJobActing : MonoBehaviour {

	[SerializeField]
	private GameObject charaRoot;
	private List<GameObject> charaObjects = new List<GameObject>();

	
	//-----------------
	//条件指定メソッド
	//-----------------
	public void Setup (CardModel.Param charaCard, GameObject charaPrefab)
	{
		//------------
		//キャラクター
		//------------
		GameObject chara = LoadChara(charaPrefab);

		//-------------
		//アニメーション
		//-------------
		string beginClipName = charaCard.GetAdvancedJobStartMotion(0, CardModel.Param.JobStyleScene.Evolu);
		string loopClipName = charaCard.GetAdvancedJobLoopMotion(0, CardModel.Param.JobStyleScene.Evolu);

		Animation anim = chara.GetComponent<Animation>();
		anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(beginClipName), beginClipName);
		anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(loopClipName), loopClipName);

		// Stopping first clears any playing clip; CrossFadeQueued blends into the loop once the
		// start clip finishes.
		anim.Stop();
		anim.Play(beginClipName);
		anim.CrossFadeQueued(loopClipName);

		charaObjects.Add(chara);
	}


	//---------
	//演出終了
	//---------
	public void Release()
	{
		//------------------
		//演出に使用したものの解放
		//------------------
		Destroy(gameObject);

		// Destroy is deferred to the end of the frame, so this list is still intact after
		// destroying this object.
		foreach (var chara in charaObjects) {
			DestroyObject(chara);
		}

		charaObjects.Clear ();
	}

	private GameObject LoadChara(GameObject prefab)
	{
		GameObject chara = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		chara.transform.parent = charaRoot.transform;
		chara.transform.localPosition = Vector3.zero;
		chara.transform.localScale = Vector3.one;
		chara.transform.localRotation = Quaternion.identity;

		Transform optionNode = chara.transform.FindChild("OptionNode");
		// OptionNode is optional; when present, it is activated and its animation started.
		if (optionNode != null) {
			optionNode.gameObject.SetActive(true);
			Util.PlayTargetObjectAnimation(optionNode, 1);
		}

		return chara;
	}



}
