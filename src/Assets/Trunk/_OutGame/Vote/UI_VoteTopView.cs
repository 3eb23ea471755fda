/*
 * Shows the featured top candidates in fixed inspector slots and swaps the main button's text
 * between voting and results. The button itself only raises OnChangeViewCandicates, and its owner
 * handles the rest.
 */
using System;

using UnityEngine;

public class UI_VoteTopView : UI_VoteViewBase
{
    [SerializeField]
    private UnitInfo[] m_UnitInfos;

    [SerializeField]
    private UISprite m_ButtonSpriteText;
    [SerializeField]
    private UISprite m_ButtonResultSpriteText;

    public Action OnChangeViewCandicates;

	public override void Setup(VoteTopModel.Param data)
    {
        base.Setup(data);

        var candidates = GetTopViewableAscendingOrderList();

        var isFinish = IsFinishBallot();

        //表示アイテムの設定
        for (int i = 0; i < candidates.Count; i++)
        {
            // Candidates beyond the configured slots are skipped, and so are null slots from the
            // base list.
            if (m_UnitInfos.Length <= i)
            {
                continue;
            }

            var candicate = candidates[i];
            if (candicate == null)
            {
                continue;
            }

            m_UnitInfos[i].SetupCharacter(candicate,m_CurrentData.GetRankInfo(candicate.userInfo.id));

            // The prime logo is loaded synchronously and shown only for first place, only once
            // voting is over, and only if the data has a logo.
            if(isFinish && 
                m_CurrentData.HasPrimeLogoTex() &&
                m_CurrentData.GetRankInfo(candicate.userInfo.id).rank == 1)
            {
                m_UnitInfos[i].SetPrimeLogoTexture(Singleton<ResourceManager>.I.Load(m_CurrentData.GetPrimeLogoTexPath()) as Texture);
            }
        }

        // The ballot phase decides which one of the two button labels is active.
        if (isFinish)
        {
            m_ButtonSpriteText.gameObject.SetActive(false);
            m_ButtonResultSpriteText.gameObject.SetActive(true);
        }
        else
        {
            m_ButtonSpriteText.gameObject.SetActive(true);
            m_ButtonResultSpriteText.gameObject.SetActive(false);
        }
    }

    public void OnButton(GameObject button)
    {
        // Does nothing when no listener is attached.
        if (OnChangeViewCandicates != null)
        {
            OnChangeViewCandicates();
        }
    }
}
