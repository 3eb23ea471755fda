/*
 * Shows the character obtained from a card trade. It hides all character panels, waits for the
 * latest card detail, loads the gacha character model and spawns it under the character panel. It
 * then fills the first panel with the card's stats, names and skills. The complete callback is
 * only stored here, and the spawned character is added to charaList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UI_CardTradeResult
{
    /// <summary>
    /// 交換で得たキャラを表示する
    /// </summary>
    private IEnumerator OpenImp(UnitModel.Param param, System.Action<bool> onComplete)
    {
        this.completeCallback = onComplete;

        foreach (var chara in this.charaPanelList)
        {
            chara.obj.SetActive(false);
        }

        // 最新のカード詳細を取得
        yield return StartCoroutine(this.RequestDeckCardDetailCoroutine(param));

        // キャラモデル生成
        var units = new List<UnitModel.Param>();
        units.Add(param);
        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsCharaGacha(units, false));

        var player = Singleton<CharacterManager>.I.PopGachaCharacter(param, Vector3.zero, Quaternion.identity, this.characterPanel.gameObject.layer);
        player.StateContext.SetState(null, true);
        player.transform.parent = this.characterPanel.transform;
        player.transform.localPosition = Vector3.zero;
        // Position and rotation are reset in the panel's local space after reparenting, and the
        // scale is looked up per motion type of the card's model.
        player.transform.localRotation = Quaternion.identity;
        player.transform.localScale = Vector3.one * CharaScaleTable[CharacterUtility.GetMotionType(param.Card.GetModelId())];
        this.charaList.Add(player);

        // パラメータ表示
        var card = param.Card;
        var info = this.charaPanelList[0];
        info.obj.SetActive(true);
        for (var i = 0; i < info.rarity.Count; i++)
        {
            // Stars with an index below card.rarity are shown, so rarity 4 shows the first four
            // and hides the rest.
            info.rarity[i].gameObject.SetActive(i < card.rarity);
        }
        info.weaponSprite.spriteName = card.GetWeaponIconSpriteName();
        info.nickName.text = card.nickName;
        info.name.text = card.name;
        // The stats shown come from the unit's Skilled values, while names and skills come from
        // its card.
        info.hp.text = param.SkilledHP.ToString();
        info.sp.text = param.SkilledSP.ToString();
        info.hit.text = param.SkilledHit.ToString();
        info.atk.text = param.SkilledAtk.ToString();
        info.def.text = param.SkilledDef.ToString();
        info.agi.text = param.SkilledAgi.ToString();
        info.leaderSkill.text = card.LeaderSkillName;
        info.attackSkill.text = card.asName1;
        info.SetRainbow((int)card.exceedCnt);
    }
}
