/*
 * Handles the rensen button and the balloons that mark players who pressed it. The first click
 * shows a balloon for the local player with a pop tween and sound. In coop it also marks the local
 * slot rensenOk and broadcasts a Coop_Model_RensenOk packet. Each frame, Update maps every in-game
 * player UI to its coop slot by comparing Player objects and shows a balloon beside each player
 * whose slot has rensenOk. Per-player balloons are kept in a dictionary, so each shows once, and
 * they are destroyed together with this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGameRensenButton : MonoBehaviour
{
    private const string RensenSE = "charagacha11_ring";

    [SerializeField]
    protected UISprite m_button;

    [SerializeField]
    protected GameObject m_leftBalloon;

    [SerializeField]
    protected GameObject m_rightBalloon;

    /// <summary>
    /// Set on the first click only. Later clicks just keep the button grey.
    /// </summary>
    private bool isRensenOk = false;

    /// <summary>
    /// Holds one balloon per player UI. ShowBalloon uses it to skip players who already have one,
    /// and OnDestroy uses it to remove them.
    /// </summary>
    private readonly Dictionary<UI_InGamePlayer, GameObject> m_playerBalloons =
        new Dictionary<UI_InGamePlayer, GameObject>();

    public void OnClickRensenButton(GameObject btn)
    {
        // The grey is applied before the isRensenOk check, so every click greys the button,
        // repeats included.
        m_button.color = Color.gray;

        if(isRensenOk)
        {
            return;
        }

        isRensenOk = true;

        // With friend icons on the left, the right-side template is used, and the reverse. Either
        // copy goes under the left template's parent at the chosen template's local position.
        GameObject src = Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft ? m_rightBalloon : m_leftBalloon;
        GameObject balloon = (GameObject)Object.Instantiate(src);
        balloon.transform.SetParent(m_leftBalloon.transform.parent, false);
        balloon.transform.localPosition = src.transform.localPosition;
        balloon.SetActive(true);

        // 吹出しを一瞬大きく見せるTWEEN演出
        Vector3 targetScale = balloon.transform.localScale;
        Singleton<LWTweenManager>.I.AddTween(0f, 1f, 0.5f, 0f, new LWTween.Ease(LWTween.EaseType.easeOutBack),
            (val) =>
            {
                balloon.transform.localScale = Vector3.Lerp(Vector3.zero, targetScale, val);
            },
            null);
        Singleton<SoundManager>.I.PlaySE(RensenSE);

        // Send rensen_ok signal to all players.
        if (Singleton<CoopManager>.IsValid() &&
            Singleton<CoopManager>.I.IsCoop)
        {
            CoopManager.SlotInfo mySlot = Singleton<CoopManager>.I.GetMySlot();
            if (mySlot != null)
            {
                mySlot.rensenOk = true;
            }
            Coop_Model_RensenOk me = new Coop_Model_RensenOk();
            me.dest_object_id = 1000;
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(me);
        }
    }

    public void Update()
    {
        // Runs every frame. ShowBalloon returns at once for players already shown, so after that
        // the repeated cost is the slot lookup.
        foreach (UI_InGamePlayer uiPlayer in Singleton<InGameManager>.I.InGameUI.playerInfos)
        {
            CoopManager.SlotInfo slotInfo = GetSlotInfoFromPlayer(uiPlayer.Player);
            if (slotInfo != null && slotInfo.rensenOk)
            {
                ShowBalloon(uiPlayer);
            }
        }
    }

    /// <summary>
    /// Searches the coop slot list in a linear pass, skipping empty slots and slots without client
    /// info. Each client slotIndex is used as an index into InGameManager.players. Returns null for
    /// a null player or when no slot matches.
    /// </summary>
    private CoopManager.SlotInfo GetSlotInfoFromPlayer(Player p)
    {
        if (p == null)
        {
            return null;
        }
        for (int index = 0; index < Singleton<CoopManager>.I.SlotList.Length; ++index)
        {
            CoopManager.SlotInfo slot = Singleton<CoopManager>.I.SlotList[index];

            if (slot == null || slot.clientInfo == null)
            {
                continue;
            }

            int clientSlotIndex = slot.clientInfo.slotIndex;
            Player player = Singleton<InGameManager>.I.players[clientSlotIndex];
            if (player == p)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns early for players already in m_playerBalloons. Left-side friend icons use x = 120
    /// with the right template; otherwise it uses x = -120 with the left template. The balloon is
    /// parented to the player UI so it moves with it.
    /// </summary>
    private void ShowBalloon(UI_InGamePlayer p)
    {
        if (m_playerBalloons.ContainsKey(p))
        {
            return;
        }

        Vector3 position;
        GameObject src;
        if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
        {
            position = new Vector3(120f, 0f, 0f);
            src = m_rightBalloon;
        }
        else
        {
            position = new Vector3(-120f, 0f, 0f);
            src = m_leftBalloon;
        }

        GameObject balloon = (GameObject)Object.Instantiate(src);
        balloon.transform.SetParent(p.transform, false);
        balloon.transform.localPosition = position;
        balloon.SetActive(true);
        m_playerBalloons.Add(p, balloon);

        // 吹出しを一瞬大きく見せるTWEEN演出
        Vector3 targetScale = balloon.transform.localScale;
        Singleton<LWTweenManager>.I.AddTween(0f, 1f, 0.5f, 0f, new LWTween.Ease(LWTween.EaseType.easeOutBack),
            (val) =>
            {
                balloon.transform.localScale = Vector3.Lerp(Vector3.zero, targetScale, val);
            },
            null);
        Singleton<SoundManager>.I.PlaySE(RensenSE);
    }

    protected void OnDestroy()
    {
        // Destroys the balloons recorded per player, then clears the dictionary.
        foreach (KeyValuePair<UI_InGamePlayer, GameObject> pair in m_playerBalloons)
        {
            Object.Destroy(pair.Value);
        }
        m_playerBalloons.Clear();
    }
}
