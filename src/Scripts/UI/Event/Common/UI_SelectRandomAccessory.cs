/*
 * Shows the accessories dropped by a random-drop reward, lets the player scroll among them, and
 * either receive one after a confirmation screen or sell all of them. The static Open coroutine
 * loads and instantiates the panel prefab, calls the instance Open, and waits until Close fires
 * onComplete. The instance Open fills the titles and starts OpenCoroutine, which loads the item
 * and reward prefabs and builds the current accessory, the scrolling list and the reward
 * thumbnails. List items and thumbnails are matched by index through the names "Item0", "Item1"
 * and so on, and selectNo follows the centered item. The disableButton and disableConfirmButton
 * flags gate input on the two screens, and server replies replace the global player data before
 * onRenewUserStatus reports the new status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/** ランダムドロップアクセサリガチャ.*/
public class UI_SelectRandomAccessory : MonoBehaviour
{
	/// <summary>
	/// Backdrop sprite whose alpha is raised to 0.8 when Open is called with isBg.
	/// </summary>
	[SerializeField]
	private UISprite bgCollider = null;

	/** 現在の装備タイトル.*/
	[SerializeField]
	private UILabel currentAccessoryTitle = null;

	/** 不所持時表示ルート.*/
	[SerializeField]
	private GameObject dontHaveRoot = null;
	/** 不所持時メッセージ.*/
	[SerializeField]
	private UILabel dontHaveMessage = null;

	/** 入手物品タイトル.*/
	[SerializeField]
	private UILabel getAccessoryTitle = null;
	/** 現在の装備の親.*/
	[SerializeField]
	private Transform currentAccessory = null;

	/* アクセサリリストの親*/
	[SerializeField]
	private Transform accessoryList = null;
	[SerializeField]
	private UICenterOnChild centerOfChild = null;
	[SerializeField]
	private GameObject arrowL = null;
	[SerializeField]
	private GameObject arrowR = null;
	/// <summary>
	/// Slots for the reward thumbnails. Their count caps how many drops are shown, and a drop's
	/// index here matches its list item and selectNo.
	/// </summary>
	[SerializeField]
	private List<Transform> rewardTransforms = new List<Transform>();

	[SerializeField]
	private UIScrollView scrollView = null;
	[SerializeField]
	private UIWrapContent wrapContent = null;

	[SerializeField]
	private GameObject currentAccessoryRoot = null;
	[SerializeField]
	private GameObject getAccessoryRoot = null;
	[SerializeField]
	private GameObject confirmationRoot = null;
	/** 確認画面用装備親.*/
	[SerializeField]
	private Transform confirmAccessory = null;

	/** 確認画面用タイトル.*/
	[SerializeField]
	private UILabel confirmAccessoryTitle = null;
	/** 注意文言.*/
	[SerializeField]
	private UILabel warnningMessage = null;
	/** 確認メッセージ.*/
	[SerializeField]
	private UILabel confirmMessage = null;
	/// <summary>
	/// Marker that is reparented under the reward slot of the centered item.
	/// </summary>
	[SerializeField]
	private Transform rewardCursor = null;

	private System.Action<UserStatusModel.Param> onRenewUserStatus = null;	// ユーザーステータス更新コールバック
	/// <summary>
	/// Called by Close just before the panel is destroyed; the static Open uses it to end its wait.
	/// </summary>
	private System.Action onComplete = null;
	/// <summary>
	/// When true, OnButton ignores input. It starts true and is cleared only after loading and any
	/// recovery dialog have finished.
	/// </summary>
	private bool disableButton = true;
	/// <summary>
	/// Does the same for OnConfirmButton and is cleared only when the confirmation screen is shown.
	/// </summary>
	private bool disableConfirmButton = true;
	/// <summary>
	/// Index into accessories.drops and rewardTransforms of the currently centered item.
	/// </summary>
	private int selectNo;
	private QuestCompleteModel.Param.RandomDropRewards.RandomDropAccessories accessories;

