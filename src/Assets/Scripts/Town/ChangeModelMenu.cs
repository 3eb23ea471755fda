/*
 * Shows a grid of choice buttons for one of three targets: a town building's model, a weapon's
 * appearance, or a weapon's element variant. Each Open method stores the target and a completion
 * callback, destroys the previous buttons, clones the template button once per choice under the
 * grid, and lays the grid out. ChangeButton keeps the check marks in step with the current choice.
 * The change action reads the checked button and starts a coroutine that sends a building or
 * weapon request to the server, chosen by the serialized mode rather than by which Open was
 * called. Close destroys the buttons, reports false through whichever callback is still set, and
 * clears all per-open state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeModelMenu : MonoBehaviour
{
    /// <summary>
    /// Grid X offset used when the layout counts a single item.
    /// </summary>
    private const float ONE_ITEM_GRID_POS_X = -88.0f;
    /// <summary>
    /// Grid X offset used when the layout counts more than one item.
    /// </summary>
    private const float MULCH_ITEM_GRID_POS_X = -175.0f;
    
    public enum MODE
    {
        TOWN_BUILDING,
        WEAPON,
    }

    /// <summary>
    /// Live buttons from the current opening; ResetButton destroys them and empties this list
    /// before each rebuild and on Close.
    /// </summary>
    private List<ModelImageButton> modelImageButtons = new List<ModelImageButton>();
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private GameObject ModelButton;
    [SerializeField] private GameObject Grid;
    [SerializeField] private GameObject itemsBG;
    [SerializeField] private UILabel detailLabel_1;
    [SerializeField] private UILabel detailLabel_2;
	private UIScrollView scroll_view_building;

    private Building targetBuilding = null;
    private WeaponModel.Param m_targetWeapon = null;
    /// <summary>
    /// Used by both Open overloads; Close and the weapon response check it before the
    /// element-change callback.
    /// </summary>
    private System.Action<bool> completeCallback = null;
    /// <summary>
    /// Set only by OpenElementChangeMenu, and it also receives the weapon data that the server
    /// returns.
    /// </summary>
    private System.Action<bool, WeaponModel.Param> completeCallbackWeaponElementChange = null;

    /// <summary>
    /// Inspector-set and never changed by the Open methods, so it alone decides which request
    /// OnClickChangeModel sends.
    /// </summary>
    [SerializeField] private MODE mMode = MODE.TOWN_BUILDING;

    public void Open(Building target, System.Action<bool> onComplete)
    {
        titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BUILDING_CHANGE_TITLE);
        detailLabel_1.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BUILDING_CHANGE_DETAIL);
        detailLabel_2.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BUILDING_CHANGE_NOTICE);
        this.targetBuilding      = target;
        this.completeCallback    = onComplete;

        ResetButton();
        gameObject.SetActive(true);

		// The scroll view is looked up by child path on first use and then cached.
		if (scroll_view_building == null) {
			scroll_view_building = transform.FindChild("Dialog/DetailInfo/Scroll View").gameObject.GetComponent<UIScrollView>();
		}

		if (null != scroll_view_building) {
			
			// Moving by minus the current Y puts the view back at Y 0, and DisableSpring stops any
			// spring still moving it, so each opening starts at the top.
			float fSavePosY = scroll_view_building.transform.localPosition.y;
			scroll_view_building.MoveRelative( new Vector3( 0, -fSavePosY) );
			scroll_view_building.DisableSpring();
		}

        var modelNo = target.Info.currentModelNo;
        // A current model number of 0 is treated as 1, so the first model is checked.
        if (modelNo == 0) modelNo = 1;

        foreach (var m in target.Info.models)
        {
            var obj = Instantiate(ModelButton) as GameObject;
            obj.SetActive(true);
            obj.transform.parent = Grid.transform;
            obj.transform.localScale = Vector3.one;
            var button = obj.transform.GetComponent<ModelImageButton>();
            button.Open(m, this, m.modelChangeNo == modelNo);
            this.modelImageButtons.Add(button);
        }
        Grid.gameObject.GetComponent<UIGrid>().Reposition();
    }

    public void Open(WeaponModel.Param weapon, System.Action<bool> onComplete)
    {
        titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_APPEARANCE_CHANGE_TITLE);
        detailLabel_1.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_APPEARANCE_CHANGE_DETAIL);
        this.m_targetWeapon = weapon;
        this.completeCallback = onComplete;

        ResetButton();
        gameObject.SetActive(true);
        // The last decimal digit of appearanceId selects the variant, and the rest is the base id,
        // e.g. 70232 gives index 2 and base 70230.
        var index = weapon.appearanceId % 10;
        var id = weapon.appearanceId - index;
        // cnt is the smaller of the weapon id's last digit and appearanceCnt, e.g. weaponId 70233
        // with appearanceCnt 2 gives 2.
        var cnt = weapon.weaponId % 10 <= weapon.appearanceCnt ? weapon.weaponId % 10 : weapon.appearanceCnt;
        // For weapon ids 70231 to 70233 the loop starts at 1, so no button is made for the base id
        // itself.
        var min = weapon.weaponId >= 70231 && weapon.weaponId <= 70233 ? 1 : 0;

        // Clamps the checked variant to the highest one listed, so one button is still checked
        // when the appearance digit is larger than cnt.
        index = index >= cnt ? cnt : index;

        for (var i = min; i <= cnt; i++)
        {
            var obj = Instantiate(ModelButton) as GameObject;
            obj.SetActive(true);
            obj.transform.parent = Grid.transform;
            obj.transform.localScale = Vector3.one;
            var button = obj.transform.GetComponent<ModelImageButton>();
            // Buttons cover ids base+min through base+cnt, e.g. base 70230 with min 0 and cnt 2
            // gives 70230, 70231 and 70232.
            button.Open(id + i, this, i == index,0);
            this.modelImageButtons.Add(button);
        }

        Grid.gameObject.GetComponent<UIGrid>().Reposition();

        // After this step cnt is the button count minus one in both cases: min 1 gives cnt buttons
        // and min 0 gives cnt+1.
        if (weapon.weaponId >= 70231 && weapon.weaponId <= 70233)
        {
            cnt--;
        }
        // So a value of 1 means two buttons. A value of 0 means one button, and then the grid
        // position is left as it was.
        if (cnt == 1)
        {
            Grid.transform.localPosition = new Vector3(ONE_ITEM_GRID_POS_X, 0, 0);
        }
        else if (cnt > 1)
        {
            Grid.transform.localPosition = new Vector3(MULCH_ITEM_GRID_POS_X, 0, 0);
        }
    }

    public void OpenElementChangeMenu(WeaponModel.Param weapon, System.Action<bool, WeaponModel.Param> onComplete)
    {
        titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ELEMENT_CHANGE_TITLE);
        detailLabel_1.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ELEMENT_CHANGE_DETAIL);
        
        // Read before any buttons are added, for use in growing the background below.
        float fOneGridHeight = Grid.GetComponent<UIGrid>().cellHeight;
        
        this.m_targetWeapon = weapon;
        this.completeCallbackWeaponElementChange = onComplete;
        
        ResetButton();

        var nChangeListNum = weapon.changeList.Count;

        for (var i = 0; i < nChangeListNum ;i++ )
        {
            var obj = Instantiate(ModelButton) as GameObject;
            obj.SetActive(true);
            obj.transform.parent = Grid.transform;
            obj.transform.localScale = Vector3.one;
            var button = obj.transform.GetComponent<ModelImageButton>();
            // The button whose id equals the weapon's current awId starts checked, and each button
            // is also given its element value.
            button.Open(weapon.changeList[i].wId, this, weapon.awId == weapon.changeList[i].wId, weapon.changeList[i].elem);
            this.modelImageButtons.Add(button);
        }
        
        if (nChangeListNum == 1)
        {
            Grid.transform.localPosition = new Vector3(ONE_ITEM_GRID_POS_X, -288, 0);
        }
        else if (nChangeListNum > 1 && nChangeListNum <= 3)
        {
            Grid.transform.localPosition = new Vector3(MULCH_ITEM_GRID_POS_X, -288, 0);
        }
        else if (nChangeListNum > 3)
        {
			// For four or more items the rows are counted three to a row, e.g. 4 gives 2 and 7
			// gives 3. The background sprite's current height grows by that many cell heights.
			int nAdditionalRowsCnt = (nChangeListNum -1) / 3 +1;
			itemsBG.GetComponent<UISprite>().height += (int)(fOneGridHeight * nAdditionalRowsCnt);
            Grid.transform.localPosition = new Vector3(MULCH_ITEM_GRID_POS_X, -288, 0);
        }
        
        // Reposition runs after the grid is placed, so the children are laid out from the new
        // origin.
        Grid.gameObject.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
	/// ボタンの画像をかえます
    /// </summary>
    /// <param name="currentModelId">現在のモデルId</param>
    public void ChangeButton(string currentModelId)
    {
        // Every button whose model name matches is checked and every other button is unchecked.
        foreach (var m in this.modelImageButtons)
        {
            if (m.m_buildingModelName == currentModelId)
            {
                m.SetCheckOn();
            }
            else
            {
                m.SetCheckOff();
            }
        }
    }

    /// <summary>
    /// Weapon counterpart of the overload above, matching on the button's weapon id instead of its
    /// building model name.
    /// </summary>
    public void ChangeButton(int currentWeaponId)
    {
        foreach (var m in this.modelImageButtons)
        {
            if (m.m_weaponId == currentWeaponId)
            {
                m.SetCheckOn();
            }
            else
            {
                m.SetCheckOff();
            }
        }
    }

    private void ResetButton()
    {
        foreach (var obj in modelImageButtons)
        {
            // Unity's Destroy takes effect at the end of the frame, so the list is cleared now to
            // drop the references at once.
            Destroy(obj.gameObject);
        }

        this.modelImageButtons.Clear();
    }

    public void Close()
    {
        ResetButton();

        gameObject.SetActive(false);

        // Only one callback fires, with completeCallback taking priority, and both receive false
        // to signal no change.
        if (this.completeCallback != null)
        {
            this.completeCallback(false);
        }
        else if(this.completeCallbackWeaponElementChange != null )
        {
            this.completeCallbackWeaponElementChange(false,this.m_targetWeapon);
        }
        
        // Clearing the targets and callbacks means a later Close cannot report to this opening
        // again.
        this.targetBuilding = null;
        this.m_targetWeapon = null;
        this.completeCallback = null;
        this.completeCallbackWeaponElementChange = null;
    }

    /// <summary>
    /// 変更
    /// </summary>
    private void OnClickChangeModel()
    {
        // Takes the first checked button in list order.
        var b = this.modelImageButtons.Find(a => a.GetCurrentCheck());
        switch (this.mMode)
        {
            case MODE.TOWN_BUILDING:
                this.StartCoroutine(this.RequestChangeModel(b.m_changeModel, this.targetBuilding));
                break;
            case MODE.WEAPON:
                this.StartCoroutine(this.RequestChangeModel(b.m_weaponId));
                break;
        }
    }

    private IEnumerator RequestChangeModel(TownModel.ChangeModel changeModel, Building targetBuilding)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // The building's model number and 3D model are changed here, before the server has
        // answered.
        var cm = changeModel;
        targetBuilding.Info.currentModelNo = cm.modelChangeNo;
        var model = BuildingModel.BuildingInfo.GetModelId(cm.modelId, cm.themeTimeIds, Singleton<TownManager>.I.Data.shipThemeOrder);
        // The theme order from the town data is used when building the model id, and the request
        // is sent only after the new model object is created.
        yield return StartCoroutine(targetBuilding.CoroutineCreateModelObject(model, true, null));

        var sendParam = new TownChangeSendParam();
        sendParam.modelChangeNo = changeModel.modelChangeNo;
        sendParam.ubId = targetBuilding.Info.ubId;
        // FrontalCollider stays raised from the start of this coroutine until this response
        // arrives.
        Singleton<NetworkManager>.I.Request<TownChangeSendParam, TradeCompleteModel>(TownChangeModel.URL, sendParam,
                ret =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (ret.Error != App.Network.Error.None)
                    {
                        // Yes reruns this whole coroutine, model rebuild included. Any other
                        // answer moves to the fatal scene and destroys this menu.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s => {
                            if (s == Dialog.Result.Yes)
                            {
                                this.StartCoroutine(this.RequestChangeModel(changeModel, targetBuilding));
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                Destroy(this.gameObject);
                            }
                        });
                        return;
                    }
                    Singleton<SoundManager>.I.Play(SoundManager.SE.build, false);
                    // A short pop effect: the building starts at 0.9 scale and eases back to 1
                    // over half a second with easeOutBack.
                    targetBuilding.transform.localScale = Vector3.one * 0.9f;
                    iTween.ScaleTo(targetBuilding.gameObject,
                        iTween.Hash("scale", Vector3.one, "time", 0.5f, "islocal", true,
                            "easetype", iTween.EaseType.easeOutBack));

                    if (this.completeCallback != null)
                    {
                        this.completeCallback(true);
                    }
                    // Clearing the callback before Close keeps Close from calling it a second time
                    // with false.
                    this.completeCallback = null;
                    Close();
                });
    }

    private IEnumerator RequestChangeModel(int selectedWeaponId)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        
        var sendParam = new UpdateWeaponAppearanceSendParam();
        sendParam.userId = Singleton<GlobalDataManager>.I.m_Player.info.id;
        // The stored weapon id is a string and is parsed to an int for the request.
        sendParam.uwId = int.Parse(m_targetWeapon.uwId);
        sendParam.awId = selectedWeaponId;
        
        //一フレ待たないとサスペンドが解除されません……
        yield return new WaitForEndOfFrame();
        
        Singleton<NetworkManager>.I.Request<UpdateWeaponAppearanceSendParam, UpdateWeaponAppearanceModel>
        (UpdateWeaponAppearanceModel.URL, sendParam,
         ret =>
         {
             Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
             if (ret.Error != App.Network.Error.None)
             {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s => {
                    if (s == Dialog.Result.Yes)
                    {
                        this.StartCoroutine(this.RequestChangeModel(selectedWeaponId));
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        Destroy(this.gameObject);
                    }
                });
                 return;
             }
             
             var changedWeaponParam = ret.result.weapon;
             m_targetWeapon = changedWeaponParam;
             
             // Finds the player's stock copy of this weapon by its parsed id, so the local data
             // matches the server result.
             var nStockWeaponIndex = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindIndex(w => int.Parse(w.uwId) == sendParam.uwId);
             // The appearance path copies only the new appearanceId into the stock entry, while
             // the element-change path replaces the whole entry. Both refresh the decks before
             // calling back.
             if (this.completeCallback != null)
             {
                 Singleton<GlobalDataManager>.I.m_Player.stockWeapons[nStockWeaponIndex].appearanceId = changedWeaponParam.appearanceId;
                 
                 Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                 
                 this.completeCallback(true);
             }
             else if( this.completeCallbackWeaponElementChange != null )
             {
                 Singleton<GlobalDataManager>.I.m_Player.stockWeapons[nStockWeaponIndex] = changedWeaponParam;
                 
                 Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                 this.completeCallbackWeaponElementChange(true,changedWeaponParam);
             }
             
             // Both callbacks are cleared, so the Close that follows reports nothing and only
             // resets the menu.
             this.completeCallback = null;
             this.completeCallbackWeaponElementChange = null;
             Close();
         });
    }
    
    /// <summary>
    /// Closing this way reports false through whichever callback is set.
    /// </summary>
    private void OnClickClose()
    {
        this.Close();
    }
}
