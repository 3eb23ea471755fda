/*
 * One candidate entry in a model change menu, opened either for a building model or for a weapon
 * look. It loads its thumbnail asynchronously and keeps a check state. A click reports back to the
 * ChangeModelMenu by weapon id or by building model name.
 */
using UnityEngine;

/// <summary>
/// 見た目変更メニュー(ChangeModelMenu)の候補ボタン. 建物モデル / 武器の見た目のサムネイルを表示し、選択中チェックを持つ
/// </summary>
public class ModelImageButton : MonoBehaviour
{
    [SerializeField] private UITexture m_Image;
    [SerializeField] private GameObject m_CheckMark;
    [SerializeField] private UISprite m_ElementIcon;

    public string m_buildingModelName = string.Empty;
    /// <summary>
    /// A value of -1 means no weapon. OnClick uses m_weaponId &gt;= 0 to choose between the weapon
    /// and the building overload of ChangeButton.
    /// </summary>
    public int m_weaponId = -1;
    public TownModel.ChangeModel m_changeModel = null;

    private ChangeModelMenu m_menu = null;
    private bool m_isCheck = false;

    /// <summary>
    /// 建物モデルの候補として開く
    /// </summary>
    public void Open(TownModel.ChangeModel model, ChangeModelMenu menu, bool isCheck)
    {
        m_changeModel = model;
        m_buildingModelName = model.modelId;
        m_menu = menu;
        m_ElementIcon.gameObject.SetActive(false);
        LoadImage(BuildingModel.BuildingInfo.GetImagePath(model.modelId));
        SetCheck(isCheck);
    }

    /// <summary>
    /// 武器の見た目(属性)の候補として開く
    /// </summary>
    public void Open(int weaponId, ChangeModelMenu menu, bool isCheck, int element)
    {
        m_weaponId = weaponId;
        m_menu = menu;
        m_ElementIcon.gameObject.SetActive(element > 0);
        // The sprite name pads the element to two digits, so 3 becomes "att_03". The icon itself
        // is hidden when element is 0 or less.
        m_ElementIcon.spriteName = "att_" + element.ToString("D2");
        LoadImage(WeaponModel.GetImagePath(weaponId));
        SetCheck(isCheck);
    }

    public void SetCheckOn()
    {
        SetCheck(true);
    }

    public void SetCheckOff()
    {
        SetCheck(false);
    }

    public bool GetCurrentCheck()
    {
        return m_isCheck;
    }

    private void SetCheck(bool isCheck)
    {
        m_isCheck = isCheck;
        m_CheckMark.SetActive(isCheck);
    }

    private void LoadImage(string path)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel ret) => {
            // The load finishes later, so this first checks, using Unity's == null, that the
            // button has not been destroyed in the meantime. It also skips a null asset, which
            // leaves the old texture in place.
            if (this != null && ret.asset != null)
            {
                m_Image.mainTexture = ret.asset as Texture;
            }
        });
    }

    private void OnDestroy()
    {
        // Unload is given this, the same owner passed to LoadAsyncRequest. The call is skipped
        // when the ResourceManager singleton is no longer valid.
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    /// <summary>
    /// 押されたらこの候補だけをチェック状態にする
    /// </summary>
    private void OnClick()
    {
        // Clicks are ignored, with no sound, until one of the Open overloads has set a menu.
        if (m_menu == null)
        {
            return;
        }
        Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
        if (m_weaponId >= 0)
        {
            m_menu.ChangeButton(m_weaponId);
        }
        else
        {
            m_menu.ChangeButton(m_buildingModelName);
        }
    }
}
