/*
 * Plays the evolution scene for the hero and the evolving character. Each prefab is instantiated
 * under its root and given its start clip followed by its loop clip, then the character and frame
 * textures are set. LoadChara and PlayMotion are internal static so the other evolution scenes
 * reuse them.
 */
using UnityEngine;

// 進化演出（主人公と進化するキャラ）
public class UI_CharaEvoluActing : MonoBehaviour {

	[SerializeField]
	private GameObject playerRoot;
	[SerializeField]
	private GameObject charaRoot;
	[SerializeField]
	private UITexture charaTexture;
	[SerializeField]
	private UITexture frameTexture;

	public void Setup(CardModel.Param playerCard, GameObject playerPrefab, CardModel.Param charaCard, GameObject charaPrefab, Texture charaTex, Texture frameTex)
	{
		//主人公
		PlayMotion(LoadChara(playerPrefab, playerRoot),
			playerCard.GetEvolHeroStartMotion(0, CardModel.Param.JobStyleScene.Evolu),
			playerCard.GetEvolHeroLoopMotion(0, CardModel.Param.JobStyleScene.Evolu));

		//進化するキャラ
		PlayMotion(LoadChara(charaPrefab, charaRoot),
			charaCard.GetEvolStartMotion(0, CardModel.Param.JobStyleScene.Evolu),
			charaCard.GetEvolLoopMotion(0, CardModel.Param.JobStyleScene.Evolu));

		charaTexture.mainTexture = charaTex;
		frameTexture.mainTexture = frameTex;
	}

	internal static GameObject LoadChara(GameObject prefab, GameObject root)
	{
		// After reparenting, the instance is reset to the root's origin with unit scale and no
		// rotation, so the root alone places it.
		GameObject chara = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		chara.transform.parent = root.transform;
		chara.transform.localPosition = Vector3.zero;
		chara.transform.localScale = Vector3.one;
		chara.transform.localRotation = Quaternion.identity;
		return chara;
	}

	internal static void PlayMotion(GameObject chara, string beginClipName, string loopClipName)
	{
		Animation anim = chara.GetComponent<Animation>();
		anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(beginClipName), beginClipName);
		anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(loopClipName), loopClipName);
		// Stop clears whatever the prefab was playing. CrossFadeQueued then starts the loop clip
		// once the start clip ends.
		anim.Stop();
		anim.Play(beginClipName);
		anim.CrossFadeQueued(loopClipName);
	}
}
