/*
 * Watches a player's reject burst gauge and, each time it reaches its maximum, plays a charge
 * sound and a follow effect on the player once. Two flags carry the state between calls.
 * m_isAccumulationMaxDamage records the last max state seen. m_isPlayAccumulationMaxSE is what
 * IsPlayAccumulationMaxSE reports together with the param's own max check. UpdatePhase reads the
 * param on each call and hands max frames to UpdateAccumulationMax. ToggleShow seeds the max flag
 * when shown and re-arms the sound flag when hidden.
 */
using UnityEngine;

/// <summary>
/// ゲージフェーズ表示クラス
/// </summary>
public class UI_InGameRejectBurstPhase : MonoBehaviour
{
	public static readonly string MAX_ACCUMULATION_SE = "dl_1805d_l_skill_charge";

	public static readonly int MAX_ACCUMULATION_PLAYER_EFFECT = 14763;

    /// <summary>
    /// Last max state seen. When it is true, reaching max again does not replay the sound until the
    /// flags are reset.
    /// </summary>
    private bool m_isAccumulationMaxDamage = false;

    public bool IsShow { get; set; }
 
    /// <summary>
    /// Starts true. It becomes false when the sound plays and true again when the max ends, the
    /// gauge stops being playable, or the UI hides.
    /// </summary>
    private bool m_isPlayAccumulationMaxSE = true;

    public void Setup()
    {
        IsShow = false;
    }

	/// <summary>
	/// 表示/非表示
	/// </summary>
	public void ToggleShow(bool isShow, Player player)
    {
        IsShow = isShow;
        if (isShow)
        {
            Show(player);
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// ゲージMAX時のSE再生フラグ
    /// </summary>
    public bool IsPlayAccumulationMaxSE(Player player)
    {
        var param = player.GetRejectBurstParam();
        if (param == null)
        {
            return false;
        }

        // Returns false when the player has no reject burst param.
        return (param.IsAccumulationMaxDamage() && m_isPlayAccumulationMaxSE);
    }

    /// <summary>
    /// フェーズの更新
    /// </summary>
    public void UpdatePhase(Player player)
    {
        bool isAccumulationMaxDamage = player.GetRejectBurstParam().IsAccumulationMaxDamage();

        if (isAccumulationMaxDamage)
        {
            UpdateAccumulationMax(player);
        }
        else
        {
            // Falling below max resets both flags, so the next time the gauge reaches max the
            // sound plays again.
            if (m_isAccumulationMaxDamage)
            {
                m_isAccumulationMaxDamage = false;
                m_isPlayAccumulationMaxSE = true;
            }
        }
    }

    /// <summary>
    /// ゲージMAX時のフェーズ更新
    /// </summary>
    private void UpdateAccumulationMax(Player player)
    {
		// While a layout change is not valid, nothing updates, so the sound waits until a later
		// call where it is.
		if (!Singleton<InGameManager>.I.IsValidLayoutChange()) return;

		// Trace: at max with CanPlay true, the first call plays the sound and sets the flags, and
		// later calls return here. If CanPlay turns false while still at max, the flags reset. The
		// next call with CanPlay true then plays the sound again.
		if (m_isAccumulationMaxDamage)
        {
            // ゲージMAXを維持したまま追加でゲージが溜ったらSE再生フラグ解除
            if (player.burstSkillGaugeController.CanPlay)
            {
                return;
            }

            m_isAccumulationMaxDamage = false;
            m_isPlayAccumulationMaxSE = true;
        }
        else
        {
            // ゲージが溜まった際にゲージMAX時のSE再生、ゲージMAXフラグ設定
            if (!player.burstSkillGaugeController.CanPlay)
            {
                return;
            }

            //SE再生はここ
            Singleton<SoundManager>.I.PlaySplitSE(MAX_ACCUMULATION_SE, false, 0, false, false,-1);
            player.PlayEffectFollow(MAX_ACCUMULATION_PLAYER_EFFECT);


            m_isAccumulationMaxDamage = true;
            m_isPlayAccumulationMaxSE = false;
        }
    }

    private void Show(Player player)
    {
        // Seeding from the current state means a gauge already at max when shown takes the first
        // branch of UpdateAccumulationMax, so no sound plays until the flags are reset.
        m_isAccumulationMaxDamage = player.GetRejectBurstParam().IsAccumulationMaxDamage();

    }

    private void Hide()
    {
        // Hiding only re-arms the sound flag; the max state is left as it was.
        m_isPlayAccumulationMaxSE = true;

    }
}