	/// <summary>
	/// Panel opened by the static Open; while it is set, further static Open calls end at once.
	/// </summary>
	private static UI_SelectRandomAccessory uiSelectRandomAccessory = null;
	/// <summary>
	/// Item prefab kept after loading so OnButton can build the confirmation copy from it.
	/// </summary>
	private Object accessoryItemAsset = null;
	/// <summary>
	/// Copy shown on the confirmation screen. It is destroyed before a new one is made and when
	/// going back to the list.
	/// </summary>
	private UI_SelectRandomAccessoryItem uiConfirmAccessoryItem = null;
	private UI_Dialog dialog = null;
	/// <summary>
	/// Texture found under dontHaveRoot when nothing is equipped; OpenCoroutine loads the base
	/// image into it only when it is not null.
	/// </summary>
	private UITexture baseAccessoryTexture = null;

	/** 初期化.*/
	public void Open(QuestCompleteModel.Param.RandomDropRewards.RandomDropAccessories accessories, System.Action<UserStatusModel.Param> onRenewUserStatus, System.Action onComplete, bool recovery, bool isBg)
	{
		// Both buttons stay disabled until OpenCoroutine finishes, so input during asset loading
		// is ignored.
		this.accessories = accessories;
		this.onRenewUserStatus = onRenewUserStatus;
		this.onComplete = onComplete;
		this.disableButton = true;
		this.disableConfirmButton = true;
		// The handler is removed again in OnDestroy; it keeps selectNo and the cursor in step with
		// the centered item.
		this.centerOfChild.onStart += OnCenterOfChild;
		this.selectNo = 0;

		this.currentAccessoryTitle.text = accessories.texts.possessionStatus.title;
		this.getAccessoryTitle.text = accessories.texts.drops.title;
		this.confirmAccessoryTitle.text = accessories.texts.confirm.title;

		// An id of zero or less means nothing is equipped. The texture is hidden here and shown
		// once the base image has loaded.
		if(accessories.userRandomDropAccessory.accessoryId <= 0)
		{
			this.dontHaveRoot.SetActive(true);
			this.dontHaveMessage.text = accessories.texts.possessionStatus.notPossession;
			this.baseAccessoryTexture = this.dontHaveRoot.GetComponentInChildren<UITexture>();
			if (this.baseAccessoryTexture != null)
			{
				this.baseAccessoryTexture.gameObject.SetActive(false);
			}
		}
		else
		{
			this.dontHaveRoot.SetActive(false);
		}

		if(isBg)
		{
			this.bgCollider.alpha = 0.8f;
		}
		StartCoroutine(this.OpenCoroutine(recovery));
	}

	/** 終了.*/
	private void Close()
	{
		if (this.onComplete != null)
		{
			this.onComplete.Invoke();
		}

		GameObject.Destroy(this.gameObject);
	}

