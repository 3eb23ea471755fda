/*
 * Base class for the NPCs and models placed on an area map. CreateObject picks the NPC factory or
 * the model factory from the ModelPosition data, then calls Setup, which wraps the click callback,
 * registers a balloon with the map's balloon list and stores the model. OnTap sends a tap through
 * the balloon when one exists and otherwise calls the wrapped callback directly. PlayEvent is a
 * coroutine that plays one saved event by its type: a jingle, a loaded effect, a logo animation
 * that follows the camera, or a modal dialog that it waits on.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

// エリア上にある動的オブジェクトの基底
public abstract class UI_AreaObject : MonoBehaviour
{
	// クリック時の処理
	private Action m_onClick;
	// ロケーションオブジェクトにより生成された吹き出し
	private UI_AreaBalloon m_balloon;
	// 内部で使用するモデルのデータ
	protected QuestListModel.ModelPosition m_model;
	
	public QuestListModel.ModelPosition Model { get { return m_model; } }
	
	// 吹き出しを出す部分のトランスフォームをもらう（プレファブで自由に位置を定められる）
	public virtual Transform GetBalloonTransform() { return transform; }
	// 個別寄りで画面を向けるカメラの位置を返す。
	public virtual Transform GetCameraTransform() { return null; }
	// リノベカメラの位置を返す
	public Transform GetRenovationCameraTransform() { return transform.FindChild("RenovationCameraPosition"); }
	// エリアマップのズームカメラの位置を返す
	public Transform GetMapCameraTransform() { return transform.FindChild("MapCameraPosition"); }
	// 特別なロケーションエフェクトを表示する座標
	public virtual Transform GetSpecialLocationEffectTransform() { return transform.FindChild("sp_pos"); }
	
	// セットアップ
	protected virtual void Setup(QuestListModel.ModelPosition modelPosition, UI_Area.MapInfo map, Action<QuestListModel.ModelPosition> onClick)
	{
		// The wrapper binds modelPosition, so the balloon and OnTap can both hold a parameterless
		// action.
		m_onClick = ()=>
		{
			Util.SafeInvoke(onClick, modelPosition);
		};
		
		// The balloon gets the same wrapped action, so a tap on the balloon and OnTap without a
		// balloon end in the same onClick.
		m_balloon = map.m_AreaBalloon.AddBalloon(GetBalloonTransform(), modelPosition, m_onClick);
		
		// Model stays null until Setup has run.
		m_model = modelPosition;
	}
	
	// 選択状態を設定（UIボタンと同じように扱えるように）
	public virtual void SetSelect(bool select) { }
	
	// UI上のタップと同様の処理
	public void OnTap()
	{
		// With a balloon, the tap goes to the balloon's OnButton, as if its button had been
		// pressed.
		if(m_balloon != null)
		{
			m_balloon.OnButton();
		}
		else
		{
			Util.SafeInvoke(m_onClick);
		}
	}
	
	// オブジェクトタイプと読出し情報による生成
	public static UI_AreaObject CreateObject(QuestListModel.ModelPosition modelPosition
	                                        , UI_Area.MapInfo map
	                                        , Action<QuestListModel.ModelPosition> onClick
	                                        )
	{
		UI_AreaObject retval = null;
		// NPCかモデルか
		if(modelPosition.npc != null)
		{
			// NPC data wins; the model name is checked only when npc is null.
			retval = UI_AreaNpc.CreateNpc(modelPosition, map);
		}
		else
		if(!string.IsNullOrEmpty(modelPosition.modelName))
		{
			retval = UI_AreaModel.CreateModel(modelPosition, map);
		}
		
		// When there is neither an NPC nor a model name, or a factory returns null, nothing is set
		// up and the caller gets null.
		if(retval == null) { return null; }
		
		// Setup is protected, so it is called here after a factory has created the object.
		retval.Setup(modelPosition, map, onClick);
		
		return retval;
	}
	
	// 演出コルーチン
	public IEnumerator PlayEvent(GlobalDataManager.CommonSaveData.ModelPositionEvent ev)
	{
		// Types not listed fall through the switch, and the coroutine ends at once.
		switch(ev.type)
		{
			case GlobalDataManager.CommonSaveData.ModelPositionEvent.Type.Jingle:
				// ev.value holds the jingle enum as integer text; int.Parse throws on text that is
				// not a number.
				SoundManager.JINGLE jingle = (SoundManager.JINGLE)int.Parse(ev.value);				
				Singleton<SoundManager>.I.Play(jingle, false);			// ジングルはすぐに鳴らす
				break;
			case GlobalDataManager.CommonSaveData.ModelPositionEvent.Type.Effect:
				// The load is asynchronous and is not waited on, so this case ends as soon as the
				// request is made.
				Singleton<ResourceManager>.I.LoadAsyncRequest(ev.value, Singleton<OutGameManager>.I.CurrentGroup, (asset)=>
				{
					// シーンを離れていたら中止
					if(!transform)
					{
						return;
					}
					
					GameObject ef = Instantiate(asset.asset) as GameObject;
					ef.transform.parent = Singleton<OutGameManager>.I.CurrentGroup.transform;
					// The effect sits at the origin of the current group, not at this object.
					ef.transform.localPosition = new Vector3(0, 0, 0);
					ef.transform.localScale = Vector3.one;
					
					// エフェクトは10秒で消える
					Util.InvokeAfterSeconds(this, 10.0f, ()=>
					{
						Destroy(ef);
					});
				}
				);
				break;
			case GlobalDataManager.CommonSaveData.ModelPositionEvent.Type.Logo:
				
				// The current group must be a UI_Area, or this cast throws.
				UI_Area area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
				
				// 全モデルからカメラの位置を探して、規定値のカメラの位置にアウトゲームの移動を先に行っておく
				// これで、カメラが寄っている最中にアウトゲームカメラが見えちゃうのを防げる
				Transform trans = area.m_modelObjects.Select(mo => mo.Value.GetMapCameraTransform()).FirstOrDefault(m => m != null);
				if(trans != null)
				{
					area.m_MapInfo.MoveTo(trans, 1.0f);
				}
				
				// Balloons are hidden while the logo plays and shown again after the loop.
				area.m_MapInfo.m_AreaBalloon.gameObject.SetActive(false);
				GameObject logo = Instantiate(Resources.Load("Logo/Prefabs/" + ev.value)) as GameObject;
				logo.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
				logo.transform.localRotation = Quaternion.identity;
				logo.transform.localScale = Vector3.one * 800;
				
				// Each frame the group's world position is projected through the 3D camera into
				// viewport space and back out through the UI camera, so the logo tracks the area
				// on screen; z is zeroed to keep it on the UI plane.
				while(logo.animation.isPlaying)
				{
					// カメラの位置に合わせてロゴの位置を調整
					Vector3 pos = area.m_MapInfo.m_3DCamera.WorldToViewportPoint(Singleton<OutGameManager>.I.CurrentGroup.transform.position);
					pos = Singleton<UIManager>.I.UICamera.camera.ViewportToWorldPoint(pos);
					pos.z = 0;
					logo.transform.position = pos;
					yield return new WaitForEndOfFrame();
				}
				
				Destroy(logo.gameObject);
				area.m_MapInfo.m_AreaBalloon.gameObject.SetActive(true);
				break;
			
			// モーダルダイアログ
			case GlobalDataManager.CommonSaveData.ModelPositionEvent.Type.Dialog:
				// The dialog callback sets check, and the loop polls it every 0.3 s, so the
				// coroutine resumes up to 0.3 s after the dialog closes.
				bool check = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ev.value, (ret)=>
				{
					check = true;
				}, false);
				
				while(!check) { yield return new WaitForSeconds(0.3f); }
				break;
		}
	}
}
