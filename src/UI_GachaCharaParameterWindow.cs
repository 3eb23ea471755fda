/*
 * Writes a card ad's maximum stats into the six parameter labels, skipping any label that is not
 * assigned.
 */
using UnityEngine;

public class UI_GachaCharaParameterWindow : MonoBehaviour
{
    [SerializeField] private GameObject root = null;
    [SerializeField] private UILabel hp = null;
    [SerializeField] private UILabel sp = null;
    [SerializeField] private UILabel atk = null;
    [SerializeField] private UILabel def = null;
    [SerializeField] private UILabel hit = null;
    [SerializeField] private UILabel agi = null;
    public void Setup(GachaMaster.CardAd card)
    {

        //ステータス
        if (hp != null) { hp.text = card.maxHp.ToString(); }
        if (sp != null) { sp.text = card.maxSp.ToString(); }
        if (atk != null) { atk.text = card.maxAtk.ToString(); }
        if (def != null) { def.text = card.maxDef.ToString(); }
        if (hit != null) { hit.text = card.maxHit.ToString(); }
        if (agi != null) { agi.text = card.maxAgi.ToString(); }
    }

    /// <summary>
    /// Called by the information panel's simple layout to hide the stats.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
