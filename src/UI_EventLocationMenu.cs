/*
 * Shows a menu of status rows for an event location and turns a button press into an enhancement
 * dialog. Awake swaps label fonts and compacts the button list, and the count of remaining buttons
 * caps which button numbers are accepted. Open fills the title and one row per level entry of the
 * location data. A press on a "Button N" object loads the N-th prefab path asynchronously and
 * hands the location data, the callbacks and N to the UI_EventObjectEnhanceDialog on the new
 * object, then destroys this menu. "Button Back" closes the menu through onClose instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_EventLocationMenu : UI_EventLocationObject
{
    [SerializeField]
    private UILabel title;

    [SerializeField]
    private List<string> decidePrefabPath = new List<string>();

    [SerializeField]
    private List<UIButton> buttons = new List<UIButton>();

    /// <summary>
    /// 強化度ラベル
    /// </summary>
    [SerializeField]
    private List<UILabel> statusLevelLabels = new List<UILabel>();

    /// <summary>
    /// 最大強化度表示ラベル
    /// </summary>
    [SerializeField]
    private List<UILabel> statusMaxLevelLabels = new List<UILabel>();

    /// <summary>
    /// ステータス背景
    /// </summary>
    [SerializeField]
    private List<UISprite> statusBgSprites = new List<UISprite>();

    /// <summary>
    /// Background sprite names are indexed by eventStatusType minus one, so type 1 picks
    /// "pl_attack" and type 5 picks "pl_hit".
    /// </summary>
    string[] StatusTypeSpriteName = new string[]
    {
        "pl_attack", // ATK
        "pl_guard"  , // DEF
        "pl_hp"  ,// HP
        "pl_sp", // SP
        "pl_hit" // 命中率
    };

    /// <summary>
    /// ステータス名言語
    /// </summary>
    [SerializeField]
    private List<UISprite> statusLanguageSprites = new List<UISprite>();

    /// <summary>
    /// Name sprites are indexed the same way as StatusTypeSpriteName, so both arrays must keep the
    /// same order.
    /// </summary>
    string[] StatusLanguageSpriteName = new string[]
    {
        "txt_attack", // ATK
        "txt_guard" ,// DEF
        "txt_hp",//HP
        "txt_sp", // SP
        "txt_hit" //命中率
    };

    /// <summary>
    /// ステータス値
    /// </summary>
    [SerializeField]
    private List<UILabel> statusVolLabels = new List<UILabel>();

    /// <summary>
    /// 入力ができないフラグ
    /// ダイアログがオープン時
    /// </summary>
    private bool isDisableInput = false;

    /// <summary>
    /// 表示すボタン数
    /// </summary>
    private int statusCount = 0;

    private void Awake()
    {
        // フォントを書き換え
        if (Singleton<UIManager>.IsValid())
        {
            // Passing true also collects labels on inactive children, so rows that Open switches
            // on later get the main font too.
            var labels = this.gameObject.GetComponentsInChildren<UILabel>(true);
            foreach (var label in labels)
            {
                label.bitmapFont = Singleton<UIManager>.I.UIMainFont;
            }
        }

        // 表示している項目数を求める(上から詰めて表示するため、あらかじめ設定してあるボタンの数だけ表示できるわけないので、何個ボタンをだすかを求める必要あり
        statusCount = 0;

        // Counts non-null buttons and removes null entries. After RemoveAt the index steps back so
        // that the element shifted into slot i is still checked. For example, [A, null, B] leaves
        // [A, B] and statusCount 2.
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i] != null)
            {
                statusCount += 1;
            }
            else
            {
                // アクティブにしているボタンが飛ばされている可能性もあるので
                // 飛ばされているボタン等は削除しておく
                buttons.RemoveAt(i);
                i--;
            }
        }
    }

    public override void Open(LocationModel.Param item, List<UI_AreaLocation> areaLocations, System.Action<int, List<SpecialLocationActionParam>> onEvent, System.Action onClose)
    {
        base.Open(item, areaLocations, onEvent, onClose);

        // A missing "titleText" key yields an empty title.
        string titleString = item.locationDialogParam.baseInfo.GetString("titleText", string.Empty);
        title.text = titleString;

        List<LocationModel.Param.LocationDialogParam.ObjectLevelInfo> objectLevelInfo = item.locationDialogParam.objectLevelInfo;
        // Each widget list is checked for length and null per row, so data rows without a matching
        // widget are skipped without error. Widgets are only switched on here, never off.
        for (int i = 0; i < objectLevelInfo.Count; i++)
        {
            // A type of 0 or below leaves this row's background and name sprites untouched.
            if (statusBgSprites.Count > i && statusLanguageSprites.Count > i &&
                statusBgSprites[i] != null && statusLanguageSprites[i] != null)
            {
                // ステータス表示用の背景
                if (objectLevelInfo[i].eventStatusType > 0)
                {
                    // 背景
                    statusBgSprites[i].SetSprite(StatusTypeSpriteName[objectLevelInfo[i].eventStatusType - 1], false);
                    statusBgSprites[i].gameObject.SetActive(true);

                    // 言語
                    statusLanguageSprites[i].SetSprite(StatusLanguageSpriteName[objectLevelInfo[i].eventStatusType - 1], false);
                    statusLanguageSprites[i].gameObject.SetActive(true);
                }
            }

            // Level and max level go to separate labels; for example, currentLv 3 and maxLv 10
            // give "3" and "/10".
            if (statusLevelLabels.Count > i && statusMaxLevelLabels.Count > i &&
                statusLevelLabels[i] != null && statusMaxLevelLabels[i] != null)
            {
                // ステータス強化度
                statusLevelLabels[i].text = objectLevelInfo[i].currentLv.ToString();
                statusLevelLabels[i].gameObject.SetActive(true);

                // ステータス強化度表示用
                statusMaxLevelLabels[i].text = "/" + objectLevelInfo[i].maxLv.ToString();
                statusMaxLevelLabels[i].gameObject.SetActive(true);
            }

            // The value label is filled independently of the level labels, so a row can show its
            // value without level widgets.
            if (statusVolLabels.Count > i && statusVolLabels[i] != null)
            {
                // ステータス量
                statusVolLabels[i].text = objectLevelInfo[i].val.ToString();
                statusVolLabels[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// sel is the 1-based button number from OnButton. The load runs as a coroutine on this object,
    /// so the caller returns before the prefab arrives.
    /// </summary>
    public virtual void Selected(int sel, string path)
    {
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) =>
        {
            // If the instantiated asset is not a GameObject, or lacks UI_EventObjectEnhanceDialog,
            // the callback returns and this menu stays in place.
            var obj = Instantiate(asset.asset) as GameObject;
            if (obj == null)
            {
                return;
            }

            // Parents the dialog under the system GUI root and resets its local transform, so it
            // sits at the parent's origin with unit scale whatever the prefab saved.
            obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;

            var component = obj.GetComponent<UI_EventObjectEnhanceDialog>();

            if (component == null)
            {
                return;
            }

            // The dialog receives the stored location data and both callbacks, so it takes over
            // reporting the decision or the close. This menu's onClose is not called on this path.
            component.Open(item, areaLocations, onEvent, onClose, sel);

            // 必要はないと思うが念のため
            Destroy(gameObject);
        }, true, false, true, false));
    }

    public void Close()
    {
        if (onClose != null)
        {
            onClose();
        }

        Destroy(gameObject);
    }

    void OnButton(GameObject buttonObj)
    {
        if (isDisableInput)
        {
            return;
        }

        // Button names encode their role: "Button 2" yields num 2 and key 1, so
        // decidePrefabPath[1] plus ".prefab" is loaded with sel 2.
        string objName = buttonObj.name;

        if(objName.Contains("Button "))
        {
            string numStr = objName.Replace("Button ", string.Empty);
            int num = 0;
            if (int.TryParse(numStr, out num))
            {
                // 表示しているボタンの上限以下であるかチェック
                // keyがすくないボタンが飛ばされている可能性もあるので、各親から数えて数字 - 1でkeyになる
                int key = num - 1;

                // Accepts only 1 to statusCount and only when a path exists. For example, with
                // three non-null buttons, "Button 4" is rejected even if a fourth path exists.
                // Buttons are disabled as soon as Selected starts the load, so presses made before
                // the prefab arrives are dropped.
                if (num > 0 && num <= statusCount && key < decidePrefabPath.Count)
                {
                    // プレハブへパスから決定したUIかを判断して分岐
                    Selected(num, decidePrefabPath[key] + ".prefab");

                    // これ以上処理されるのはまずいので、ボタン無効化
                    DisableButtons();
                }
            }
            else
            {
                // A non-numeric suffix is handled only for "Back"; any other name has no effect.
                if (numStr == "Back")
                {
                    Close();
                }
            }
        }
    }

    /// <summary>
    /// すべてのボタンを無効にする
    /// </summary>
    void DisableButtons()
    {
        // Disables each UIButton component. The flag also makes OnButton return early for any
        // press still delivered.
        foreach (var button in buttons)
        {
            button.enabled = false;
        }

        isDisableInput = true;
    }
}
