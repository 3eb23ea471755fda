/*
 * Opens the message view for one share-house mission. Setup stores the callbacks and mission data,
 * shows the character name and starts a coroutine that loads the message asset and the receive
 * sound, then hands the loaded asset to m_MsgList. When the list reports completion, or the back
 * button is pressed, Complete posts the talk-read to the server, updates the local read flags,
 * reports the update and hands over a cleared, unachieved mission. Load and request failures both
 * offer a retry dialog, and declining moves to the Fatal scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ShareHouseMissionMsg : MonoBehaviour {
	[SerializeField] private UILabel m_CharaName = null;
	[SerializeField] private UI_ShareHouseMissionMsgList m_MsgList = null;

	private Action m_OnClose = null;
	private Action<TownMissionModel.Param> m_OnGetMission = null;
	private Action<string> m_OnUpdate = null;
	private Coroutine m_OpenCoroutine = null;
	private string m_AssetPath = string.Empty;

	private TownMissionModel.Param m_Data = null;

	public void Reset() {
		m_MsgList.Reset();
	}

	public void Setup(TownMissionModel.Param data, Action onClose, Action<TownMissionModel.Param> onGetMission, Action<string> onUpdate) {
		m_OnClose = onClose;
		m_OnGetMission = onGetMission;
		m_OnUpdate = onUpdate;
		m_Data = data;
		m_CharaName.text = data.sharehouseData.charaName;
		m_AssetPath = UI_ShareHouseUtil.CreateMissionAssetPath(data.sharehouseData.msgAssetName);
		// OnComplete is passed down to the list, so the read post happens when the list finishes,
		// without closing the view.
		StartCoroutine(_Open(data.IsCleared, data.sharehouseData.IsBeforeRead, data.sharehouseData.IsAfterRead, OnComplete));
	}

	private IEnumerator _Open(bool isCleared, bool isBeforeRead, bool isAfterRead, Action onComplete) {
		bool isFinished = false;

		List<string> pathList = new List<string>();
		pathList.Add(m_AssetPath);
		pathList.Add(AssetModel.Sound.GetAssetPath(UI_ShareHouseMissionMsgList.RecvSeName));

		// Both paths are requested together but only the message asset is passed on. isFinished is
		// set inside the callback, so the loop below keeps the coroutine alive until a load
		// succeeds, including after any retries.
		LoadASyncAsset(pathList, (AssetsModel assets) => {
			isFinished = true;

			m_MsgList.Setup(assets.results[m_AssetPath], isCleared, isBeforeRead, isAfterRead, onComplete);
		});

		while(isFinished == false) {
			yield return null;
		}
	}

	private void LoadASyncAsset(List<string> pathList, Action<AssetsModel> onComplete) {
		Singleton<ResourceManager>.I.LoadAsyncRequest(pathList, gameObject, (AssetsModel asset) => {
			// On Yes the whole request repeats with the same list and callback; any other answer
			// goes to the Fatal scene.
			if(asset.Error != App.Network.Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error, (Dialog.Result sel) => {
					if(sel == Dialog.Result.Yes) {
						LoadASyncAsset(pathList, onComplete);
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			if(onComplete != null) {
				onComplete(asset);
			}
		}, true, false, true);
	}

	private void OnComplete() {
		Complete(false);
	}

	private void Complete(bool isClose) {
		if(m_Data == null) {
			if(isClose) {
				Util.SafeInvoke(m_OnClose);
			}
			return;
		}

		if(!IsNeedPostTalkRead()) {
			if(isClose) {
				Util.SafeInvoke(m_OnClose);
			}
			return;
		}

		// abType is 1 only for a cleared mission whose after talk is still unread, which is the
		// cleared case of IsNeedPostTalkRead. For example, cleared with afterRead 0 gives 1, and
		// uncleared with beforeRead 0 gives 0.
		int abType = 0;
		if(!m_Data.sharehouseData.IsAfterRead && m_Data.IsCleared) {
			abType = 1;	// 攻略直後
		}

		// The flags are set locally before the request. A second Complete, such as the back button
		// after the list has finished, then finds nothing left to post and only closes.
		if(m_Data.IsCleared) {
			m_Data.sharehouseData.beforeRead = 1;
			m_Data.sharehouseData.afterRead = 1;
		}
		else if(!m_Data.sharehouseData.IsBeforeRead) {
			m_Data.sharehouseData.beforeRead = 1;
			m_Data.isNew = 0;
		}
		else {
			m_Data.sharehouseData.afterRead = 1;
		}

		// Closing waits for the server reply, so with isClose true m_OnClose runs only after a
		// successful post.
		RequestMissionTalkRead(abType, () => {
			Util.SafeInvoke(m_OnUpdate, m_Data.id);

			// クリア済みであり、まだ受け取ってない場合はここでチャレンジリストの削除、合格リストの挿入、TownMissionListModel.Paramの更新をしてもらう.
			GetMission();

			if(isClose) {
				Util.SafeInvoke(m_OnClose);
			}
		});
	}

	private bool IsNeedPostTalkRead() {
		if(!m_Data.IsCleared && !m_Data.sharehouseData.IsBeforeRead) {
			return true;
		}
		if(m_Data.IsCleared && !m_Data.sharehouseData.IsAfterRead) {
			return true;
		}
		return false;
	}

	private void GetMission() {
		if(m_Data.IsAchieved == true) {
			return;
		}
		if(m_Data.IsCleared == false) {
			return;
		}
		if(m_OnGetMission != null) {
			m_OnGetMission(m_Data);
		}
	}

	/// <summary>
	/// 戻るボタン押下処理
	/// </summary>
	/// <param name="button">ボタン</param>
	private void OnClickBack(GameObject button) {
		// Complete runs first, then the resources tied to this object are unloaded at once,
		// without waiting for any talk-read reply.
		Complete(true);

		if(Singleton<ResourceManager>.IsValid()) {
			// アンロード実行
			Singleton<ResourceManager>.I.Unload(gameObject);
		}
	}

	/// <summary>
	/// Clearing m_OnClose stops a reply that arrives after destruction from reaching the old close
	/// callback.
	/// </summary>
	private void OnDestroy() {
		m_OnClose = null;
	}

	private void RequestMissionTalkRead(int abType, System.Action onCompleted) {
		TownMissionTalkReadSendParam sendParam = new TownMissionTalkReadSendParam();
		sendParam.id = m_Data.id;
		sendParam.abType = abType;
		sendParam.areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		Singleton<NetworkManager>.I.Request<TownMissionTalkReadSendParam, TownMissionTalkReadModel>(TownMissionTalkReadModel.URL, sendParam, (TownMissionTalkReadModel ret) => {

			if(ret.Error != App.Network.Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					if(sel == Dialog.Result.Yes) {
						RequestMissionTalkRead(abType, onCompleted);
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			if(onCompleted != null) {
				onCompleted();
			}
		}, string.Empty);
	}
}
