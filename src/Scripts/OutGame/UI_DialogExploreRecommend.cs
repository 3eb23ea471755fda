/*
 * Fills the recommended-party dialog through the base class and shows a chosen count of the
 * m_OnpuList sprites. On Close with Yes, it passes the stored units to OnPressOK before the base
 * close runs.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UI_DialogExploreRecommend : UI_PartyRecommedBase
{
    [SerializeField]
    List<UISprite> m_OnpuList;

    //--------
    // Public
    //--------

    /// <summary>
    /// レコメンド情報を設定
    /// </summary>
    public void SetRecommendInfo(List<UnitModel.Param> units, int onpuNum)
    {
        SetRecommendInfo(units);

        // Shows the first onpuNum sprites and hides the rest. With four sprites and onpuNum 2,
        // indices 0 and 1 show; zero or less hides them all.
        foreach(var elm in this.m_OnpuList.Select((v, i) => new { v = v, i = i }))
        {
            if(elm.i < onpuNum)
            {
                elm.v.gameObject.SetActive(true);
            }
            else
            {
                elm.v.gameObject.SetActive(false);
            }
        }
    }

    //--------
    // Virtual
    //--------

    public override void Close(Dialog.Result result)
    {
        if(result == Dialog.Result.Yes)
        {
            if(this.OnPressOK != null)
            {
                this.OnPressOK(m_Units.ToArray());
            }
        }

        base.Close(result);
    }
}
