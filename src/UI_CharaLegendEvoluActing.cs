/*
 * Evolution scene with a heroine added beside the hero and the evolving character. The heroine
 * plays the hero's start and loop motions, read once from playerCard. The evolving character uses
 * its own motions, and all three go through UI_CharaEvoluActing's shared helpers.
 */
using UnityEngine;

// レジェンド進化演出（主人公・ヒロインと進化するキャラ）
public class UI_CharaLegendEvoluActing : MonoBehaviour {

	[SerializeField]
	private GameObject playerRoot;
	[SerializeField]
	private GameObject heroineRoot;
	[SerializeField]
	private GameObject charaRoot;
	[SerializeField]
	private UITexture charaTexture;
	[SerializeField]
	private UITexture frameTexture;

	public void Setup(CardModel.Param playerCard, GameObject playerPrefab, GameObject heroinePrefab, CardModel.Param charaCard, GameObject charaPrefab, Texture charaTex, Texture frameTex)
	{
		//主人公とヒロインは主人公側の進化モーション
		string heroBegin = playerCard.GetEvolHeroStartMotion(0, CardModel.Param.JobStyleScene.Evolu);
		string heroLoop = playerCard.GetEvolHeroLoopMotion(0, CardModel.Param.JobStyleScene.Evolu);
		UI_CharaEvoluActing.PlayMotion(UI_CharaEvoluActing.LoadChara(playerPrefab, playerRoot), heroBegin, heroLoop);
		// Setup takes no heroine card, so the heroine reuses the hero's clip names. Each
		// character's Animation gets its own copy of the clips added.
		UI_CharaEvoluActing.PlayMotion(UI_CharaEvoluActing.LoadChara(heroinePrefab, heroineRoot), heroBegin, heroLoop);

		//進化するキャラ
		UI_CharaEvoluActing.PlayMotion(UI_CharaEvoluActing.LoadChara(charaPrefab, charaRoot),
			charaCard.GetEvolStartMotion(0, CardModel.Param.JobStyleScene.Evolu),
			charaCard.GetEvolLoopMotion(0, CardModel.Param.JobStyleScene.Evolu));

		charaTexture.mainTexture = charaTex;
		frameTexture.mainTexture = frameTex;
	}
}