	/** 開く.*/
	private IEnumerator OpenCoroutine(bool recovery)
	{
		string item_path = "Event/RandomAccessory/Prefab/UI_SelectRandomAccessoryItem.prefab";
		string reward_path = "Event/RandomAccessory/Prefab/UI_SelectRandomAccessoryReward.prefab";
		List<string> path = new List<string>();
		path.Add(item_path);
		path.Add(reward_path);
		string basePath = string.Empty;
		// The base image is requested only when the not-equipped texture exists, so otherwise
		// basePath stays empty and is never looked up in the results.
		if (this.baseAccessoryTexture != null)
		{
			basePath = this.accessories.GetBaseImagePath();
			path.Add(basePath);
		}

		bool done = false;

		// 素材読み込み
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (assets) => 
		{
			this.accessoryItemAsset = assets.results[item_path].asset;
			var item_asset = this.accessoryItemAsset as GameObject;
			var reward_asset = assets.results[reward_path].asset as GameObject;

			// 現在の装備アクセサリ生成
			if(0 < this.accessories.userRandomDropAccessory.accessoryId)
			{
				var accessory1 = Instantiate(item_asset) as GameObject;
				var accessoryItem1 = accessory1.GetComponent<UI_SelectRandomAccessoryItem>();
				accessoryItem1.transform.parent = this.currentAccessory;
				accessoryItem1.transform.localPosition = Vector3.zero;
				accessoryItem1.transform.localScale = Vector3.one;
				accessoryItem1.Open(this.accessories.userRandomDropAccessory, false, true);
			}

			if (this.baseAccessoryTexture != null)
			{
				this.baseAccessoryTexture.mainTexture = assets.results[basePath].asset as Texture2D;
				this.baseAccessoryTexture.gameObject.SetActive(true);
			}

			// 取得物品挿入
			var i = 0;
			// Drops past the number of reward slots are skipped. Each item is placed along x at
			// itemSize times its index, so with an itemSize of 200 the third item (i = 2) sits at
			// x = 400.
			foreach(var drop in this.accessories.drops)
			{
				if (this.rewardTransforms.Count <= i)
				{
					break;
				}
				var accessory2 = Instantiate(item_asset) as GameObject;
				var accessoryItem2 = accessory2.GetComponent<UI_SelectRandomAccessoryItem>();
				// OnCenterOfChild parses the index back out of this name, so the name must stay
				// "Item" followed by the number.
				accessoryItem2.name = "Item" + i;
				accessoryItem2.transform.parent = this.accessoryList;
				accessoryItem2.transform.localPosition = Vector3.right * (float)(this.wrapContent.itemSize * i);
				accessoryItem2.transform.localScale = Vector3.one;
				accessoryItem2.Open(drop, true, false);
				// The first item is centered at once and the handler is called directly, so
				// selectNo and the cursor start at 0 without waiting for a centering event.
				if (i == 0)
				{
					centerOfChild.CenterOnImmediate (accessoryItem2.transform, true);
					OnCenterOfChild (accessoryItem2.gameObject);
				}

				var reward = Instantiate(reward_asset) as GameObject;
				var rewardItem = reward.GetComponent<UI_SelectRandomAccessoryReward>();
				rewardItem.transform.parent = this.rewardTransforms[i];
				rewardItem.transform.localPosition = Vector3.zero;
				rewardItem.transform.localScale = Vector3.one;
				{
					// Each closure keeps the transform from its own iteration, so clicking a
					// thumbnail scrolls the list to the matching item.
					Transform localTransform = accessoryItem2.transform;
					rewardItem.Open(drop,
						() => {
							this.centerOfChild.CenterOn(localTransform);
						});
				}
				
				++i;
			}
			done = true;
		}, true);
		// Polls each frame until the load callback has built everything, so the steps below act
		// only on items that already exist.
		while(done == false)
		{
			yield return null;
		}

