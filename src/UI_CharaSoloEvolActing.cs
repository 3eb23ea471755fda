/*
 * Evolution scene with only the evolving character. It is loaded under charaRoot with its
 * start-then-loop motion through UI_CharaEvoluActing's helpers, then the character and frame
 * textures are set.
 */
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
		UI_CharaEvoluActing.PlayMotion(UI_CharaEvoluActing.LoadChara(charaPrefab, charaRoot),
			charaCard.GetEvolStartMotion(0, CardModel.Param.JobStyleScene.Evolu),
			charaCard.GetEvolLoopMotion(0, CardModel.Param.JobStyleScene.Evolu));

		charaTexture.mainTexture = charaTex;
		frameTexture.mainTexture = frameTex;
	}
}
