/*
 * Shared base for item windows: Open fills the title, description and action button from the item,
 * then loads its large image asynchronously. Close only deactivates the object.
 */
using UnityEngine;

using Message;

public abstract class UI_ItemWindowBase : MonoBehaviour
{
    [SerializeField]
    protected UILabel titleLabel;

    [SerializeField]
    protected UILabel detailLabel;

    [SerializeField]
    protected UITexture itemTexture;

    [SerializeField]
    private UIButton actButton;

    [SerializeField]
    protected UISprite buttonTextSprite;


    protected ItemModel.Param currentItem;


    public virtual void Open(ItemModel.Param item)
    {
        // 初期化
        gameObject.SetActive(true);
        currentItem = item;
        titleLabel.text = currentItem.name;
        detailLabel.text = currentItem.desc;
        // An item with zero stock gets a disabled action button, including its collider, and grey
        // button text.
        bool flag = currentItem.num > 0;
        actButton.collider.enabled = flag;
        actButton.isEnabled = flag;
        buttonTextSprite.color = (currentItem.num > 0) ? UnityEngine.Color.white : UnityEngine.Color.gray;

        // 画像を読み込む
        itemTexture.mainTexture = null;
        // The texture stays hidden until the async load finishes, so the previous item's image
        // never shows.
        itemTexture.gameObject.SetActive(false);

        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(currentItem.GetLargeImagePath(), this, (asset) =>
        {
            if (itemTexture != null)
            {
                itemTexture.mainTexture = asset.asset as UnityEngine.Texture;
                itemTexture.gameObject.SetActive(true);
            }
        }));

    }

    public void Close()
    {
        // Returns early when the component has already been destroyed, so a late callback can call
        // Close harmlessly.
        if (this == null) { return; }

        gameObject.SetActive(false);
    }

    protected virtual void OnButton(GameObject buttonObj)
    {
        Close();
    }

}
