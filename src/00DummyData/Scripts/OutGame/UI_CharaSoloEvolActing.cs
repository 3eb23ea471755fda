using UnityEngine;

// 進化演出（進化するキャラだけ）
public class UI_CharaSoloEvolActing : MonoBehaviour {

	[SerializeField]
	private GameObject charaRoot;
	[SerializeField]
	private UITexture charaTexture;
	[SerializeField]
	private UITexture frameTexture;

	public void Setup(CardModel.Param charaCard, GameObject charaPrefab, Texture charaTex, Texture frameTex)
	{
		GameObject chara = GameObject.Instantiate(charaPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		chara.transform.parent = charaRoot.transform;
		chara.transform.localPosition = Vector3.zero;
		chara.transform.localScale = Vector3.one;
		chara.transform.localRotation = Quaternion.identity;

		string beginClipName = charaCard.GetEvolStartMotion(0, CardModel.Param.JobStyleScene.Evolu);
		string loopClipName = charaCard.GetEvolLoopMotion(0, CardModel.Param.JobStyleScene.Evolu);
		Animation anim = chara.GetComponent<Animation>();
		anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(beginClipName), beginClipName);
		anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(loopClipName), loopClipName);
		anim.Stop();
		anim.Play(beginClipName);
		anim.CrossFadeQueued(loopClipName);

		charaTexture.mainTexture = charaTex;
		frameTexture.mainTexture = frameTex;
	}
}
