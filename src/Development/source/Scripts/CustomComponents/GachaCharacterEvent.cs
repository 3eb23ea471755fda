/*
 * Plays gacha character sounds, shows the back light, logo and effect objects, and swaps the
 * texture on RarityMaterial, with Rarity as the one value that changes the outcome. Rarity 0 to 2
 * counts as low and 3 or more as high, for both the sound and the final texture. The texture is
 * set in two steps: OnChangeTexture1 may show silver for a high rarity, and OnChangeTexture2 then
 * sets the final texture. So a Rarity 3 result can flash silver and then end on gold. Each texture
 * step first hands this component to its pre-action callback so an owner can act before the swap.
 */
using System;
using UnityEngine;

public class GachaCharacterEvent : MonoBehaviour
{
    public enum SEType
    {
        Dive,
        Fall,
        Ring,
        Land,
        Rarity,
        Pass,
        RingEleven,
        Mant,
        Foot,
        Kirakira,
    }

    /// <summary>
    /// Passed to SoundManager.PlayVoice with VoiceType.Join when the back light turns on.
    /// </summary>
    public int CId { get; set; }
    /// <summary>
    /// Compared against 3 in PlaySE and both texture steps: 2 or below counts as low, 3 or above as
    /// high.
    /// </summary>
    public int Rarity { get; set; }
    public Texture SilverTexture { get; set; }
    public Texture GoldTexture { get; set; }
    public Material RarityMaterial { get; set; }
    public GameObject ObjBackLight { get; set; }
    public GameObject ObjLogo { get; set; }
    public GameObject ObjGachaEffect { get; set; }
    public Action<GachaCharacterEvent> OnChangeTexture1PreAction;
    public Action<GachaCharacterEvent> OnChangeTexture2PreAction;

    /// <summary>
    /// Each enum value maps to one fixed sound, except Rarity, which picks between two sounds using
    /// the Rarity property.
    /// </summary>
    public void PlaySE( SEType type )
    {
        switch (type)
        {
            case SEType.Dive:                // ダイブ音 ① ... SE_CHARAGACHA_DIVE
                SoundManager.I.Play(SoundManager.SE.charagacha_dive);
                break;
            case SEType.Fall:                // 降下中音 ② ... SE_CHARAGACHA_FALL
                SoundManager.I.Play(SoundManager.SE.charagacha_fall);
                break;
            case SEType.Ring:                // カプセル輪っか ③ ... SE_CHARAGACHA_RING
                SoundManager.I.Play(SoundManager.SE.charagacha_ring);
                break;
            case SEType.Land:                // ゲットキャラ魔法陣 ④ ... SE_CHARAGACHA_LAND
                SoundManager.I.Play(SoundManager.SE.charagacha_land);
                break;
            case SEType.Rarity:              // レアリティ演出 ⑤ ... SE_CHARAGACHA_LOWRARE or SE_CHARAGACHA_HIGHRARE
                // For example, Rarity 2 plays lowrare and Rarity 3 plays highrare.
                if (Rarity <= 2)
                {
                    SoundManager.I.Play(SoundManager.SE.charagacha_lowrare);
                }
                else
                {
                    SoundManager.I.Play(SoundManager.SE.charagacha_highrare);
                }
                break;

            case SEType.Pass:                // まわりを歩く音 SE_CHARAGACHA11_PASS
                SoundManager.I.Play(SoundManager.SE.charagacha11_pass);
                break;
            case SEType.RingEleven:         // 11連リング SE_CHARAGACHA11_RING
                SoundManager.I.Play(SoundManager.SE.charagacha11_ring);
                break;
            case SEType.Mant:               // マント SE_CHARAGACHA_MANT
                SoundManager.I.Play(SoundManager.SE.charagacha_mant);
                break;
            case SEType.Foot:              // ふみふみ SE_CHARAGACHA_FOOT
                SoundManager.I.Play(SoundManager.SE.charagacha_foot);
                break;
            case SEType.Kirakira:           // キラキラ SE_CHARAGACHA_KIRAKIRA
                SoundManager.I.Play(SoundManager.SE.charagacha_kirakira);
                break;
        }
    }

    public void OnBackLightEnable()
    {
        // The voice plays before the null check, so it is heard even when there is no back light
        // object to show.
        SoundManager.I.PlayVoice(CId, SoundManager.VoiceType.Join);

        if (null == ObjBackLight)
            return;

        ObjBackLight.gameObject.SetActive(true);
    }

    public void OnRareryLogo()
    {
        if (null == ObjLogo)
            return;

        ObjLogo.gameObject.SetActive(true);
        // Sample applies the logo animation's current state right away, so the logo is posed in
        // the same frame it becomes active.
        ObjLogo.animation.Sample();
    }

    public void OnChangeTexture1()
    {
        // Without a material, the method returns before the pre-action runs.
        if (null == RarityMaterial)
            return;

        if (null != OnChangeTexture1PreAction)
            OnChangeTexture1PreAction(this);

        // レアリティ3以上の場合はシルバー出現確立を適用する
        if (3 <= Rarity &&
            50 > UnityEngine.Random.Range(0, 100))
        {
            // Random.Range(0, 100) with ints gives 0 to 99, and 50 of those values are below 50.
            // So a rarity of 3 or more shows silver half the time, and otherwise the texture is
            // left as it was.
            RarityMaterial.mainTexture = SilverTexture;
        }
    }

    public void OnChangeTexture2()
    {
        if (null == RarityMaterial)
            return;

        Util.SafeInvoke(OnChangeTexture2PreAction, this);

        // This step overrides the first one: Rarity 2 gives silver, and Rarity 3 gives gold even
        // if step one chose silver.
        RarityMaterial.mainTexture = Rarity < 3 ? SilverTexture : GoldTexture;
    }

    public void PlayGachaEffect()
    {
        if (null == ObjGachaEffect)
            return;

        ObjGachaEffect.gameObject.SetActive(true);
    }
}