		// 左右矢印アニメ
		iTween.MoveTo(this.arrowL, iTween.Hash("name", "ArrowLAnimation", "path", new Vector3[]{ new Vector3(-10f, 0), Vector3.zero }, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		// Both arrows loop every two seconds from ten units outward back to their rest position.
		iTween.MoveTo(this.arrowR, iTween.Hash("name", "ArrowRAnimation", "path", new Vector3[]{ new Vector3(10f, 0), Vector3.zero }, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));

		this.scrollView.DisableSpring();
		this.wrapContent.SortBasedOnScrollMovement();

		// When recovering and a recovery text exists, the buttons stay disabled until the player
		// acknowledges the dialog; otherwise they are enabled at once.
		if (recovery && !string.IsNullOrEmpty(accessories.texts.recovery))
		{
			var prefab = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/BuiltIn/UI_Dialog"));
			prefab.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[6].transform;
			prefab.transform.localScale = Vector3.one;
			prefab.transform.localPosition = Vector3.zero;
			// Dialog.Typeによって表示・非表示が切り替わるので、切り替わる前にSetActiveを呼んでおく
			prefab.SetActive(false);
			// The dialog is kept so that OnDestroy can remove it if the panel goes away first.
			this.dialog = prefab.GetComponent<UI_Dialog>();
			string msg = accessories.texts.recovery;
			this.dialog.Open(Dialog.Type.OK, msg, (sel) => {
				this.disableButton = false;
				GameObject.Destroy(this.dialog.gameObject);
				this.dialog = null;
			});
		}
		else
		{
			this.disableButton = false;
		}
	}

	protected void OnDestroy()
	{
		if (this.dialog != null)
		{
			GameObject.Destroy(this.dialog.gameObject);
			this.dialog = null;
		}
		// Matches the subscription made in Open.
		this.centerOfChild.onStart -= OnCenterOfChild;
	}

	/** リストが中央に来た時.*/
	private void OnCenterOfChild(GameObject centeredObject)
	{
		string instanceName = "Item";
		// Objects outside the list, or names with a suffix that is not a number, leave the
		// selection unchanged; "Item3" gives index 3.
		if (centeredObject.name.Contains(instanceName) == false)
		{
			return;
		}

		string indexStr = centeredObject.name.Replace(instanceName, string.Empty);
		int index = 0; 
		if (int.TryParse(indexStr, out index) == false)
		{
			return;
		}

		this.selectNo = index;
		// The cursor moves under the reward slot with the same index, so the thumbnail row shows
		// which drop is selected.
		this.rewardCursor.parent = this.rewardTransforms[index];
		this.rewardCursor.localPosition = Vector3.zero;
		this.rewardCursor.localScale = Vector3.one;
	}

	/** ボタン入力.*/
	private void OnButton(GameObject buttonObj)
	{
		// Input is ignored while loading and after a button has been taken, because the flag is
		// set again at the end of every call.
		if (this.disableButton == true)
		{
			return;
		}

		switch(buttonObj.name)
		{
		case "Button (Receive)":
			// 確認画面へ
			this.getAccessoryRoot.SetActive(false);
			this.confirmationRoot.SetActive(true);
			this.disableConfirmButton = false;
			if (this.uiConfirmAccessoryItem != null)
			{
				Util.SafeDestroy(this.uiConfirmAccessoryItem.gameObject);
			}
			{
				var accessory = Instantiate(this.accessoryItemAsset as GameObject) as GameObject;
				this.uiConfirmAccessoryItem = accessory.GetComponent<UI_SelectRandomAccessoryItem>();
				this.uiConfirmAccessoryItem.transform.parent = this.confirmAccessory;
				this.uiConfirmAccessoryItem.transform.localPosition = Vector3.zero;
				this.uiConfirmAccessoryItem.transform.localScale = Vector3.one;

				this.uiConfirmAccessoryItem.Open (this.accessories.drops [this.selectNo], false, true);
			}
			this.warnningMessage.text = this.accessories.texts.confirm.caution;
			this.confirmMessage.text = this.accessories.texts.confirm.receiveConfirm;
			break;
		case "Button (Sell)":
			// 売る
			{
				// Asks to sell every drop. The YesNo callback runs after this method has already
				// set disableButton, so No re-enables the buttons and Yes keeps them off while
				// selling.
				string msg = this.accessories.texts.confirm.sellAllConfirm;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) => {
					if (sel == Dialog.Result.Yes)
					{
						this.RequestSell(() => {
							this.Close();
							});
					}
					else
					{
						this.disableButton = false;
					}
				});
			}
			break;
		default: 
			break;
		}

