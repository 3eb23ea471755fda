/*
 * Weapon gacha counterpart of the character event component, using the same rarity split: 2 or
 * below is low, 3 or above is high. OnChangeTexture uses TextureType to pick between a random
 * silver preview (Acting1, Acting2) and the final texture, Acting3, which is silver for low rarity
 * and gold for high. OnRareryLogo and the final texture step call an optional pre-action first.
 * OnChangeModel and OnFadeOut only forward to their callbacks, so the owner supplies that
 * behaviour.
 */
using System;
using UnityEngine;

public class GachaWeaponEvent : MonoBehaviour
{
    public enum SEType
    {
        Start,
        Insert,
        Shake,
        Weapon,
        Rarity,
    }

    public enum TextureType
    {
        Acting1,
        Acting2,
        Acting3
    }

    /// <summary>
    /// レアリティ。0始まり
    /// </summary>
    [SerializeField]
    public int Rarity { get; set; }

    [SerializeField]
    public Texture SilverTexture { get; set; }

    [SerializeField]
    public Texture GoldTexture { get; set; }

    [SerializeField]
    public Material RarityMaterial { get; set; }

    [SerializeField]
    public GameObject ObjBackLight { get; set; }

    [SerializeField]
    public GameObject ObjLogo { get; set; }

    /// <summary>
    /// Each callback receives this component and is skipped when unassigned.
    /// </summary>
    public Action<GachaWeaponEvent> OnRareryLogoPreAction;
    public Action<GachaWeaponEvent> OnChangeTexturePreAction;
    public Action<GachaWeaponEvent> OnChangeModelAction;
    public Action<GachaWeaponEvent> OnFadeOutAction;

    public void PlaySE(SEType type)
    {
        switch (type)
        {

            case SEType.Start:       // ガチャ転送 (BEGIN)	SE_BUKIGACHA_START	OK
                break;
            case SEType.Insert:              // 転送 (持ち手)	SE_BUKIGACHA_INSERT	OK
                break;
            case SEType.Shake:               // 武器揺れ	SE_BUKIGACHA_SHAKE	OK
                break;
            case SEType.Weapon:              // 武器出現	SE_BUKIGACHA_WEAPON	OK
                break;
            // The split matches the texture logic: Rarity 0 to 2 plays lowrare and 3 or more plays
            // highrare.
            case SEType.Rarity:              // レアリティ演出 ⑤ ... SE_BUKIGACHA_LOWRARE or SE_BUKIGACHA_HIGHRARE
                if (Rarity <= 2)
                {
                    SoundManager.I.Play(SoundManager.SE.bukigacha_lowrare);
                }
                else
                {
                    SoundManager.I.Play(SoundManager.SE.bukigacha_highrare);
                }
                break;
        }
    }

    public void StopSE()
    {
    }

    public void OnBackLightEnable()
    {
        if (null == ObjBackLight)
            return;

        ObjBackLight.SetActive(true);
    }

    public void OnRareryLogo()
    {
        // The pre-action runs even when ObjLogo is null, because the null check comes after it.
        if (null != OnRareryLogoPreAction)
            OnRareryLogoPreAction(this);

        if (null == ObjLogo)
            return;

        ObjLogo.SetActive(true);
    }

    public void OnChangeTexture(TextureType type)
    {
        // With no material, no branch runs, and that includes the final pre-action.
        if (null == RarityMaterial)
            return;

        switch (type)
        {
            // Acting1 and Acting2 share the preview roll. Every other value, which is only
            // Acting3, takes the default branch.
            case TextureType.Acting1:
            case TextureType.Acting2:
            {
                // レアリティ3以上の場合はシルバー出現確立を適用する
                if (3 <= Rarity &&
                    50 > UnityEngine.Random.Range(0, 100))
                {
                    // Random.Range(0, 100) returns 0 to 99, so this happens for 50 of 100 rolls.
                    // On the other rolls the texture is left unchanged.
                    RarityMaterial.mainTexture = SilverTexture;
                }
                break;
            }
            default:
            {
                if (null != OnChangeTexturePreAction)
                    OnChangeTexturePreAction(this);

                // For example, Rarity 3 ends on gold and Rarity 2 ends on silver, whatever the
                // preview showed.
                if (3 <= Rarity)
                {
                    RarityMaterial.mainTexture = GoldTexture;
                }
                else
                {
                    RarityMaterial.mainTexture = SilverTexture;
                }
                break;
            }
        }
    }

    /// <summary>
    /// This only forwards to the owner's callback and does nothing when none is set.
    /// </summary>
    public void OnChangeModel()
    {
        if (null != OnChangeModelAction)
            OnChangeModelAction(this);
    }

    public void OnFadeOut()
    {
        if (null != OnFadeOutAction)
            OnFadeOutAction(this);
    }
}
