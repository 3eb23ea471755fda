/*
 * Builds a stack of web link buttons, plus an optional event bonus button, under this object and
 * slides the stack between a shown and a hidden local position. Setup loads the button textures,
 * creates one button per loaded texture and subscribes to the area menu's first row; its OnMove
 * and OnMoved events start and stop a coroutine that keeps the stack offset by the row's slide.
 * Show and Hide tween the position and toggle every descendant, OnDisable snaps to the matching
 * end position, and OnDestroy unsubscribes and releases the assets loaded for this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_AreaLinkToWebList : MonoBehaviour
{
    private const string buttonNameBase = "TexturesDL/Area/Link/";
    private const string buttonPrefabPath = "UI/Prefabs/UI_AreaLinkToWebButton";
    private const string buttonPrefabPathShiratama = "UI/Prefabs/Area/Shiratama/UI_AreaShiratamaButton";
    /// <summary>
    /// Vertical spacing in local units between stacked buttons.
    /// </summary>
    private const float buttonOffsetY = 140f;

    /// <summary>
    /// The hidden slot used by Hide and HideImmediate; basePosition is the shown slot and the
    /// origin that menu slide offsets are added to.
    /// </summary>
    private readonly Vector3 hidePosition = new Vector3(-180f, 5f, 0f);
    private readonly Vector3 basePosition = new Vector3(3f, 5f, 0f);

    private UI_AreaMenu uiAreaMenu;
    private bool isShow = false;
    /// <summary>
    /// Number of buttons Setup created, link buttons and bonus button together; it also places the
    /// bonus button.
    /// </summary>
    public int count = 0;
    /// <summary>
    /// True between the first row's OnMove and OnMoved events; it survives OnDisable so OnEnable
    /// can resume following the menu.
    /// </summary>
    private bool isAreaMenuPlaying = false;
    /// <summary>
    /// Stopped by Hide, by OnDisable and before each restart, so only one follow coroutine runs.
    /// </summary>
    private Coroutine currentMoveCoroutine = null;

    #region Public
    private void Start()
    {
        count = 0;
        // コールバックを登録するためにリストを作る段階でHideを行う
        HideImmediate();
    }

    /// <summary>
    /// Runs on the ResourceManager, not on this component, so loading is not stopped when this
    /// object is deactivated; callers can yield on the returned Coroutine.
    /// </summary>
    public Coroutine Setup(QuestListModel.Param.LinkToWeb[] buttonModels, EventLevelUpBonusInfo eventLevelUpBonusInfo, UI_AreaMenu uiAreaMenu)
    {
        return Singleton<ResourceManager>.I.StartCoroutine(_Setup(buttonModels, eventLevelUpBonusInfo, uiAreaMenu));
    }
    private IEnumerator _Setup(QuestListModel.Param.LinkToWeb[] buttonModels, EventLevelUpBonusInfo eventLevelUpBonusInfo, UI_AreaMenu uiAreaMenu)
    {
        count = 0;
        this.uiAreaMenu = uiAreaMenu;

        if (buttonModels != null && buttonModels.Length > 0)
        {
            List<string> buttonPaths = new List<string>();
            for (int i = 0; i < buttonModels.Length; i++)
            {
                string buttonName = GetButtonAssetPath(buttonModels[i].buttonName);
                buttonPaths.Add(buttonName);
            }
            // 引数にthisを追加することでリンクボタンのアセットがShowDialogの終了と共に解放されるのを防ぐ
            AssetsModel assetsModel = null;
            // All textures load in one batch before any button is made; results are looked up by
            // the same path strings.
            yield return Singleton<ResourceManager>.I.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(buttonPaths, this, model => assetsModel = model, true));

            Object buttonPrefab = Resources.Load(buttonPrefabPath);

            for (int index = 0; index < buttonModels.Length; index++)
            {
                QuestListModel.Param.LinkToWeb model = buttonModels[index];
                string url = NetworkManager.APP_HOST + model.buttonURL;
                string assetName = GetButtonAssetPath(model.buttonName);
                Texture2D buttonTexture = null;
                Dictionary<string, AssetModel> assetsDic = assetsModel.results;
                if (assetsDic.ContainsKey(assetName))
                {
                    buttonTexture = assetsDic[assetName].asset as Texture2D;
                }

                // 画像がなかったらボタンを表示しない
                if (buttonTexture == null)
                {
                    continue;
                }

                // 画像が取得できたらボタンを作成
                GameObject buttonObj = Instantiate(buttonPrefab) as GameObject;
                buttonObj.transform.parent = transform;
                // Placed by index, not by count, so a button skipped for a missing texture leaves
                // an empty 140-unit slot.
                buttonObj.transform.localPosition = new Vector3(0, buttonOffsetY * index, 0);
                buttonObj.transform.localScale = Vector3.one;
                buttonObj.transform.localRotation = Quaternion.identity;

                UI_AreaLinkToWebButton linkToWebButton = buttonObj.GetComponent<UI_AreaLinkToWebButton>();
                linkToWebButton.Init(buttonTexture, url);

                ++count;
            }
        }

        if (eventLevelUpBonusInfo != null)
        {
            Texture2D buttonTexture = null;
            var currentRewardTexturePath = eventLevelUpBonusInfo.CurrentLevelRewardAssetPath;
            // No texture is loaded at the maximum level or without a path, but the button below is
            // still created and given a null texture.
            if (eventLevelUpBonusInfo.IsNowLevelMax == false && string.IsNullOrEmpty(currentRewardTexturePath) == false)
            {
                AssetModel assetModel = null;
                yield return Singleton<ResourceManager>.I.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(currentRewardTexturePath, this, model => assetModel = model, true));
                string assetName = GetButtonAssetPath(eventLevelUpBonusInfo.startAsset);
                if(assetModel != null)
                {
                    buttonTexture = assetModel.asset as Texture2D;
                }
            }

            Object buttonPrefab = Resources.Load(buttonPrefabPathShiratama);

            // 画像が取得できたらボタンを作成
            GameObject buttonObj = Instantiate(buttonPrefab) as GameObject;
            buttonObj.transform.parent = transform;
            // Stacked above the link buttons: with two created, it sits at y 280.
            buttonObj.transform.localPosition = new Vector3(0, buttonOffsetY * count, 0);
            buttonObj.transform.localScale = Vector3.one;
            buttonObj.transform.localRotation = Quaternion.identity;

            var shiratamaButton = buttonObj.GetComponent<UI_AreaShiratamaButton>();
            shiratamaButton.Init(buttonTexture, eventLevelUpBonusInfo);

            ++count;
        }

        // Subscribed last, after every button exists; OnDestroy removes these handlers.
        if (uiAreaMenu.FirstRow != null)
        {
            uiAreaMenu.FirstRow.OnMove += OnAreaMenuMove;
            uiAreaMenu.FirstRow.OnMoved += OnAreaMenuMoved;
        }
    }

    /// <summary>
    /// Children are activated at once, while the 0.45-second move still runs after the optional
    /// delay.
    /// </summary>
    public void Show(float delay = 0f)
    {
        isShow = true;
        iTween.MoveTo(gameObject, iTween.Hash(
                "position", basePosition, "islocal", true,
                "time", 0.45f, "delay", delay, "easetype", iTween.EaseType.linear));
        SetChildButtonActive(this.isShow);
    }

    public void Hide()
    {
        isShow = false;
        // Stopped first so it cannot overwrite the tweened position each frame.
        if (currentMoveCoroutine != null)
        {
            Singleton<ResourceManager>.I.StopCoroutine(currentMoveCoroutine);
            currentMoveCoroutine = null;
        }
        iTween.MoveTo(gameObject, iTween.Hash(
                "position", hidePosition, "islocal", true,
                "time", 0.5f, "easetype", iTween.EaseType.linear));
        SetChildButtonActive(this.isShow);
    }

    /// <summary>
    /// Sets position and state without tweening or touching child activity.
    /// </summary>
    public void ShowImmediate()
    {
        transform.localPosition = basePosition;
        isShow = true;
    }

    public void HideImmediate()
    {
        transform.localPosition = hidePosition;
        isShow = false;
    }

    #endregion

    #region Private

    private void OnAreaMenuMove()
    {
        if (currentMoveCoroutine != null)
        {
            Singleton<ResourceManager>.I.StopCoroutine(currentMoveCoroutine);
            currentMoveCoroutine = null;
        }
        currentMoveCoroutine = Singleton<ResourceManager>.I.StartCoroutine(_OnAreaMenuMove());
    }

    private IEnumerator _OnAreaMenuMove()
    {
        UI_AreaMenuRow row = uiAreaMenu.FirstRow;
        isAreaMenuPlaying = true;

        // 5行以上のメニュー中は位置調整が必要
        float mulOffset = 1f;
        // With more than three closed-view entries the slide is scaled by 1.29: slidePosX -100
        // puts x at 3 - 129 = -126.
        if (row.CloseViewCount > 3)
        {
            mulOffset = 1.29f;
        }

        // The position is written after each frame's wait, so the frame in which OnMoved clears
        // the flag still applies the last slide value.
        while (isAreaMenuPlaying)
        {
            yield return null;
            Vector3 pos = basePosition;
            pos.x += row.slidePosX * mulOffset;
            transform.localPosition = pos;
        }
        currentMoveCoroutine = null;
    }

    private void OnAreaMenuMoved()
    {
        isAreaMenuPlaying = false;
    }

    private string GetButtonAssetPath(string assetName)
    {
        // "Foo" becomes "TexturesDL/Area/Link/Foo.png"; the result is both the load path and the
        // lookup key.
        return buttonNameBase + assetName + ".png";
    }

    private void OnDisable()
    {
        // Tweens are cancelled and the object snapped to the end position for isShow, so a disable
        // mid-move leaves the stack at an end point.
        iTween.Stop(gameObject);

        if (currentMoveCoroutine != null)
        {
            if (Singleton<ResourceManager>.IsValid())
            {
                Singleton<ResourceManager>.I.StopCoroutine(currentMoveCoroutine);
            }
            currentMoveCoroutine = null;
        }

        if (isShow)
        {
            ShowImmediate();
        }
        else
        {
            HideImmediate();
        }
    }

    private void OnEnable()
    {
        // Resumes following only when a menu move was still in progress when the object was
        // disabled.
        if (isAreaMenuPlaying && currentMoveCoroutine == null && uiAreaMenu != null && uiAreaMenu.FirstRow != null)
        {
            currentMoveCoroutine = Singleton<ResourceManager>.I.StartCoroutine(_OnAreaMenuMove());
        }
    }

    private void OnDestroy()
    {
        if (uiAreaMenu != null && uiAreaMenu.FirstRow != null)
        {
            uiAreaMenu.FirstRow.OnMove -= OnAreaMenuMove;
            uiAreaMenu.FirstRow.OnMoved -= OnAreaMenuMoved;
        }

        // 呼出時にもうない場合があるため、IsValidがTrueの時のみ
        if (Singleton<ResourceManager>.IsValid())
        {
            // Releases the assets Setup loaded with this component as owner.
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    private void SetChildButtonActive(bool isActive)
    {
        // Includes inactive descendants so hidden buttons can be shown again; every descendant is
        // switched, and the root is skipped so this object stays active.
        Transform[] childTransform = gameObject.transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < childTransform.Length; i++)
        {
            if (childTransform[i] == transform)
            {
                continue;
            }
            childTransform[i].gameObject.SetActive(isActive);
        }

    }

    #endregion

}
