/*
 * Shows the rewards for an area's normal, hard and, when nightmare is shown, nightmare quests,
 * with their images, names and how far each is from completion. Open stores the area, activates
 * the panel with its content hidden and starts OpenImp. OpenImp blocks input through the common
 * frontal collider, works out each reward's image path from its reward type, requests all paths in
 * one call, then fills textures and labels before revealing the content and releasing the
 * collider. An unknown normal or hard reward type, or a failed request, closes the panel instead.
 * Close hides the panel and calls CleanUpAssets, which clears the textures and unloads the stored
 * paths from ResourceManager with this component as owner.
 */
using UnityEngine;
using System.Collections;

public class UI_WorldReward : MonoBehaviour {
    [SerializeField]
    private GameObject m_object;
    [SerializeField]
    private UILabel m_normalLabel;
    [SerializeField]
    private UILabel m_normalNameLabel;
    [SerializeField]
    private UITexture m_normalTextureWeapon;
    [SerializeField]
    private UITexture m_normalTextureCard;
    [SerializeField]
    private UISprite m_normalCompleteSprite;
    [SerializeField]
    private UILabel m_hardLabel;
    [SerializeField]
    private UILabel m_hardNameLabel;
    [SerializeField]
    private UITexture m_hardTextureWeapon;
    [SerializeField]
    private UITexture m_hardTextureCard;
    [SerializeField]
    private UISprite m_hardCompleteSprite;
    [SerializeField]
    private GameObject m_nightmareRoot;
    [SerializeField]
    private UILabel m_nightmareLabel;
    [SerializeField]
    private UILabel m_nightmareNameLabel;
    [SerializeField]
    private UITexture m_nightmareTextureWeapon;
    [SerializeField]
    private UITexture m_nightmareTextureCard;
    [SerializeField]
    private UISprite m_nightmareCompleteSprite;

    private AreaModel.Param m_areaModel;
    /// <summary>
    /// These paths are what OpenImp requested; CleanUpAssets unloads them again and skips any that
    /// are null or empty.
    /// </summary>
    private string m_normalPath;
    private string m_hardPath;
    private string m_nightmarePath;
    private AssetsModel m_assets;

    void OnDestroy() {
        CleanUpAssets();
    }

    public void CleanUpAssets() {
        m_normalTextureWeapon.mainTexture = null;
        m_normalTextureCard.mainTexture = null;
        m_hardTextureWeapon.mainTexture = null;
        m_hardTextureCard.mainTexture = null;
        m_nightmareTextureWeapon.mainTexture = null;
        m_nightmareTextureCard.mainTexture = null;
        // When ResourceManager.IsValid is false no unload is attempted, but the textures above are
        // still cleared.
        if(ResourceManager.IsValid()) {
            if(!string.IsNullOrEmpty(m_normalPath))     ResourceManager.I.Unload(m_normalPath, this);
            if(!string.IsNullOrEmpty(m_hardPath))       ResourceManager.I.Unload(m_hardPath, this);
            if(!string.IsNullOrEmpty(m_nightmarePath))  ResourceManager.I.Unload(m_nightmarePath, this);
        }
    }

    public void Open(AreaModel.Param param)
    {
        m_areaModel = param;
        gameObject.SetActive(true);
        // The content stays hidden until OpenImp has filled it, so a half-loaded panel is never
        // shown.
        m_object.SetActive(false);
        StartCoroutine(OpenImp());
    }

