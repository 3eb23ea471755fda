/*
 * Runs the area screen's step-by-step presentations: a one-time area help notification, the
 * location icon spawn sequence with camera moves and special unlock effects, queued model position
 * events, and tutorial talks. The spawn sequence starts at AreaLocationSpawnStart. It either
 * completes at once, or calls PrepareLocationSpawn and then walks m_MapInfo.m_Events one index at
 * a time, each step starting the next from a tween or coroutine callback until
 * OnAreaLocationSpawnEnd restores the screen and clears the list. The sequence methods take an
 * onComplete callback so callers can chain them. Decisions read the GlobalDataManager singleton:
 * the current area, tutorial progress, and the save data's read flags, which the talks set when
 * they close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 大エリア画面.
/// </summary>
public partial class UI_Area : UIController
{
	//エリア画像の通知処理.完了したらonCompleteを実行.
	void NotificationAreaHelp(Action onComplete)
	{
		// Each guard below goes straight to onComplete without showing anything, so a missing
		// singleton, area, quest list, help URL or save data never stalls the caller's chain.
		if (!Singleton<GlobalDataManager>.IsValid()) { Util.SafeInvoke(onComplete); return; }
		if (Singleton<GlobalDataManager>.I.m_CurrentArea == null) { Util.SafeInvoke(onComplete); return; }
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList == null) { Util.SafeInvoke(onComplete); return; }
		if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaHelpUrl)) { Util.SafeInvoke(onComplete); return; }
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData == null) { Util.SafeInvoke(onComplete); return; }
		
		// The wrapped notification URL, not the raw help URL, is the key checked and stored as
		// read, so each area's help is shown at most once for the same save data.
		string url = GlobalDataManager.NotificationUrl_AreaHelp(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaHelpUrl);

		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.IsReadedUrl(url)) { Util.SafeInvoke(onComplete); return; }

		//通知を表示する処理
		Singleton<NotificationManager>.I.Open(url, (msg) =>
		{
			// The URL is marked read only when the notification callback fires, and onComplete
			// also waits until then.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.AddReadedUrl(url);
			Util.SafeInvoke(onComplete);
			return;
		});
	}

	/// <summary>
	/// エリアロケーションのスポーン開始.
	/// </summary>
	void AreaLocationSpawnStart(Action onComplete)
	{
		// An empty event list completes immediately; OnAreaLocationSpawnEnd clears this list, so
		// calling again after a finished sequence ends here.
		if (m_MapInfo.m_Events.Count <= 0)
		{
			if (onComplete != null)
				onComplete.Invoke();
			return;
		}
		
		//チュートリアル時は進行フラグなので、常時非表示とする.
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()
			|| Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial()
			|| Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
		{
			// These early exits skip both PrepareLocationSpawn and OnAreaLocationSpawnEnd, so the
			// menus are left as they are and m_Events is not cleared.
			if (onComplete != null)
				onComplete.Invoke();
			return;
		}

		// With a current area, the town special-effect path is checked before the hide and 2D
		// checks; when m_CurrentArea is null all three are skipped and the regular spawn path
		// below runs.
		if (Singleton<GlobalDataManager>.I.m_CurrentArea != null)
		{
			if (m_MapInfo.IsTownAreaSpecailLocationEffect)
			{
				PrepareLocationSpawn();
				TownAreaSpecialEffectNext(0, onComplete);
				return;
			}
			if(m_MapInfo.IsHideLocation)
			{
				if (onComplete != null)
					onComplete.Invoke();
				return;
			}
			//エリアタイプ新バージョン
			if (m_MapInfo.IsLocationView2d)
			{
				if (onComplete != null)
					onComplete.Invoke();
				return;
			}
		}

		//通常の場合
		PrepareLocationSpawn();
		// Starts at index 0; each step schedules the next, so this returns before the sequence
		// finishes and onComplete runs later.
		OnAreaLocationSpawnNext(0, onComplete);
	}

	/// <summary>
	/// ロケーションスポーンの準備.
	/// </summary>
	void PrepareLocationSpawn()
	{
		//画面制御.
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		// The frontal collider stays enabled and the map buttons hidden for the whole sequence;
		// OnAreaLocationSpawnEnd reverses both along with the menus.
		m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);
		m_MapInfo.m_Buttons.gameObject.SetActive(false);
	}

	/// <summary>
	/// 全アイコンスポーン完了後のスポーンイベント.
	/// 城下町用.
	/// </summary>
	/// <param name="no">エリアのインデックス.</param>
	/// <param name="onComplete">完了時のイベント.</param>
	void TownAreaSpecialEffectNext(int no, Action onComplete)
	{
		// Recursive walk over m_Events: events without m_isSpecialAction are skipped
		// synchronously, so a list with no special events reaches OnAreaLocationSpawnEnd within
		// this one call.
		if (no < m_MapInfo.m_Events.Count)
		{
			MapInfo.MapEvent mapEvent = m_MapInfo.m_Events[no];
			if (mapEvent.m_isSpecialAction == false)
			{
				TownAreaSpecialEffectNext(no + 1, onComplete);
			}
			else
			{
				//カメラのフォーカスするポジションが事前設定されている場合アクション.
				if (mapEvent.cameraFocusPos != Vector3.zero)
				{
					// A preset focus position other than Vector3.zero selects the overload taking
					// a location id and that position; an exact zero vector counts as unset.
					TownAreaLocationSpecialSpawn(no, mapEvent.m_LocationId, mapEvent.cameraFocusPos, onComplete);
				}
				else
				{
					// Here m_LocationNo is passed and used as an index into m_AreaLocations, not
					// as a location id.
					TownAreaLocationSpecialSpawn(no, mapEvent.m_LocationNo, onComplete);
				}
			}
		}
		else
		{
			OnAreaLocationSpawnEnd(onComplete);
		}
	}

	/// <summary>
	/// 特殊アイコン解放の演出.
	/// </summary>
	/// <param name="no">エリアのインデックス.</param>
	/// <param name="locationNo">ロケーション番号.</param>
	/// <param name="onComplete">完了時のイベント.</param>
	void TownAreaLocationSpecialSpawn(int no, int locationNo, Action onComplete)
	{
		// Runs as a coroutine on this component, so the chain stops if this GameObject is
		// deactivated or destroyed mid-effect.
		StartCoroutine(TownAreaLocationSpecialSpawnImp(no, locationNo, onComplete));
	}
	/// <summary>
	/// 特殊アイコン解放のコルーチン側(労働側).
	/// </summary>
	/// <returns>The locaton spawn imp.</returns>
	/// <param name="no">エリアのインデックス.</param>
	/// <param name="locationNo">ロケーション番号.</param>
	/// <param name="onComplete">完了時のイベント.</param>
	IEnumerator TownAreaLocationSpecialSpawnImp(int no, int locationNo, Action onComplete)
	{
		// When the 3D camera has no AreaTownTypeCamera, GetComponent gives null; the camera steps
		// are then skipped but the effect still plays.
		AreaTownTypeCamera camera = m_MapInfo.m_3DCamera.GetComponent<AreaTownTypeCamera>();

		//指定箇所にカメラをフォーカス.
		//[備考]
		//camera.LookEvent()だと、他のカメラ関連の処理とぶつかりかねないので、
		//カメラは非管理の単発処理に拾っておきます.当然Z軸はしっかりセットしておくこと.
		int locationId = m_AreaLocations[locationNo].LocationParam.locationId;
		if (camera != null)
		{
			//カメラのフォーカス先.
			UI_AreaObject mdlObj = null;
			// The focus target is the model's special-effect transform; if no model is registered
			// under this location id the camera does not move.
			if (m_spLocationModels.TryGetValue(locationId, out mdlObj))
			{
				Vector3 pos = mdlObj.GetSpecialLocationEffectTransform().position;
				camera.StartLookEvent(pos,0.5f);
			}
		}

		//カメラが目的地に向かって動く時間+α程度の余裕を持たせてから.
		yield return new WaitForSeconds(m_IconDelay);
		
		//アクションしたロケーションの位置エフェクト再生.
		LocationAdditionalInfo addInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations.Find(o => o.locationId == locationId).additionalInfo;
		// The location entry with the same id supplies both the SE name and the effect prefab
		// path, and the prefab is taken from m_Resources.results by that path.
		Singleton<SoundManager>.I.PlaySplitSE(addInfo.SeName);
		GameObject obj = (GameObject)GameObject.Instantiate(m_Resources.results[addInfo.GetEffectPrefabPath()].asset);

		//配置.
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		// Assigning transform.parent keeps the world pose, so local position and scale are reset
		// to put the effect at the parent's origin at unit scale.
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		// The wait is the longest of m_IconTime and every particle system's startDelay plus
		// startLifetime, inactive children included; e.g. m_IconTime 1.0 with systems of 0.2+1.5
		// and 0+0.8 waits 1.7 seconds.
		float waitTime = m_IconTime;
		foreach (ParticleSystem par in obj.GetComponentsInChildren<ParticleSystem>(true))
		{
			if (par != null)
			{
				if (waitTime < par.startDelay + par.startLifetime)
				{
					waitTime = par.startDelay + par.startLifetime;
				}
			}
		}

		yield return new WaitForSeconds(waitTime);

		//エフェクト破棄.
		if (obj != null)
			GameObject.Destroy(obj);

		//カメラを初期位置に帰宅.
		if (camera != null)
		{
			// The look event started above ends only after the effect is destroyed; the walk then
			// resumes at the next index.
			camera.EndLookEvent();
		}

		//次のイベントスポーン.
		TownAreaSpecialEffectNext(no + 1, onComplete);
	}

	/// <summary>
	/// Overload for events with a preset camera focus position; _locationId here is a location id,
	/// not an index into m_AreaLocations.
	/// </summary>
	void TownAreaLocationSpecialSpawn(int _no, int _locationId, Vector3 _cameraForcusPos, Action _onComplete)
	{
		StartCoroutine(TownAreaLocationSpecialSpawnImp(_no, _locationId, _cameraForcusPos, _onComplete));
	}
	/// <summary>
	/// Ends by calling OnAreaLocationSpawnNext, so the events after this one go through the regular
	/// icon spawn path rather than TownAreaSpecialEffectNext.
	/// </summary>
	IEnumerator TownAreaLocationSpecialSpawnImp(int _no, int _locationId, Vector3 _cameraForcusPos, Action _onComplete)
	{
		AreaTownTypeCamera camera = m_MapInfo.m_3DCamera.GetComponent<AreaTownTypeCamera>();
		
		//指定箇所にカメラをフォーカス.
		//[備考]
		//camera.LookEvent()だと、他のカメラ関連の処理とぶつかりかねないので、
		//カメラは非管理の単発処理に拾っておきます.当然Z軸はしっかりセットしておくこと.
		if (camera != null)
		{
			camera.StartLookEvent( _cameraForcusPos, 0.5f);
		}
		//カメラが目的地に向かって動く時間+α程度の余裕を持たせてから.
		yield return new WaitForSeconds(m_IconDelay);
		
		// The act data is found in specialLocationActs by location id; when none matches, the
		// effect and both of its waits are skipped and only the camera return and continuation
		// run.
		SpecialLocationActionParam effectData = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.specialLocationActs.Find(o => o.locationId == _locationId);
		if (effectData != null)
		{
			//アクションしたロケーションの位置エフェクト再生.
			Singleton<SoundManager>.I.PlaySplitSE(effectData.actSe);
			GameObject obj = (GameObject)GameObject.Instantiate(m_Resources.results[effectData.GetActPrefabPath()].asset);
			
			//配置.
			obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			
			// Two waits run in sequence, the act's icon-change time and then the particle-based
			// time, so the effect stays on screen for their sum.
			yield return new WaitForSeconds(effectData.GetIconChangeWaitTime());
			
			float waitTime = m_IconTime;
			foreach (ParticleSystem par in obj.GetComponentsInChildren<ParticleSystem>(true))
			{
				if (par != null)
				{
					if (waitTime < par.startDelay + par.startLifetime)
					{
						waitTime = par.startDelay + par.startLifetime;
					}
				}
			}
			
			yield return new WaitForSeconds(waitTime);
			
			//エフェクト破棄.
			if (obj != null)
				GameObject.Destroy(obj);
		}
		
		//カメラを初期位置に帰宅.
		if (camera != null)
		{
			// The reload check sits inside the camera null check, so the focus position is saved
			// only when the camera component exists.
			camera.EndLookEvent();
			//城下町エリア変更時は、城下町エリア再ロードを行うので、セーブしておく.
			if(Singleton<GlobalDataManager>.I.isNeedReloadTownTypeArea)
			{
				// Saved only while isNeedReloadTownTypeArea is set; OnAreaLocationSpawnNext clears
				// that flag and reloads the area scene when the list ends.
				Singleton<GlobalDataManager>.I.changeFirstSetTownCameraPos = _cameraForcusPos;
			}
		}
		
		//次のイベントスポーン.
		OnAreaLocationSpawnNext(_no+1, _onComplete);
	}

	/// <summary>
	/// 全アイコンスポーン完了後のスポーンイベント.
	/// </summary>
	/// <param name="no">エリアのインデックス.</param>
	/// <param name="onComplete">完了時のイベント.</param>
	void OnAreaLocationSpawnNext(int no, Action onComplete)
	{
		// Each event's m_LocationNo indexes m_AreaLocations. Icons that are not touchable or have
		// hideLocationFlag above zero are skipped at once, with no camera move.
		if (no < m_MapInfo.m_Events.Count)
		{
			MapInfo.MapEvent mapEvent = m_MapInfo.m_Events[no];
			// The root moves to the icon's offset from m_Ofs, negated; e.g. an icon at (300,100,0)
			// with m_Ofs (50,0,0) moves the root to (-250,-100,0) over m_CameraTime after
			// m_CameraDelay.
			UI_AreaLocation icon = m_AreaLocations[mapEvent.m_LocationNo];
			if (icon.LocationParam.IsNotTouchable() || icon.LocationParam.hideLocationFlag > 0)
			{
				OnAreaLocationSpawnNext(no + 1, onComplete);
			}
			else
			{
				//カメラ移動完了後にコライダの位置を補正する.
				Action iTweenAction = () =>
				{
					// Runs on every tween update and again on completion, setting clipOffset to
					// the negated root position so the clip area follows the moved content.
					m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
				};
				//カメラ移動先を指定.
				Vector3 pos = (icon.transform.localPosition - m_Ofs) * -1f;
				//カメラ移動.
				iTween.MoveTo(m_MapInfo.m_3DRoot.gameObject, iTween.Hash("position", pos, "islocal", true, "time", m_CameraTime, "delay", m_CameraDelay, "onupdate", iTweenAction, "oncomplete", iTweenAction));

				//特殊イベントか
				if (mapEvent.m_isSpecialAction)
				{
					// The camera tween above keeps running meanwhile; the special path waits
					// m_IconDelay itself, while the regular path below delays its scale tween by
					// the same amount.
					OnAreaLocationSpecialSpawn(icon, no, onComplete);
				}
				else
				{
					//アイコン出現イベント.
					Action iconStart = () => { Singleton<SoundManager>.I.Play(SoundManager.SE.result_star); };
					Action iconComplete = () => { OnAreaLocationSpawnNext(no + 1, onComplete); };
					// The icon is activated at zero scale and grows to m_iconScale with an
					// overshooting ease after m_IconDelay; the SE plays when the tween starts and
					// the next index runs from oncomplete.
					icon.gameObject.SetActive(true);
					icon.transform.localScale = Vector3.zero;
					iTween.ScaleTo(icon.gameObject, iTween.Hash("scale", Vector3.one * icon.m_iconScale, "islocal", true, "time", m_IconTime, "delay", m_IconDelay, "easetype", iTween.EaseType.easeOutBack, "onstart", iconStart, "oncomplete", iconComplete));
				}
			}
		}
		else
		{
			// OnAreaLocationSpawnEnd runs first, so onComplete has already been called before the
			// scene change below.
			OnAreaLocationSpawnEnd(onComplete);

			//城下町エリア切り替え直後の場合は、もう一度演出が行われるかも.
			//※城下町エリアでは、クエスト配信中はクエストが発生しているのが前提なのでクエスト配信をチェックする必要はない
			if(Singleton<GlobalDataManager>.I.isNeedReloadTownTypeArea)
			{
				//再度フローが行われないように解除しておく.
				Singleton<GlobalDataManager>.I.isNeedReloadTownTypeArea = false;
				//再び必要な演出の情報を取得する為に、エリア遷移.
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
			}
		}
	}

	/// <summary>
	/// 特殊アイコン解放の演出.
	/// </summary>
	/// <param name="icon">アイコン.</param>
	/// <param name="no">エリアのインデックス.</param>
	/// <param name="onComplete">完了時のイベント.</param>
	void OnAreaLocationSpecialSpawn(UI_AreaLocation icon, int no, Action onComplete)
	{
		StartCoroutine(OnAreaLocationSpecialSpawnImp(icon, no, onComplete));
	}
	/// <summary>
	/// 特殊アイコン解放のコルーチン側(労働側).
	/// </summary>
	/// <returns>The locaton spawn imp.</returns>
	/// <param name="icon">アイコン.</param>
	/// <param name="no">エリアのインデックス.</param>
	/// <param name="onComplete">完了時のイベント.</param>
	IEnumerator OnAreaLocationSpecialSpawnImp(UI_AreaLocation icon, int no, Action onComplete)
	{
		//カメラが目的地に向かって動く時間+α程度の余裕を持たせてから.
		yield return new WaitForSeconds(m_IconDelay);

		// A specialLocationActs entry must exist for this icon's location id, because its fields
		// are read without a check.
		SpecialLocationActionParam effectData = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.specialLocationActs.Find(o => o.locationId == icon.LocationParam.locationId);

		//アクションしたロケーションの位置エフェクト再生.
		Singleton<SoundManager>.I.PlaySplitSE(effectData.actSe);
		GameObject obj = (GameObject)GameObject.Instantiate(m_Resources.results[effectData.GetActPrefabPath()].asset);

		//配置.
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		// The old icon is reset after the icon-change wait, while the effect is still on screen,
		// and only when prevLocationIconName is set.
		yield return new WaitForSeconds(effectData.GetIconChangeWaitTime());

		//変更前のアイコンを滅する.
		if (!string.IsNullOrEmpty(effectData.prevLocationIconName))
		{
			icon.ResetSpecialAction();
		}

		// Same rule as the town effects: the longest of m_IconTime and each particle's delay plus
		// lifetime.
		float waitTime = m_IconTime;
		foreach (ParticleSystem par in obj.GetComponentsInChildren<ParticleSystem>(true))
		{
			if (par != null)
			{
				if (waitTime < par.startDelay + par.startLifetime)
				{
					waitTime = par.startDelay + par.startLifetime;
				}
			}
		}

		yield return new WaitForSeconds(waitTime);

		//エフェクト破棄.
		if (obj != null)
			GameObject.Destroy(obj);


		//次のイベントスポーン.
		OnAreaLocationSpawnNext(no+1, onComplete);
	}

	/// <summary>
	/// エリアロケーションのスポーン終了後の処理.
	/// </summary>
	void OnAreaLocationSpawnEnd(Action onComplete)
	{
		// Restores what PrepareLocationSpawn changed and clears m_Events so the queued events are
		// spent; onComplete runs before the event UI list is shown.
		Action exec = () =>
		{
			//画面制御.
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
			m_MapInfo.m_Buttons.gameObject.SetActive(true);
			m_MapInfo.m_Events.Clear();
			if (onComplete != null)
				onComplete.Invoke();

			if (m_AreaEventUIList != null)
			{
				m_AreaEventUIList.ShowImmediate();
			}
		};
		exec();
	}

	/// <summary>
	/// モデルの表示位置イベント.
	/// </summary>
	void ShowModelPositionEvent(Action onComplete)
	{
		StartCoroutine(ShowModelPositionProc(onComplete));
	}
	/// <summary>
	/// モデルの表示位置イベント労働部分.
	/// </summary>
	/// <returns>コルーチン用IEnumerator</returns>
	IEnumerator ShowModelPositionProc(Action onComplete)
	{
		// The save list is copied first, so removing played events from it inside the loop does
		// not disturb the iteration; events whose modelId has no object in m_modelObjects stay
		// queued.
		var events = Singleton<GlobalDataManager>.I.m_CommonSaveData.modelPositionEvents.ToList();

		foreach (var ev in events)
		{
			UI_AreaObject obj;
			if (m_modelObjects.TryGetValue(ev.modelId, out obj))
			{
				// Waits for each model's event to finish before starting the next, so events play
				// one at a time in list order.
				yield return StartCoroutine(obj.PlayEvent(ev));

				//演出再生しているので削除.
				Singleton<GlobalDataManager>.I.m_CommonSaveData.modelPositionEvents.Remove(ev);
			}
		}

		// Reached after every queued event has been tried, whether or not it played.
		onComplete();
	}

	/// <summary>
	/// エリア画面へ戻る必要があるか
	/// </summary>
	/// <returns></returns>
	bool DoesNeedBackToMap()
	{
		//チュートリアル04-01 エリア画面は遷移チュートリアル
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsLocationSelectTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("quest_location"))
		{
			// Each tutorial check pairs a tutorial stage with the read key that
			// TutorialMapTalkEvent sets when its talk closes, so the check turns false once that
			// talk has been seen.
			return true;
		}
		//チュートリアルキャラ+ガチャ 02-01 エリア画面再表示
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_chara"))
		{
			return true;
		}
		//チュートリアルキャラ強化 02-02 エリア画面再表示
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_soul_board"))
		{
			return true;
		}
		//チュートリアルヴィオストーンガチャ 02-04 エリア画面再表示
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_weapon"))
		{
			return true;
		}
		//チュートリアルエアリスメッセージ
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsAirisFirstMeet()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("join_airis"))
		{
			return true;
		}

		//区切り表示
		if (HaveToOccurChapterTitle())
		{
			return true;
		}

		// クエスト演出の前に再表示されないといけないもの
		List<QuestModel.Param> quests = m_LocationInfo.m_Quests;
		// The first quest with AreaEndFlag from all of m_LocationInfo's quests is used, regardless
		// of its location.
		QuestModel.Param no_quest = quests.Find(q => q.AreaEndFlag);
		if (no_quest != null && no_quest.IsComplete)
		{
			if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null)
			{
				// エリアクリア時のトークがあって、まだ見たことがない場合
				string areaTalkEventName = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName;
				// True only when a clear talk name exists and the save data has not yet marked it
				// read.
				if (!string.IsNullOrEmpty(areaTalkEventName)
					&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(areaTalkEventName))
				{
					return true;
				}
			}
		}

		// エリアクリア後、平常のエリアだった場合
		int lastLocationId = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId;
		// A lastLocationId of 0 or less is treated as unset; otherwise IsChangeNewLocation
		// decides.
		if (lastLocationId > 0 && IsChangeNewLocation(lastLocationId))
		{
			return true;
		}
		// Reached when no check matched; the checks run in order and the first hit returns true.
		return false;
	}
	
	/// <summary>
	/// エリアイベント特別進行時の書き換わったエリアベリー情報のリロードが必要かどうかを判定する(挑戦回数情報も含める)
	/// </summary>
	/// <returns>リロードが必要ならtrue</returns>
	bool IsNeedReloadEventAreaInfo()
	{
		//イベントモードなら不要
		if (m_IsEventMode)
		{
			// Event mode never needs the reload.
			return false;
		}

		//前回遊んだクエストが属するエリアの難易度
		AreaModel.Param.Difficulty prevQuestMode = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
		//バトル勝利条件で開かれている難易度
		AreaModel.Param.Difficulty clearQuestMode = Singleton<GlobalDataManager>.I.m_CurrentArea.OpenQuestMode;
		
		//通常モードをクリア済みか
		bool hasAreaCrear = Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard;
		//ハードモードをクリア済みか
		bool hardAreaCleard = Singleton<GlobalDataManager>.I.m_CurrentArea.hardAreaCleard;
		
		//戦闘結果で初クリアしたかどうか
		if (clearQuestMode == AreaModel.Param.Difficulty.Normal || clearQuestMode == AreaModel.Param.Difficulty.Extra)
		{
			// Any cleared flag that matches the difficulty in play returns false early; e.g.
			// OpenQuestMode Normal with hasAreaCleard true stops here without looking at the
			// quests.
			if (hasAreaCrear == true)
			{
				//書き換わり済み
				return false;
			}
		}
		// This comparison follows enum order: any difficulty at or below Extreme returns false
		// once the hard area is cleared.
		if (clearQuestMode <= AreaModel.Param.Difficulty.Extreme)
		{
			if (hardAreaCleard == true)
			{
				//書き換わり済み
				return false;
			}
		}
		
		//前回遊んだのが通常モードだった場合
		if (prevQuestMode == AreaModel.Param.Difficulty.Normal)
		{
			if (hasAreaCrear == true)
			{
				//書き換わり済み
				return false;
			}
		}
		//前回遊んだのがハードモードだった場合
		if (prevQuestMode == AreaModel.Param.Difficulty.Hard)
		{
			if (hardAreaCleard == true)
			{
				//書き換わり済み
				return false;
			}
		}
		
		//戦闘した中身がエリア終了フラグをクリアしたか
		List<QuestModel.Param> quests = m_LocationInfo.m_Quests;
		// Unlike DoesNeedBackToMap, the area-end quest must also belong to the current location.
		QuestModel.Param no_quest = quests.Find(q => q.AreaEndFlag && q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
		if (no_quest != null && no_quest.IsComplete)
		{
			if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null)
			{
				// When the area-end quest is complete: a non-empty clear talk name returns false,
				// while a null areaClear or an empty name falls through to true.
				string relnum = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName;
				if (!string.IsNullOrEmpty(relnum))
				{
					//書き換わり済み
					return false;
				}
			}
			//書き換わったエリアからまだデータをロードしていないが、書き換わりエリア名かを判定できるならロードが必要.
			return true;
		}
		//書き換わり済みか未踏のクエストが含まれていないのでリロードしなくてよい.
		return false;
	}
	
	/// <summary>
	/// チュートリアルのトークイベント
	/// </summary>
	void TutorialMapTalkEvent()
	{
		//クエスト選択のチュートリアル.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsLocationSelectTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("quest_location"))
		{
			// The tutorial blocks are separate ifs, not else-ifs, so each one whose condition
			// holds runs in the same call; each sets its read key and destroys the talk on close.
			UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_ICON);
			pageInfo.SetCharacter((int)CardModel.Param.NPCIndex.Airis);
			openInfo.m_PageInfos.Add(pageInfo);
			simpleTalk.Open(openInfo, () =>
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("quest_location");
				DestroySimpleTalk();
			});
		}
		
		//キャラ強化のチュートリアル.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial()
		    && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_soul_board"))
		{
			//強化画面へ遷移誘導
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_GOTO_SOUL);
			pageInfo.SetCharacter((int)CardModel.Param.NPCIndex.Airis);
			openInfo.m_PageInfos.Add(pageInfo);
			simpleTalk.Open(openInfo, () =>
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_soul_board");
				DestroySimpleTalk();
			});
		}
		
		//キャラが必要なチュートリアルの誘導.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_chara"))
		{
			int i, max;
			// All location buttons and their tutorial fingers are turned off for this step.
			for (i = 0, max = m_AreaLocations.Count; i < max; ++i)
			{
				UI_AreaLocation location = m_AreaLocations[i];
				location.SetButtonEnable(false);	//見た目はガチャなのに別ストーリーに飛ばれると不具合やよく分からなくなる可能性。
				location.SetTutorialFingerEnable(false);
			}
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			Vector3 finger_pos = Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.transform.position;
			// The footer finger's position is saved and the finger moved 100 units up in world
			// space while the talk is open; the close handler brings it back.
			Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.transform.position = Vector3.up * 100;
			UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			// An almost transparent backdrop, alpha 0.01, for this talk.
			openInfo.m_ColorBG = new Color(0, 0, 0, 0.01f);
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_CHARA_GACHA_0);
			pageInfo.SetCharacter((int)CardModel.Param.NPCIndex.Airis);
			openInfo.m_PageInfos.Add(pageInfo);
			pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_CHARA_GACHA_1);
			pageInfo.SetCharacter((int)CardModel.Param.NPCIndex.Airis);
			openInfo.m_PageInfos.Add(pageInfo);
			simpleTalk.Open(openInfo, () =>
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_gacha_chara");
				DestroySimpleTalk();
				// After close, the finger is set to zero, rises to 0.05 up over 0.25 s, drops back
				// to zero over 0.25 s, then returns to the saved finger_pos over 0.5 s, about one
				// second in all; the lambdas are declared innermost first because each refers to
				// the next.
				Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.transform.position = Vector3.zero;
				Action iTweenComplete = () =>
				{
					Action iTweenOrbit = () =>
					{
						iTween.MoveTo(Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.gameObject, iTween.Hash(
							"position", finger_pos,
							"time", 0.5f,
							"easetype", iTween.EaseType.easeOutQuad));
					};
					iTween.MoveTo(Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.gameObject, iTween.Hash(
						"position", Vector3.zero,
						"time", 0.25f,
						"easetype", iTween.EaseType.easeInQuad,
						"oncomplete", iTweenOrbit));
				};
				Action iTweenExec = () =>
				{
					iTween.MoveTo(Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.gameObject, iTween.Hash(
						"position", Vector3.up * 0.05f,
						"time", 0.25f,
						"easetype", iTween.EaseType.easeOutQuad,
						"oncomplete", iTweenComplete));
				};
				iTweenExec();
			});
		}
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()
		    && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_weapon"))
		{
			// Same finger sequence as the character gacha step, without disabling the location
			// buttons and with a different NPC.
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			Vector3 finger_pos = Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.transform.position;
			Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.transform.position = Vector3.up * 100;
			UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_WEAPON_GACHA);
			pageInfo.SetCharacter(CardModel.Param.NPCIndex.Baron);
			openInfo.m_PageInfos.Add(pageInfo);
			simpleTalk.Open(openInfo, () =>
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_gacha_weapon");
				DestroySimpleTalk();
				Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.transform.position = Vector3.zero;
				Action iTweenComplete = () =>
				{
					Action iTweenOrbit = () =>
					{
						iTween.MoveTo(Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.gameObject, iTween.Hash(
							"position", finger_pos,
							"time", 0.5f,
							"easetype", iTween.EaseType.easeOutQuad));
					};
					iTween.MoveTo(Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.gameObject, iTween.Hash(
						"position", Vector3.zero,
						"time", 0.25f,
						"easetype", iTween.EaseType.easeInQuad,
						"oncomplete", iTweenOrbit));
				};
				Action iTweenExec = () =>
				{
					iTween.MoveTo(Singleton<OutGameManager>.I.Menu.FooterTutorialFinger.gameObject, iTween.Hash(
						"position", Vector3.up * 0.05f,
						"time", 0.25f,
						"easetype", iTween.EaseType.easeOutQuad,
						"oncomplete", iTweenComplete));
				};
				iTweenExec();
			});
		}
		//エアリス
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsAirisFirstMeet()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("join_airis"))
		{
			// The join logo plays first, and the talk opens from its completion callback.
			Action join_logo = () =>
			{
				UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_JOIN_AIRIS);
				pageInfo.SetCharacter((int)CardModel.Param.NPCIndex.Airis);
				openInfo.m_PageInfos.Add(pageInfo);
				simpleTalk.Open(openInfo, () =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("join_airis");
					DestroySimpleTalk();
				});
			};
			PlayPartyJoinLogo_Airis(join_logo);
		}
	}
	void PlayPartyJoinLogo_Airis(Action onComplete)
	{
		List<CardModel.Param> cards = new List<CardModel.Param>();
		// Finds the first stock card whose cId equals the NPC index; the loop breaks after one
		// match, so at most one card is collected.
		for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.stockCards.Count; ++i)
		{
			CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards[i];
			if (card.cId != (int)CardModel.Param.NPCIndex.Airis)
			{
				continue;
			}
			cards.Add(card);
			break;
		}

		if (cards.Count > 0)
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

			// Paired with SetOverAll(false) and the menu reopening in the logo's onComplete.
			SetOverAll(true);

			// The logo is created only after the join card models finish loading; it is parented
			// to UILogoRoot at (0,-400,0) with scale 800 and given the found card.
			StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards, delegate()
				{
					LogoPartyJoin detail = ((GameObject)Instantiate(Resources.Load("Logo/Prefabs/logo_party_join"))).GetComponent<LogoPartyJoin>();
					detail.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
					detail.transform.localPosition = new Vector3(0f, -400f, 0f);
					detail.transform.localRotation = Quaternion.identity;
					detail.transform.localScale = Vector3.one * 800f;
					detail.card = cards[0];
					detail.onComplete = () =>
					{
						Singleton<OutGameManager>.I.Menu.OpenTopMenu();
						Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
						SetOverAll(false);
						onComplete();
					};
				}));
		}
		else
		{
			// With no matching card, the callback runs at once without the logo.
			if (onComplete != null)
				onComplete();
		}
	}
	void TutorialLocationTalkEvent()
	{
		return;
	}
}
