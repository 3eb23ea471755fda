/*
 * A floor info tab. The label shows the current floor number once all floors are cleared, and the
 * section title before that. Monster thumbnails are then loaded asynchronously by model id and
 * laid out in a grid five wide. If loading fails, a Yes/No dialog either retries the same ids or
 * moves the game to the Fatal scene. OnDestroy clears the created items and unloads the assets
 * requested under this component.
 */
using UnityEngine;
using System.Collections.Generic;
public class UI_InfiniteFloorInfoTab : MonoBehaviour
{
    /// <summary>
    /// Columns per grid row.
    /// </summary>
    private const int RAW_NUM = 5;
    private const float START_Y = 50;
    private const float START_X = -220;
    private const float SPACE_OFFSET = 110;

    [SerializeField]
    private UILabel m_FloorLabel;

    [SerializeField]
    private GameObject m_IconRoot;

    string m_Image;
    string m_ImageMask;

    private List<UI_InfiniteMonsterItem> m_ItemList = new List<UI_InfiniteMonsterItem>();

    public void Open(InfiniteTopModel.Param param)
    {
        if (param.allFloorClear > 0)
        {
            m_FloorLabel.text = param.rewardStatus.currentFloor.ToString();
        }
        else
        {
            m_FloorLabel.text = param.info.GetSectionTitle();
        }
        // Monster icons are loaded only after the label is set, so the label shows even if loading
        // fails.
        LoadMonsterIconsAsync(param.monsterModelIds);
    }

    private void LoadMonsterIconsAsync(List<int> ids)
    {
		
        // モンスターアイコンのパス一覧
        List<string> monsterList = new List<string>();
        foreach (int id in ids)
        {
            string path = GetMonsterIconPath(id);
            monsterList.Add(path);
        }

        // With no ids no request is made and the grid stays empty.
        if (monsterList.Count > 0)
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(monsterList, this, (asset) =>
            {
			    // The callback can arrive after this tab has been destroyed; Unity's null check
			    // stops it from touching dead objects.
			    if( this == null ) { return; }
			
                // アセットロード完了時の処理
                if (asset.results != null && asset.results.Count > 0)
                {
                    SetupMonsterIcons(asset.results);
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            // Yes retries the whole request with the same ids and shows the dialog
                            // again if it fails again.
                            LoadMonsterIconsAsync(ids);
                        }
                        else
                        {
                            // ロード処理をそのまま放棄する
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            }, true, false, true);
        }
    }

    private void SetupMonsterIcons(Dictionary<string, AssetModel> assetDic)
    {
        if (this.gameObject == null) { return; }


        // Entries with a null model are skipped; icons follow the dictionary's enumeration order.
        foreach (string key in assetDic.Keys)
        {
            AssetModel model;
            assetDic.TryGetValue(key, out model);
            if (model != null)
            {
                // アイコン生成
                GameObject icon = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/InfiniteDungeon/UI_InfiniteMonsterItem"));
                icon.transform.parent = m_IconRoot.transform;
                icon.transform.localScale = Vector3.one;
                // The grid slot comes from the current item count. The 7th icon (count 6) goes to
                // x = -220 + 1×110 = -110, y = 50 - 1×110 = -60.
                icon.transform.localPosition = new Vector3(START_X + m_ItemList.Count % RAW_NUM * SPACE_OFFSET, START_Y - m_ItemList.Count/RAW_NUM*SPACE_OFFSET, 0);
                UI_InfiniteMonsterItem item = icon.GetComponent<UI_InfiniteMonsterItem>();
                item.Open( model.asset);
                
                m_ItemList.Add(item); // しばらく保持するでー
            }
        }
    }

    private string GetMonsterIconPath(int modelId)
    {
        // D8 pads the id to eight digits: id 123 gives "mns_00000123.png".
        return "TexturesDL/Monster/ThumbnailTextures/mns_" + modelId.ToString("D8") + ".png";
    }

    public void OnDestroy()
    {
        for (int i = 0 ; i < m_ItemList.Count; i++)
        { 
            if (m_ItemList[i] != null)
            {
                GameObject.Destroy(m_ItemList[i]);
            }
        }
        m_ItemList.Clear();
        // アセット解放
        if( Singleton<ResourceManager>.IsValid()){
            // Unload is called only when the ResourceManager singleton is still valid.
            Singleton<ResourceManager>.I.Unload( this );
        }
    }
}