    IEnumerator OpenImp()
    {
        // The collider stays up while loading, and each exit path lowers it again before
        // returning.
        UIManager.I.CommonUI.FrontalCollider = true;

        // All six reward images start hidden; only the one that matches each reward type is shown
        // later.
        m_normalTextureCard.gameObject.SetActive(false);
        m_normalTextureWeapon.gameObject.SetActive(false);
        m_hardTextureCard.gameObject.SetActive(false);
        m_hardTextureWeapon.gameObject.SetActive(false);
        m_nightmareTextureCard.gameObject.SetActive(false);
        m_nightmareTextureWeapon.gameObject.SetActive(false);
        m_nightmareRoot.gameObject.SetActive(m_areaModel.questList.ShowNightmare);

        switch (m_areaModel.NormalRewardType) {
        case AreaModel.RewardTypeIndex.Weapon:
            m_normalPath = WeaponModel.GetImagePath(m_areaModel.normalRewardId);
            break;
        case AreaModel.RewardTypeIndex.Card:
            m_normalPath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, m_areaModel.normalRewardId);
            break;
        // An unknown normal reward type aborts the whole panel, and the hard type is handled the
        // same way.
        default:
            UIManager.I.CommonUI.FrontalCollider = false;
            Close();
            yield break;
        }
        switch (m_areaModel.HardRewardType)
        {
        case AreaModel.RewardTypeIndex.Weapon:
            m_hardPath = WeaponModel.GetImagePath(m_areaModel.hardRewardId);
            break;
        case AreaModel.RewardTypeIndex.Card:
            m_hardPath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, m_areaModel.hardRewardId);
            break;
        default:
            UIManager.I.CommonUI.FrontalCollider = false;
            Close();
            yield break;
        }
        // Reset on each open so a nightmare path from an earlier area is not requested. An unknown
        // nightmare type only hides that row, leaving the path empty so it is neither requested
        // nor unloaded.
        m_nightmarePath = string.Empty;
        if (m_areaModel.questList.ShowNightmare) {
            switch (m_areaModel.NightmareRewardType)
            {
            case AreaModel.RewardTypeIndex.Weapon:
                m_nightmarePath = WeaponModel.GetImagePath(m_areaModel.nightmareRewardId);
                break;
            case AreaModel.RewardTypeIndex.Card:
                m_nightmarePath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, m_areaModel.nightmareRewardId);
                break;
            default:
                m_nightmareRoot.gameObject.SetActive(false);
                break;
            }
        }

        // Cleared first so the null check after the request can detect failure; only the request's
        // callback sets it again.
        m_assets = null;
        var paths = new System.Collections.Generic.List<string>();
        paths.Add(m_normalPath);
        paths.Add(m_hardPath);
        // With nightmare shown and a known type, three paths are requested; otherwise two.
        if(!string.IsNullOrEmpty(m_nightmarePath)) paths.Add( m_nightmarePath );
        yield return StartCoroutine(NetworkManager.I.RequestAssetsCoroutine(paths, (AssetsModel assets) => m_assets = assets));
        if (m_assets == null) {
            UIManager.I.CommonUI.FrontalCollider = false;
            Close();
            yield break;
        }

        switch (m_areaModel.NormalRewardType) {
        case AreaModel.RewardTypeIndex.Weapon:
            m_normalTextureWeapon.gameObject.SetActive(true);
            // Results are keyed by the same path strings that were requested; the "as Texture"
            // cast gives null if the asset is not a texture.
            m_normalTextureWeapon.mainTexture = m_assets.results[m_normalPath].asset as Texture;
            break;
        case AreaModel.RewardTypeIndex.Card:
            m_normalTextureCard.gameObject.SetActive(true);
            m_normalTextureCard.mainTexture = m_assets.results[m_normalPath].asset as Texture;
            break;
        }
        switch (m_areaModel.HardRewardType) {
        case AreaModel.RewardTypeIndex.Weapon:
            m_hardTextureWeapon.gameObject.SetActive(true);
            m_hardTextureWeapon.mainTexture = m_assets.results[m_hardPath].asset as Texture;
            break;
        case AreaModel.RewardTypeIndex.Card:
            m_hardTextureCard.gameObject.SetActive(true);
            m_hardTextureCard.mainTexture = m_assets.results[m_hardPath].asset as Texture;
            break;
        }
        if (m_areaModel.questList.ShowNightmare) {
            switch (m_areaModel.NightmareRewardType) {
            case AreaModel.RewardTypeIndex.Weapon:
                m_nightmareTextureWeapon.gameObject.SetActive(true);
                m_nightmareTextureWeapon.mainTexture = m_assets.results[m_nightmarePath].asset as Texture;
                break;
            case AreaModel.RewardTypeIndex.Card:
                m_nightmareTextureCard.gameObject.SetActive(true);
                m_nightmareTextureCard.mainTexture = m_assets.results[m_nightmarePath].asset as Texture;
                break;
            }
        }

        m_normalNameLabel.text = m_areaModel.normalRewardName;
        // Below 100, the label shows the percent still missing, e.g. normalPercent 65 passes "35"
        // into the progress message; at 100 or more the label is empty and the complete sprite is
        // shown instead.
        if (100 > m_areaModel.normalPercent) {
            m_normalLabel.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.WORLD_REWARD_PROGRESS), (100 - m_areaModel.normalPercent).ToString());
            m_normalCompleteSprite.gameObject.SetActive(false);
        } else {
            m_normalLabel.text = string.Empty;
            m_normalCompleteSprite.gameObject.SetActive(true);
        }
        m_hardNameLabel.text = m_areaModel.hardRewardName;
        if (100 > m_areaModel.hardPercent) {
            m_hardLabel.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.WORLD_REWARD_PROGRESS), (100 - m_areaModel.hardPercent).ToString());
            m_hardCompleteSprite.gameObject.SetActive(false);
        } else {
            m_hardLabel.text = string.Empty;
            m_hardCompleteSprite.gameObject.SetActive(true);
        }
        // These labels are filled even when an unknown nightmare type has hidden the row, since
        // only ShowNightmare is checked here.
        if (m_areaModel.questList.ShowNightmare) {
            m_nightmareNameLabel.text = m_areaModel.nightmareRewardName;
            if (100 > m_areaModel.nightmarePercent) {
                m_nightmareLabel.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.WORLD_REWARD_PROGRESS), (100 - m_areaModel.nightmarePercent).ToString());
                m_nightmareCompleteSprite.gameObject.SetActive(false);
            } else {
                m_nightmareLabel.text = string.Empty;
                m_nightmareCompleteSprite.gameObject.SetActive(true);
            }
        }

        // Input is released and the content revealed only after every image and label has been
        // set.
        UIManager.I.CommonUI.FrontalCollider = false;
        m_object.SetActive(true);
    }

    public void Close()
    {
        // Deactivating stops the running OpenImp coroutine before the assets are unloaded.
        gameObject.SetActive(false);
        CleanUpAssets();
    }

    void OnButtonClose()
    {
        Close();
    }
}