		this.disableButton = true;
	}

	/** ボタン入力.*/
	private void OnConfirmButton(GameObject buttonObj)
	{
		if (this.disableConfirmButton == true)
		{
			return;
		}

		switch(buttonObj.name)
		{
		case "Button No":
            // Goes back to the list, discarding the confirmation copy and re-enabling the main
            // buttons.
            if (this.uiConfirmAccessoryItem != null)
            {
                Util.SafeDestroy(this.uiConfirmAccessoryItem.gameObject);
            }
			this.confirmationRoot.SetActive(false);
			this.getAccessoryRoot.SetActive(true);
			this.disableButton = false;
			break;
		case "Button Yes":
			// Receives the selected drop, then loads and shows the result dialog with the gold
			// difference; closing that dialog closes this panel.
			this.RequestReceive((money) => {
                string result_path = "Event/RandomAccessory/Prefab/UI_SelectRandomAccessoryResultDialog.prefab";
                List<string> path = new List<string>();
                path.Add(result_path);

                Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (assets) =>
                {
                    var asset = assets.results[result_path].asset;
                    var prefab = Instantiate(asset) as GameObject;
                    var dialog = prefab.GetComponent<UI_SelectRandomAccessoryResultDialog>();
                    dialog.transform.parent = this.transform;
                    dialog.transform.localScale = Vector3.one;
                    dialog.transform.localPosition = Vector3.zero;
                    dialog.Open(this.accessories.drops[this.selectNo], money, () =>
                    {
                        // closed
                        this.Close();
                    });
                });
            });
			break;
		default: 
			break;
		}

		// The confirmation buttons stay off after either choice until the screen is shown again.
		this.disableConfirmButton = true;
	}

	/** 入手申請.*/
	private void RequestReceive(System.Action<int> onFinish)
	{
		// Receives the drop at selectNo. On an error, a YesNo dialog retries the same request with
		// the same callback on Yes and switches to the Fatal out-game scene on No.
		var accessory = this.accessories.drops[this.selectNo];
		string url = RandomDropRewardModel.Receive.SendParam.URL;
		var sendParam = new RandomDropRewardModel.Receive.SendParam();
		sendParam.rewardType = 204;
		sendParam.rewardId = accessory.aId;
		sendParam.randomDropGroupId = accessory.randomDropGroupId;
		Singleton<NetworkManager>.I.Request<RandomDropRewardModel.Receive.SendParam, RandomDropRewardModel.Receive.ReceiveParam>(url, sendParam, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestReceive(onFinish);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				// The difference is taken before the status is overwritten; with 1000 gold before
				// and 1500 in the reply, onFinish gets 500.
				int diffMoney = ret.result.userStatus.gold - Singleton<GlobalDataManager>.I.m_Player.status.gold;
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
				Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				// ユーザーステータス更新
				if (this.onRenewUserStatus != null)
				{
					this.onRenewUserStatus.Invoke(ret.result.userStatus);
				}

				if (onFinish != null)
				{
					onFinish(diffMoney);
				}
			}
		});
	}

	/** 売却リクエスト.*/
	private void RequestSell(System.Action onFinish)
    {
		// Sells using the group id of the first drop rather than the selected one. Errors are
		// handled as in RequestReceive; on success the player data is replaced, the sell sound
		// plays and onFinish runs.
		var url = RandomDropRewardModel.Sell.SendParam.URL;
		var api = new RandomDropRewardModel.Sell.SendParam();
		api.rewardType = 204;
		api.randomDropGroupId = this.accessories.drops[0].randomDropGroupId;
		Singleton<NetworkManager>.I.Request<RandomDropRewardModel.Sell.SendParam, RandomDropRewardModel.Sell.ReceiveParam>(url, api, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestSell(onFinish);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
				Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				// ユーザーステータス更新
				if (this.onRenewUserStatus != null)
				{
					this.onRenewUserStatus.Invoke(ret.result.userStatus);
				}

				Singleton<SoundManager>.I.Play(SoundManager.SE.sell);
				if (onFinish != null)
				{
					onFinish();
				}
			}
		});
	}

	/** 開く*/
	public static IEnumerator Open(
		QuestCompleteModel.Param.RandomDropRewards.RandomDropAccessories accessories,
		Object owner,
		Transform parent,
		System.Action<UserStatusModel.Param> onRenewUserStatus,
		bool recovery = false,
		bool isBg = false
	)
	{
		// Only one panel can be open at a time; a second call while one is open returns without
		// loading.
		if (uiSelectRandomAccessory != null)
			yield break;

		string path = "Event/RandomAccessory/Prefab/UI_SelectRandomAccessory.prefab";
		var done = false;
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, owner, delegate (AssetModel asset) 
			{
				var prefabResult = asset.asset as GameObject;
				var prefab = (GameObject)Instantiate (prefabResult);
				UI_SelectRandomAccessory instance = prefab.GetComponent<UI_SelectRandomAccessory> ();
				instance.transform.parent = parent;
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localScale = Vector3.one;
				// The onComplete passed here is what Close invokes, and it ends the wait below.
				instance.Open (accessories, onRenewUserStatus,
					() => {
						done = true;
					},
					recovery,
					isBg);
				uiSelectRandomAccessory = instance;
			}, true);
		while(done == false)
			yield return null;
		
		// Cleared once the panel has closed, so a later call can open a new one.
		uiSelectRandomAccessory = null;
	}

	/// <summary>
	/// 各URLへの遷移でウインドウが閉じるので、その時に強制的に削除できるようにする
	/// </summary>
	public static void Destroy()
	{
		// Lets callers remove the open panel without going through Close; onComplete is not
		// invoked here.
		if (uiSelectRandomAccessory != null)
		{
			GameObject.Destroy(uiSelectRandomAccessory.gameObject);
			uiSelectRandomAccessory = null;
		}
	}
}
