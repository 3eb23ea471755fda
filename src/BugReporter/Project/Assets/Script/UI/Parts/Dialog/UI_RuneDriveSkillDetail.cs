/*
 * Maps preloaded rune textures by bare file name and uses them to fill a row of rune-drive slots
 * under a root object with icons and passive skill labels. The static GetPreloadPath builds the
 * list of texture paths for a card. Once those paths are loaded into a path-to-asset map,
 * Initialize stores the textures, and SetupPrefab reads that store for each slot. SetupPrefab does
 * nothing until Initialize has stored at least one entry.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ルーンドライブカード詳細.
/// </summary>
public class UI_RuneDriveSkillDetail
{
    /// <summary>
    /// ルーン.
    /// </summary>
    public const string RUNE_PREFAB_NAME = "Rune";
    /// <summary>
    /// ルーン(裏).
    /// </summary>
    public const string RUNE_FRAME_PREFAB_NAME = "Rune Frame";
    /// <summary>
    /// ルーンマーク.
    /// </summary>
    public const string RUNE_MARK_PREFAB_NAME = "Rune Mark";
    /// <summary>
    /// スキルのテキスト＋アニメーション.
    /// </summary>
    public const string SKILL_TEXT_PREFAB_NAME = "SkillText";

    /// <summary>
    /// 読み込みしたテクスチャ.
    /// </summary>
    private Dictionary<string, Texture2D> m_loadTextures =
        new Dictionary<string, Texture2D>();

    /// <summary>
    /// 準備.
    /// </summary>
    /// <param name="loadAssets">ロードしたアセット.</param>
    /// <param name="preloadList">プリロードリスト.</param>
    public void Initialize(Dictionary<string, AssetModel> loadAssets, List<string> preloadList)
    {
        // Clearing first means each call replaces the whole texture set and drops entries from a
        // previous card.
        m_loadTextures.Clear();

        // プリロードリスト的に細かくフルパスで指定しているが、
        // どうせ見ないので、ClearしてAddでファイル名(拡張子なし)で挿入する.
        foreach (var i in preloadList)
        {
            // Keys are file names without extension, so a path ending in rune_mark.png becomes
            // rune_mark, which is the name SetupUITexture looks up. A path missing from
            // loadAssets, or an asset that is not a Texture2D, stores null.
            m_loadTextures[Path.GetFileNameWithoutExtension(i)] =
                (loadAssets.ContainsKey(i) ? loadAssets[i].asset as Texture2D : null);
        }
    }

    /// <summary>
    /// プレハブのセットアップ.
    /// </summary>
    /// <remarks>
    /// 比較用にカードの情報をあえてここで受け取っている.
    /// </remarks>
    /// <param name="card">カード情報.</param>
    /// <param name="prm">引数.</param>
    public void SetupPrefab(CardModel.Param card, Param prm)
    {
        // ルーンドライブのパラメータがない.
        if (card.runeDriveParams == null ||
            m_loadTextures.Count == 0)
        {
            // Nothing is touched on this path, so the slots keep whatever state they had before.
            return;
        }

        // プレハブの展開数と指定サイズが異なる場合がある.
        var prefabSkillSlotCount = prm.root.transform.childCount;
        var prmSkillSlotCount = card.runeDriveParams.Length;

        // Slots are the root's children in order. With 5 children and 3 rune params, slots 0 to 2
        // are shown and filled while slots 3 and 4 are hidden.
        for (var i = 0; i < prefabSkillSlotCount; ++i)
        {
            var iSlot = prm.root.transform.GetChild(i);
            if (iSlot == null || iSlot.gameObject == null)
            {
                break;
            }
            var iSlotGameObj = iSlot.gameObject;

            // スロットがカード情報より大きい.
            if (i >= prmSkillSlotCount)
            {
                // 非表示にしておく.
                iSlotGameObj.SetActive(false);
                continue;
            }
            // Re-activating is needed because an earlier call with fewer runes may have hidden
            // this slot.
            iSlotGameObj.SetActive(true);

            // ルーンのテクスチャをセットする.
            if (prm.setupIcon)
            {
                SetupUITexture(iSlotGameObj, RUNE_PREFAB_NAME, RuneDriveParam.GetSpriteName(card.runeDriveParams[i].id));
                // Frame and mark textures are the same for every slot; only the rune image depends
                // on the rune id.
                SetupUITexture(iSlotGameObj, RUNE_FRAME_PREFAB_NAME, "rune_base_03");
                SetupUITexture(iSlotGameObj, RUNE_MARK_PREFAB_NAME, "rune_mark");
            }

            if (prm.setupLabel)
            {
                // スキル名が設定されたパッシブを見つける.
                foreach (var j in card.exPassiveSkills)
                {
                    // ルーン情報のパッシブスキルのIDと違う.
                    if ((int)j.id != card.runeDriveParams[i].psvSkillId)
                    {
                        continue;
                    }

                    // Only the first passive whose id equals the rune's psvSkillId is used. With
                    // no match, the label keeps its previous text.
                    SetupRuneDriveSkillLabel(iSlotGameObj, j.desc);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Settings for one SetupPrefab call: root holds the slot children, and the two flags choose
    /// whether icons and labels are written.
    /// </summary>
    public class Param
    {
        /// <summary>
        /// ルーン一つ分のオブジェクトを展開するRootObject.
        /// </summary>
        public GameObject root { get; set; }
        /// <summary>
        /// アイコンをセットするか.
        /// </summary>
        public bool setupIcon { get; set; }
        /// <summary>
        /// ラベルをセットするか.
        /// </summary>
        public bool setupLabel { get; set; }
    }

    /// <summary>
    /// UITextureのセットアップ.
    /// </summary>
    /// <param name="slotObject">スロットオブジェクト.</param>
    /// <param name="frefabName">UITextureのあるやつの名前.</param>
    /// <param name="texName">セットする名前.</param>
    private void SetupUITexture(GameObject slotObject, string frefabName, string texName)
    {
        // A slot without the named child, or whose child has no UITexture, is left unchanged.
        var uiTexture = slotObject.transform.Find(frefabName);
        if (uiTexture == null)
        {
            return;
        }

        var uiUITexture = uiTexture.GetComponent<UITexture>();
        if (uiUITexture == null)
        {
            return;
        }

        // Can assign null when the preload entry had no loaded asset (see Initialize).
        uiUITexture.mainTexture = m_loadTextures[texName];
    }

    /// <summary>
    /// スキルラベルのセットアップ.
    /// </summary>
    /// <param name="slotObject">スロットオブジェクト.</param>
    /// <param name="text">セットするテキスト.</param>
    private void SetupRuneDriveSkillLabel(GameObject slotObject, string text)
    {
        var uiText = slotObject.transform.Find(SKILL_TEXT_PREFAB_NAME);
        if (uiText == null)
        {
            return;
        }

        var uiUILabel = uiText.GetComponent<UILabel>();
        if (uiUILabel == null)
        {
            return;
        }

        uiUILabel.text = text;
    }

    /// <summary>
    /// ルーン情報のパスを取得.
    /// </summary>
    /// <param name="card">カード情報.</param>
    public static List<string> GetPreloadPath(CardModel.Param card)
    {
        // The two shared textures come first, then one path per rune built from the same
        // GetSpriteName names that SetupPrefab looks up. A card without runeDriveParams yields
        // just the two shared paths.
        var preloadPath = new List<string> {
            UI_InGameRuneDrive.CreateTextureFullPath("rune_base_03"),
            UI_InGameRuneDrive.CreateTextureFullPath("rune_mark"),
        };

		if( card.runeDriveParams != null ){

	        foreach (var i in card.runeDriveParams)
	        {
	            preloadPath.Add(UI_InGameRuneDrive.CreateTextureFullPath(RuneDriveParam.GetSpriteName(i.id)));
	        }

        }

        return preloadPath;
    }
}
