/*
 * Stages a 3D presentation around weapon operations: enhance, evolution, item trade, skill
 * customization and slot opening. Each public entry point first resets which scene objects are
 * shown. It then collects model paths, adding a second path for a DoubleSword, and loads them
 * through ResourceManager. The loaded models are placed under input or output parents, using
 * per-type tables indexed by WeaponType minus one. Animation clips and result windows are then
 * chained through completion callbacks. A failed load opens a Yes/No dialog that either repeats
 * the same call or switches to the Fatal scene. The weapon model fields, the custom shop instance,
 * the skill result window and the accessory detail list are shared state, and DestroyCustomObj,
 * OnDisable and OnDestroy release it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Drives the weapon shop scene. Play and PlayAnimation run camera clips, while PlayEnhance,
/// PlayEvolution, PlayItemTrade, PlaySkillCustom and PlaySlotOpen each run one complete
/// presentation and finish through their onComplete or onContinue callbacks.
/// </summary>
public class UI_WeaponShop : MonoBehaviour
{
	/// <summary>
	/// Chosen by Play, which maps each value to a camera clip. The Enhance and Evolution pairs
	/// share the same clips.
	/// </summary>
	public enum Anim
	{
		In,
		Out,

		Enhance_In,				// 作成画面を開いた
		Enhance_Out,			// 成功報告ダイアログを閉じる

		Evolution_In,			// 作成画面を開いた
		Evolution_Out,			// 成功報告ダイアログを閉じる

		Sell_In,				// 強化素材捨て画面を開いた
		Sell_Out,				// 強化素材捨て画面を閉じる
	}

	[SerializeField]
	Camera m_Camera;
	[SerializeField]
	Animation m_AnimationCamera;
	[SerializeField]
	Animation m_AnimationItem;
	[SerializeField]
	Animation m_AnimationWeapon;
	[SerializeField]
	Animation m_AnimationStaff;
	[SerializeField]
	GameObject m_ParentInputWeapon;
	/// <summary>
	/// Each entry is activated at the start of the enhance/evolution, skill custom and combine
	/// flows.
	/// </summary>
	[SerializeField]
	List<GameObject> m_ObjectInputRunes;
	[SerializeField]
	Animator  m_AnimatorInputEnhanceEffect;
	[SerializeField]
	Animator  m_AnimatorInputEvolutionEffect;
	[SerializeField]
	Animator  m_AnimatorOutputBackEffect;
	[SerializeField]
	exSpriteAnimation m_SpriteAnimationOutputBackEffect;
	/// <summary>
	/// Indexed by WeaponType minus one. At the start of each flow, only the entry for the output
	/// weapon's type is kept active.
	/// </summary>
	[SerializeField]
	List<GameObject> m_ParentOutputWeapons;

	/// <summary>
	/// The four model fields below are destroyed in OnDisable and OnDestroy, and are hidden and
	/// reshown around the skill description view.
	/// </summary>
	GameObject m_WeaponObjectOld;
	GameObject m_WeaponObjectOldSub;
	GameObject m_WeaponObjectNew;
	GameObject m_WeaponObjectNewSub;

	/// <summary>
	/// Captured once in Awake, so it holds only the renderers that exist at that moment, not models
	/// instantiated later.
	/// </summary>
	Renderer[] m_Renderers;

	/// <summary>
	/// Created on first use by OpenWeaponSkillCustomResult and reused until DestroyCustomObj or the
	/// close path destroys it.
	/// </summary>
	UI_WeaponSkillCustomResult m_WeaponSkillCustomResult;
	/// <summary>
	/// Instance of the weapon_gousei prefab, loaded by PlaySkillCustom or PlaySlotOpen. The custom
	/// and combine event methods dereference it, so they must run after that load.
	/// </summary>
	UI_WeaponCustomShop m_WeaponCustomShop;

	/// <summary>
	/// Accessory detail objects created in PlayWeaponCombineEvent. DestroyCustomObj destroys them
	/// and then empties the list.
	/// </summary>
	List<UI_WeaponCombineMaterialDetail> m_ObjMaterials = new List<UI_WeaponCombineMaterialDetail>();

	void Awake()
	{
		m_Renderers = gameObject.GetComponentsInChildren<Renderer>();
	}

	/// <summary>
	/// Disabling the shop discards every spawned model and custom object, so a presentation
	/// interrupted here does not leave instances behind.
	/// </summary>
	void OnDisable()
	{
		if(m_WeaponObjectOld != null)
		{
			Destroy(m_WeaponObjectOld);
			m_WeaponObjectOld = null;
		}
		if(m_WeaponObjectOldSub != null)
		{
			Destroy(m_WeaponObjectOldSub);
			m_WeaponObjectOldSub = null;
		}
		if(m_WeaponObjectNew != null)
		{
			Destroy(m_WeaponObjectNew);
			m_WeaponObjectNew = null;
		}
		if(m_WeaponObjectNewSub != null)
		{
			Destroy(m_WeaponObjectNewSub);
			m_WeaponObjectNewSub = null;
		}

		DestroyCustomObj();
	}

	/// <summary>
	/// Does the same cleanup as OnDisable and also unloads the main texture of each material on the
	/// renderers cached in Awake.
	/// </summary>
	void OnDestroy()
	{
		if(m_WeaponObjectOld != null)
		{
			Destroy(m_WeaponObjectOld);
			m_WeaponObjectOld = null;
		}
		if(m_WeaponObjectOldSub != null)
		{
			Destroy(m_WeaponObjectOldSub);
			m_WeaponObjectOldSub = null;
		}
		if(m_WeaponObjectNew != null)
		{
			Destroy(m_WeaponObjectNew);
			m_WeaponObjectNew = null;
		}
		if(m_WeaponObjectNewSub != null)
		{
			Destroy(m_WeaponObjectNewSub);
			m_WeaponObjectNewSub = null;
		}
		foreach(var renderer in m_Renderers)
		{
			foreach(var material in renderer.materials)
			{
				if(material != null)
				{
					Resources.UnloadAsset(material.mainTexture);
				}
			}
		}

		DestroyCustomObj();
	}

	/// <summary>
	/// Toggles only the Camera component. The GameObject stays active.
	/// </summary>
	public void SetCameraActive(bool active)
	{
		m_Camera.enabled = active;
	}

	/// <summary>
	/// Enhance mode is the only mode in which onContinue is used: it receives control when the
	/// player presses the continue button on the result window.
	/// </summary>
	public void PlayEnhance(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, System.Action onComplete = null, System.Action<System.Action> onContinue = null)
	{
		PlayWeaponEvent(true, weaponOld, weaponNew, onComplete, onContinue);
	}

	/// <summary>
	/// Same flow as PlayEnhance, but with the evolution effect and sound and the evolution result
	/// window. onContinue is accepted but never invoked in this mode.
	/// </summary>
	public void PlayEvolution(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, System.Action onComplete = null, System.Action<System.Action> onContinue = null)
	{
		PlayWeaponEvent(false, weaponOld, weaponNew, onComplete, onContinue);
	}

	/// <summary>
	/// Shows the old weapon on the input parent and the new one on the output parent of the new
	/// weapon's type. It then plays the in clips and opens a result window. Closing that window
	/// runs CloseProcedure, which ends in onComplete. Enhance mode can instead hand control to
	/// onContinue.
	/// </summary>
	void PlayWeaponEvent(bool isEnhanceMode, WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, System.Action onComplete = null, System.Action<System.Action> onContinue = null)
	{
		foreach(var kv in m_ObjectInputRunes.Select((v, i) => new { v, i }))
		{
			kv.v.gameObject.SetActive(true);
		}

		// WeaponType values start at one. For example, a type whose value is 3 selects element 2,
		// and all the other output parents are deactivated by the loop below.
		var parentOutputWeapon = m_ParentOutputWeapons[(int)weaponNew.WeaponType - 1];
		foreach(var parentWeapon in m_ParentOutputWeapons)
		{
			parentWeapon.gameObject.SetActive(parentWeapon == parentOutputWeapon);
		}

		// The weapon animation object stays hidden until the item clip finishes, and all three
		// effects stay off until the models are loaded.
		m_AnimationWeapon.gameObject.SetActive(false);
		m_AnimationItem.gameObject.SetActive(true);
		m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
		m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);
		m_AnimatorOutputBackEffect.gameObject.SetActive(false);

		// The order is old, new, then the new sub path and the old sub path. Only a DoubleSword
		// contributes a sub path, so the list holds between two and four entries.
		var paths = new System.Collections.Generic.List<string>();
		string weaponOldModelPath = weaponOld.GetModelPath();
		string weaponNewModelPath = weaponNew.GetModelPath();
		string weaponOldModelPathSub = null;
		string weaponNewModelPathSub = null;
		paths.Add(weaponOldModelPath);
		paths.Add(weaponNewModelPath);
		
		switch(weaponNew.WeaponType)
		{
		case Refer.WeaponType.DoubleSword:
			{
				weaponNewModelPathSub = weaponNew.GetModelPath(true);
				paths.Add(weaponNewModelPathSub);
			}
			break;
		}
		switch(weaponOld.WeaponType)
		{
		case Refer.WeaponType.DoubleSword:
			{
				weaponOldModelPathSub = weaponOld.GetModelPath(true);
				paths.Add(weaponOldModelPathSub);
			}
			break;
		}
		
		// The results are keyed by path, so each model below is looked up by the same string that
		// was requested.
		ResourceManager.I.LoadAsyncRequest(paths, this, (assets) =>
		{
			// Choosing Yes repeats the whole method, including the object resets, so a retry
			// starts from the same visible state.
			if(assets.Error != App.Network.Error.None)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
				{
					if(sel == Dialog.Result.Yes)
					{
						PlayWeaponEvent(isEnhanceMode, weaponOld, weaponNew, onComplete, onContinue);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			// A model whose asset is null is skipped, and the animations continue without it.
			var weaponObjectOld = assets.results[weaponOldModelPath].asset;
			if(weaponObjectOld != null)
			{
				CreateWeaponModel(weaponObjectOld, m_WeaponObjectOld, m_ParentInputWeapon, weaponOld.WeaponType);
			}
			if(weaponOldModelPathSub != null)
			{
				var weaponObjectOldSub = assets.results[weaponOldModelPathSub].asset;
				if(weaponObjectOldSub != null)
				{
					CreateWeaponSubModel(weaponObjectOldSub, m_WeaponObjectOldSub, m_ParentInputWeapon, weaponOld.WeaponType);
				}
			}

			var weaponObjectNew = assets.results[weaponNewModelPath].asset;
			if(weaponObjectNew != null)
			{
				CreateWeaponModel(weaponObjectNew, m_WeaponObjectNew, parentOutputWeapon, weaponNew.WeaponType);
			}
			if(weaponNewModelPathSub != null)
			{
				var weaponObjectNewSub = assets.results[weaponNewModelPathSub].asset;
				if(weaponObjectNewSub != null)
				{
					CreateWeaponSubModel(weaponObjectNewSub, m_WeaponObjectNewSub, parentOutputWeapon, weaponNew.WeaponType);
				}
			}

			// Exactly one of the two input effects is switched on, chosen by the mode.
			m_AnimatorInputEnhanceEffect.gameObject.SetActive(isEnhanceMode);
			m_AnimatorInputEvolutionEffect.gameObject.SetActive(!isEnhanceMode);
			SoundManager.I.Play(isEnhanceMode ? SoundManager.SE.wep_enhance : SoundManager.SE.wep_evolv);
		
			// The camera and weapon clips are started without waiting. Only the end of the item
			// clip triggers the rest of the sequence.
			PlayAnimation(m_AnimationCamera, "IN_enshutu_create");
			PlayAnimation(m_AnimationWeapon, "appear");
			PlayAnimation(m_AnimationItem, "IN_enshutu_create", () =>
			{
				m_AnimationWeapon.gameObject.SetActive(true);
				m_AnimatorOutputBackEffect.gameObject.SetActive(true);
				m_SpriteAnimationOutputBackEffect.Play("lightsprite_ani");

				// Defers CloseProcedure until a result window button is pressed.
				System.Action CloseProc = () =>
				{
					CloseProcedure(parentOutputWeapon, onComplete);
				};

				if(isEnhanceMode)
				{
					// The result window is placed under the UI root at unit scale and zero local
					// position.
					var go2 = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEnhanceResult")) as GameObject;
					go2.transform.parent = UIManager.I.UIParent.transform;
					go2.transform.localScale = Vector3.one;
					go2.transform.localPosition = Vector3.zero;

					var weaponEnhanceResult = go2.GetComponent<UI_WeaponEnhanceResult>();
					weaponEnhanceResult.m_WeaponBefore = weaponOld;
					weaponEnhanceResult.m_WeaponAfter = weaponNew;
					// When bDecide is true and onContinue is set, the window is destroyed and
					// onContinue receives an empty action. CloseProcedure and onComplete do not
					// run on that path. In every other case the window is destroyed and the normal
					// close sequence runs.
					weaponEnhanceResult.m_OnButton = (bDecide) =>
					{
						//続けて進化ボタンを押した時だけ
						if(bDecide)
						{
							//進化素材を保持している場合、
							if(onContinue != null)
							{
								Destroy(weaponEnhanceResult.gameObject);
								
								//進化処理を呼び出す
								onContinue(() => {});
							}
							//強化完了表示
							else
							{
								Destroy(weaponEnhanceResult.gameObject);
								CloseProc();
							}
						}
						else
						{
							Destroy(weaponEnhanceResult.gameObject);
							CloseProc();
						}
					};
				}
				else
				{
					// The evolution window's button destroys that window and then runs CloseProc,
					// as wired inside CreateEvolutionResult.
					var evolutionResult = CreateEvolutionResult(CloseProc, weaponNew);
					evolutionResult.m_WeaponAfter = weaponNew;
				}
			});
		},true, false, true);	//	resident
	}

	/// <summary>
	/// Uses row 0 of the weapon tables whatever the item is, so every item shares one placement.
	/// </summary>
	private void CreateItemModel(Object obj, GameObject go, GameObject parent)
	{
		var go2 = CreateModel(obj, go, parent);
		if(go2 == null)
		{
			return;
		}
		
		go2.transform.localPosition = DataTableList.WeaponShopTables.WeaponPositionTable[0];
		go2.transform.localScale = DataTableList.WeaponShopTables.WeaponScaleTable[0];
		go2.transform.localRotation = DataTableList.WeaponShopTables.WeaponRotationTable[0];
	}

	/// <summary>
	/// Places the model from the tables row for WeaponType minus one. For example, type value 1
	/// uses row 0. When the parent is missing, nothing is created.
	/// </summary>
	private void CreateWeaponModel(Object obj, GameObject go, GameObject parent, Refer.WeaponType weaponType)
	{
		var go2 = CreateModel(obj, go, parent);
		if(go2 == null)
		{
			return;
		}
		
		go2.transform.localPosition = DataTableList.WeaponShopTables.WeaponPositionTable[(int)weaponType - 1];
		go2.transform.localScale = DataTableList.WeaponShopTables.WeaponScaleTable[(int)weaponType - 1];
		go2.transform.localRotation = DataTableList.WeaponShopTables.WeaponRotationTable[(int)weaponType - 1];
	}

	/// <summary>
	/// Same as CreateWeaponModel but uses the Sub tables, which give the second blade of a
	/// DoubleSword its own placement.
	/// </summary>
	private void CreateWeaponSubModel(Object obj, GameObject go, GameObject parent, Refer.WeaponType weaponType)
	{
		var go2 = CreateModel(obj, go, parent);
		if(go2 == null)
		{
			return;
		}
		
		go2.transform.localPosition = DataTableList.WeaponShopTables.SubWeaponPositionTable[(int)weaponType - 1];
		go2.transform.localScale = DataTableList.WeaponShopTables.SubWeaponScaleTable[(int)weaponType - 1];
		go2.transform.localRotation = DataTableList.WeaponShopTables.SubWeaponRotationTable[(int)weaponType - 1];
	}

	/// <summary>
	/// Destroys the given previous instance if there is one. It then returns null without
	/// instantiating when the parent is missing. Otherwise it instantiates the asset under the
	/// parent and copies the parent's layer onto the root object only.
	/// </summary>
	private GameObject CreateModel(Object obj, GameObject go, GameObject parent)
	{
		if(go != null)
		{
			Destroy(go);
			go = null;
		}

		if(parent == null)
		{
			return null;
		}
		
		go = Object.Instantiate(obj) as GameObject;
		go.transform.parent = parent.transform;
		go.layer = parent.layer;
		
		return go;
	}

	/// <summary>
	/// Ends an enhance, evolution or trade presentation. The disappear clip runs first. After it,
	/// the camera and item out clips run side by side, and only the end of the item clip tears down
	/// the models and calls onComplete.
	/// </summary>
	private void CloseProcedure(GameObject parentOutputWeapon, System.Action onComplete)
	{
		m_AnimatorOutputBackEffect.gameObject.SetActive(false);
		PlayAnimation(m_AnimationWeapon, "disappear", () =>
		{
			m_AnimationWeapon.gameObject.SetActive(false);
			m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
			m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);
			
			PlayAnimation(m_AnimationCamera, "OUT_enshutu_create");
			PlayAnimation(m_AnimationItem, "OUT_enshutu_create", () =>
			{
				m_AnimationItem.gameObject.SetActive(false);
				// Unity's Destroy is deferred until the end of the frame, so childCount does not
				// shrink during this loop and every child is visited.
				for(var i = 0; i < m_ParentInputWeapon.transform.childCount; i++)
				{
					Destroy(m_ParentInputWeapon.transform.GetChild(i).gameObject);
				}
				for(var i = 0; i < parentOutputWeapon.transform.childCount; i++)
				{
					Destroy(parentOutputWeapon.transform.GetChild(i).gameObject);
				}
				Util.SafeInvoke(onComplete);
			});
		});
	}

	/// <summary>
	/// Returns the window so callers can set more fields on it. Pressing its button destroys the
	/// window first and only then invokes onEnd.
	/// </summary>
	private UI_WeaponEvolutionResult CreateEvolutionResult(System.Action onEnd, WeaponModel.Param weapon)
	{
		var go2 = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEvolutionResult")) as GameObject;
		go2.transform.parent = UIManager.I.UIParent.transform;
		go2.transform.localScale = Vector3.one;
		go2.transform.localPosition = Vector3.zero;
		
		var weaponEvolutionResult = go2.GetComponent<UI_WeaponEvolutionResult>();
		weaponEvolutionResult.m_WeaponAfter = weapon;
		weaponEvolutionResult.m_OnButton = () =>
		{
			Destroy(weaponEvolutionResult.gameObject);
			Util.SafeInvoke(onEnd);
		};
		
		return weaponEvolutionResult;
	}

	/// <summary>
	/// Follows the evolution presentation, but the input side shows the item model and the output
	/// side shows the weapon. It does not touch the rune objects, and it always uses the evolution
	/// effect and sound.
	/// </summary>
	public void PlayItemTrade(ItemModel.Param item, WeaponModel.Param weapon, System.Action onComplete)
	{
		var parentOutputWeapon = m_ParentOutputWeapons[(int)weapon.WeaponType - 1];
		foreach(var parentWeapon in m_ParentOutputWeapons)
		{
			parentWeapon.gameObject.SetActive(parentWeapon == parentOutputWeapon);
		}
		
		m_AnimationWeapon.gameObject.SetActive(false);
		m_AnimationItem.gameObject.SetActive(true);
		m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
		m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);
		m_AnimatorOutputBackEffect.gameObject.SetActive(false);

		var paths = new System.Collections.Generic.List<string>();
		string weaponModelPath = weapon.GetModelPath();
		string weaponModelPathSub = null;
		string itemModelPath = item.GetModelPath();
		paths.Add(weaponModelPath);
		paths.Add(itemModelPath);
		paths.Add(weaponModelPath);
		
		switch(weapon.WeaponType)
		{
		case Refer.WeaponType.DoubleSword:
			{
				weaponModelPathSub = weapon.GetModelPath(true);
				paths.Add(weaponModelPathSub);
			}
			break;
		}

		ResourceManager.I.LoadAsyncRequest(paths, this, (assets) =>
		{
			if(assets.Error != App.Network.Error.None)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
				{
					if(sel == Dialog.Result.Yes)
					{
						// A retry re-enters the whole method, repeating the parent selection and
						// object resets.
						PlayItemTrade(item, weapon, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			var weaponObject = assets.results[weaponModelPath].asset;
			if(weaponObject != null)
			{
				CreateWeaponModel(weaponObject, m_WeaponObjectNew, parentOutputWeapon, weapon.WeaponType);
			}
			if(weaponModelPathSub != null)
			{
				var weaponObject2 = assets.results[weaponModelPathSub].asset;
				if(weaponObject2 != null)
				{
					CreateWeaponSubModel(weaponObject2, m_WeaponObjectNewSub, parentOutputWeapon, weapon.WeaponType);
				}
			}

			// The item model goes to the input parent through CreateItemModel, so it uses table
			// row 0.
			var itemObject = assets.results[itemModelPath].asset;
			if(itemObject != null)
			{
				CreateItemModel(itemObject, m_WeaponObjectOld, m_ParentInputWeapon);
			}
			
			m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
			m_AnimatorInputEvolutionEffect.gameObject.SetActive(true);
			SoundManager.I.Play(SoundManager.SE.wep_evolv);
			
			PlayAnimation(m_AnimationCamera, "IN_enshutu_create");
			PlayAnimation(m_AnimationWeapon, "appear");
			PlayAnimation(m_AnimationItem, "IN_enshutu_create", () =>
			{
				m_AnimationWeapon.gameObject.SetActive(true);
				m_AnimatorOutputBackEffect.gameObject.SetActive(true);
				m_SpriteAnimationOutputBackEffect.Play("lightsprite_ani");

				// Closing the evolution window runs the shared close sequence, which ends in
				// onComplete.
				var evolutionResult = CreateEvolutionResult(() =>
				{
					CloseProcedure(parentOutputWeapon, onComplete);
				}, weapon);
				evolutionResult.m_WeaponAfter = weapon;
			});
		},true, false, true);	//	resident
	}

	/// <summary>
	/// Fades to black first, and the prefab load plus PlayWeaponCustomEvent run inside the fade
	/// callback. Previous custom objects are destroyed before the fade, so each call starts with a
	/// fresh custom shop.
	/// </summary>
	public void PlaySkillCustom(
		WeaponCustomContext context,
		WeaponModel.Param weaponOld,
		System.Action<IWeaponCustomDetail, int> onToggleSlotLock,
		System.Action onComplete = null)
	{
		DestroyCustomObj();

		System.Action ActCallback = () =>
		{
			// This prefab provides UI_WeaponCustomShop and the anchor objects that the skill
			// custom and combine flows use.
			ResourceManager.I.LoadAsyncRequest("OutGame/WeaponShop/weapon_gousei.prefab", this, (asset) =>
			{
				if(asset.Error != App.Network.Error.None)
				{
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error, (sel) =>
					{
						if(sel == Dialog.Result.Yes)
						{
							// A retry calls PlaySkillCustom again, which destroys the custom
							// objects and fades out before loading once more.
							PlaySkillCustom(context, weaponOld, onToggleSlotLock, onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}

				var go = Object.Instantiate(asset.asset) as GameObject;
				go.transform.parent = gameObject.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				// The instance is kept inactive here and is activated by PlayWeaponCustomEvent
				// once its models are set up.
				go.AddComponent<MaterialDisposer>();
				m_WeaponCustomShop = go.GetComponent<UI_WeaponCustomShop>();
				m_WeaponCustomShop.gameObject.SetActive(false);
				PlayWeaponCustomEvent(context, weaponOld, onToggleSlotLock, onComplete);
			},true, false, true);	//	resident
		};

		//暗転している間に引数4の処理を実行します
		TransitionManager.I.FadeOut(0f, 0f, null, ActCallback);
	}

	/// <summary>
	/// Looks children up by name and ignores any that are absent. The skill custom flow hides them,
	/// and CloseWeaponCustomEvent shows them again.
	/// </summary>
	void ShowShopModel(bool flag)
	{
		var modelWeaponShop = this.transform.FindChild("mdl_weaponshop");
		if(modelWeaponShop != null)
		{
			modelWeaponShop.gameObject.SetActive(flag);
		}
		var modelWeaponShopBoy = this.transform.FindChild("weapon_shopboy");
		if(modelWeaponShopBoy != null)
		{
			modelWeaponShopBoy.gameObject.SetActive(flag);
		}
	}
	
	/// <summary>
	/// Places the old weapon on the custom shop's skill-change input anchor and the new weapon
	/// (context.weapon) on the matching output parent. It then fades in and chains the custom
	/// shop's start, out and out-loop animations before opening the result window with the full
	/// animation.
	/// </summary>
	void PlayWeaponCustomEvent(
		WeaponCustomContext context,
		WeaponModel.Param weaponOld,
		System.Action<IWeaponCustomDetail, int> onToggleSlotLock,
		System.Action onComplete = null)
	{
		var weaponNew = context.weapon;

		foreach(var kv in m_ObjectInputRunes.Select((v, i) => new { v, i }))
		{
			kv.v.gameObject.SetActive(true);
		}
		
		var parentOutputWeapon = m_ParentOutputWeapons[(int)weaponNew.WeaponType - 1];
		foreach(var parentWeapon in m_ParentOutputWeapons)
		{
			parentWeapon.gameObject.SetActive(parentWeapon == parentOutputWeapon);
		}

		// Unlike the enhance flow, the shop models and the item animation object are hidden for
		// the whole skill change.
		ShowShopModel(false);

		m_AnimationWeapon.gameObject.SetActive(false);
		m_AnimationItem.gameObject.SetActive(false);
		m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
		m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);
		m_AnimatorOutputBackEffect.gameObject.SetActive(false);

		m_WeaponCustomShop.gameObject.SetActive(true);
		// Stops any effect, camera or animation left from a previous run before the new models are
		// placed.
		m_WeaponCustomShop.StopEffect();
		m_WeaponCustomShop.StopSkillChangeCamera();
		m_WeaponCustomShop.StopPlayAnimation();
		
		var paths = new System.Collections.Generic.List<string>();
		string weaponOldModelPath = weaponOld.GetModelPath();
		string weaponNewModelPath = weaponNew.GetModelPath();
		string weaponOldModelPathSub = null;
		string weaponNewModelPathSub = null;
		paths.Add(weaponOldModelPath);
		paths.Add(weaponNewModelPath);
		
		switch(weaponNew.WeaponType)
		{
		case Refer.WeaponType.DoubleSword:
			{
				weaponNewModelPathSub = weaponNew.GetModelPath(true);
				paths.Add(weaponNewModelPathSub);
			}
			break;
		}
		switch(weaponOld.WeaponType)
		{
		case Refer.WeaponType.DoubleSword:
			{
				weaponOldModelPathSub = weaponOld.GetModelPath(true);
				paths.Add(weaponOldModelPathSub);
			}
			break;
		}

		ResourceManager.I.LoadAsyncRequest(paths, this, (assets)=>
		{
			if(assets.Error != App.Network.Error.None)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
				{
					if(sel == Dialog.Result.Yes)
					{
						PlayWeaponCustomEvent(context, weaponOld, onToggleSlotLock, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			// Each model that is about to be set is destroyed first, so a retry or a repeated run
			// never leaves a duplicate.
			var weaponObjectOld = assets.results[weaponOldModelPath].asset;
			if(weaponObjectOld != null)
			{
				if(m_WeaponObjectOld != null)
				{
					Destroy(m_WeaponObjectOld);
					m_WeaponObjectOld = null;
				}

				// The anchor is looked up by the raw WeaponType value, while the tables use
				// WeaponType minus one. If the anchor or the shop is missing, the callback returns
				// and the fade-in and animations below do not run.
				if(m_WeaponCustomShop == null || m_WeaponCustomShop.GetSkillChangeInputGameObject((int)weaponOld.WeaponType) == null)
				{
					return;
				}
				
				var target = m_WeaponCustomShop.GetSkillChangeInputGameObject((int)weaponOld.WeaponType);
				m_WeaponObjectOld = Object.Instantiate(weaponObjectOld) as GameObject;
				m_WeaponObjectOld.transform.parent = target.transform;
				m_WeaponObjectOld.layer = target.layer;
				m_WeaponObjectOld.transform.localPosition = DataTableList.WeaponShopTables.WeaponPositionTable[(int)weaponOld.WeaponType - 1];
				m_WeaponObjectOld.transform.localScale = DataTableList.WeaponShopTables.WeaponScaleTable[(int)weaponOld.WeaponType - 1];
				m_WeaponObjectOld.transform.localRotation = DataTableList.WeaponShopTables.WeaponRotationTable[(int)weaponOld.WeaponType - 1];
			}
			if(weaponOldModelPathSub != null)
			{
				var weaponObjectOldSub = assets.results[weaponOldModelPathSub].asset;
				if(weaponObjectOldSub != null)
				{
					if(m_WeaponObjectOldSub != null)
					{
						Destroy(m_WeaponObjectOldSub);
						m_WeaponObjectOldSub = null;
					}

					if(m_WeaponCustomShop == null || m_WeaponCustomShop.GetSkillChangeInputGameObject((int)weaponOld.WeaponType) == null)
					{
						return;
					}
					
					var target = m_WeaponCustomShop.GetSkillChangeInputGameObject((int)weaponOld.WeaponType);
					m_WeaponObjectOldSub = Object.Instantiate(weaponObjectOldSub) as GameObject;
					m_WeaponObjectOldSub.transform.parent = target.transform;
					m_WeaponObjectOldSub.layer = target.layer;
					m_WeaponObjectOldSub.transform.localPosition = DataTableList.WeaponShopTables.SubWeaponPositionTable[(int)weaponOld.WeaponType - 1];
					m_WeaponObjectOldSub.transform.localScale = DataTableList.WeaponShopTables.SubWeaponScaleTable[(int)weaponOld.WeaponType - 1];
					m_WeaponObjectOldSub.transform.localRotation = DataTableList.WeaponShopTables.SubWeaponRotationTable[(int)weaponOld.WeaponType - 1];
				}
			}
			
			var weaponObjectNew = assets.results[weaponNewModelPath].asset;
			if(weaponObjectNew != null)
			{
				if(m_WeaponObjectNew != null)
				{
					Destroy(m_WeaponObjectNew);
					m_WeaponObjectNew = null;
				}
				
				if(parentOutputWeapon == null)
				{
					return;
				}
				
				m_WeaponObjectNew = Object.Instantiate(weaponObjectNew) as GameObject;
				m_WeaponObjectNew.transform.parent = parentOutputWeapon.transform;
				m_WeaponObjectNew.layer = parentOutputWeapon.layer;
				m_WeaponObjectNew.transform.localPosition = DataTableList.WeaponShopTables.WeaponPositionTable[(int)weaponNew.WeaponType - 1];
				m_WeaponObjectNew.transform.localScale = DataTableList.WeaponShopTables.WeaponScaleTable[(int)weaponNew.WeaponType - 1];
				m_WeaponObjectNew.transform.localRotation = DataTableList.WeaponShopTables.WeaponRotationTable[(int)weaponNew.WeaponType - 1];
			}

			if(weaponNewModelPathSub != null)
			{
				var weaponObjectNewSub = assets.results[weaponNewModelPathSub].asset;
				if(weaponObjectNewSub != null)
				{
					if(m_WeaponObjectNewSub != null)
					{
						Destroy(m_WeaponObjectNewSub);
						m_WeaponObjectNewSub = null;
					}
					
					if(parentOutputWeapon == null)
					{
						return;
					}
					
					m_WeaponObjectNewSub = Object.Instantiate(weaponObjectNewSub) as GameObject;
					m_WeaponObjectNewSub.transform.parent = parentOutputWeapon.transform;
					m_WeaponObjectNewSub.layer = parentOutputWeapon.layer;
					m_WeaponObjectNewSub.transform.localPosition = DataTableList.WeaponShopTables.SubWeaponPositionTable[(int)weaponNew.WeaponType - 1];
					m_WeaponObjectNewSub.transform.localScale = DataTableList.WeaponShopTables.SubWeaponScaleTable[(int)weaponNew.WeaponType - 1];
					m_WeaponObjectNewSub.transform.localRotation = DataTableList.WeaponShopTables.SubWeaponRotationTable[(int)weaponNew.WeaponType - 1];
				}
			}

			// Fades in over one second, revealing the scene that was placed while the screen was
			// black.
			TransitionManager.I.FadeIn(0f, 1f, null, null);
			
			m_WeaponCustomShop.PlaySkillChangeEffect();
			SoundManager.I.Play(SoundManager.SE.wep_skillchange_start);
			m_WeaponCustomShop.PlaySkillChangeCameraAnim(null);
			// The start animation's end stops it and plays the out animation. The out animation's
			// end starts its loop and opens the result window.
			m_WeaponCustomShop.PlaySkillChangeStartAnim(() =>
			{
				m_WeaponCustomShop.StopPlayAnimation();
				m_WeaponCustomShop.PlaySkillChangeOutAnim(() =>
				{
					m_WeaponCustomShop.PlaySkillChangeOutLoopAnim();
					OpenWeaponSkillCustomResult(context, weaponOld, false, onToggleSlotLock, onComplete);
				});
			});
		},true, false, true);	//	resident
	}
	
	/// <summary>
	/// Creates the result window once and reuses it afterwards. The slot-lock handler is subscribed
	/// only at creation, so later calls never add it twice. The Open callback's flag decides
	/// between retrying the custom and closing the flow.
	/// </summary>
	void OpenWeaponSkillCustomResult(
		WeaponCustomContext context,
		WeaponModel.Param weaponOld,
		bool simpleAnimation,
		System.Action<IWeaponCustomDetail, int> onToggleSlotLock,
		System.Action onComplete)
	{
		if(m_WeaponSkillCustomResult == null)
		{
			var go = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponSkillCustomResult")) as GameObject;
			go.transform.parent = UIManager.I.UIParent.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			m_WeaponSkillCustomResult = go.GetComponent<UI_WeaponSkillCustomResult>();
			m_WeaponSkillCustomResult.OnToggleSlotLock += onToggleSlotLock;
		}

		m_WeaponSkillCustomResult.Open(context, weaponOld, simpleAnimation, (b) =>
		{
			if(b)
			{
				// The context is read back from the window before retrying, so the cost list and
				// weapon shown there are the ones used.
				context = m_WeaponSkillCustomResult.context;
				CreateRetryWeaponCustomWindow(context.weapon, context.costs, (confirmWindow, weaponNew) =>
				{
					// After a successful retry, the weapon in the context becomes the old weapon
					// and the server's updated weapon becomes the new one. For example, a first
					// run from A to B followed by a retry shows B to C.
					weaponOld = context.weapon;
					context.weapon = weaponNew;
					ContinueWeaponCustomEvent(confirmWindow, context, weaponOld, onToggleSlotLock, onComplete);
				});
			}
			else
			{
				// The window is destroyed before the fade so it does not remain over the closing
				// animation.
				if(m_WeaponSkillCustomResult != null)
				{
					Destroy(m_WeaponSkillCustomResult.gameObject);
					m_WeaponSkillCustomResult = null;
				}
				
				TransitionManager.I.FadeOut(0, 0.2f, null, () =>
				{
					CloseWeaponCustomEvent(onComplete);
				});
			}
		}, (w) =>
		{
			// The third callback opens the skill description for the weapon the window passes.
			OpenWeaponSkillDescription(w);
		});
	}

	void ContinueWeaponCustomEvent(
		UI_WeaponCustomMaterialDetail confirmWindow,
		WeaponCustomContext context,
		WeaponModel.Param oldWeapon,
		System.Action<IWeaponCustomDetail, int> onToggleSlotLock,
		System.Action onComplete)
	{
		//	リワード表示を開始しても画面は真っ黒のままにしたいので、この時点で確認ウィンドウを閉じるようにします。
		Destroy(confirmWindow.gameObject);

		// The result window already exists at this point, so it is reused and reopened with the
		// short animation.
		OpenWeaponSkillCustomResult(context, oldWeapon, true, onToggleSlotLock, onComplete);
	}

	/// <summary>
	/// Stops the custom shop effect and plays the camera out clip. When the clip ends, it clears
	/// the input models and custom objects, restores the camera and shop models, calls onComplete,
	/// and then fades back in over 0.2 seconds.
	/// </summary>
	void CloseWeaponCustomEvent(System.Action onComplete)
	{
		m_WeaponCustomShop.StopEffect();
		PlayAnimation(m_AnimationCamera, "OUT_enshutu_create", () =>
		{
			m_AnimationItem.gameObject.SetActive(false);
			for(var i = 0; i < m_ParentInputWeapon.transform.childCount; i++)
			{
				Destroy(m_ParentInputWeapon.transform.GetChild(i).gameObject);
			}
			
			DestroyCustomObj();
			
			SetCameraActive(true);
			ShowShopModel(true);

			if(onComplete != null)
			{
				onComplete();
			}
			
			TransitionManager.I.FadeIn(0, 0.2f, null, null);//実行後,シーン上の画像等を表示します
		});
	}

	/// <summary>
	/// A null weapon does nothing. Otherwise the four weapon models are hidden while the
	/// notification view is open, and they are shown again in its callback. Models destroyed in the
	/// meantime fail the null checks and are skipped.
	/// </summary>
	void OpenWeaponSkillDescription(WeaponModel.Param weapon)
	{
		if(weapon != null)
		{
			if(m_WeaponObjectOld != null)
			{
				m_WeaponObjectOld.gameObject.SetActive(false);
			}
			if(m_WeaponObjectOldSub != null)
			{
				m_WeaponObjectOldSub.gameObject.SetActive(false);
			}
			if(m_WeaponObjectNew != null)
			{
				m_WeaponObjectNew.gameObject.SetActive(false);
			}
			if(m_WeaponObjectNewSub != null)
			{
				m_WeaponObjectNewSub.gameObject.SetActive(false);
			}

			// Passes the player id and the weapon's wId as GET parameters.
			string url = NetworkManager.APP_HOST + "weaponcombineskill/list";
			url = Util.AddGetParam(url, "id", GlobalDataManager.I.m_Player.info.id.ToString());
			url = Util.AddGetParam(url, "weaponId", weapon.wId.ToString());
			
			NotificationManager.I.Open(url, (path) =>
			{
				if(m_WeaponObjectOld != null)
				{
					m_WeaponObjectOld.gameObject.SetActive(true);
				}
				if(m_WeaponObjectOldSub != null)
				{
					m_WeaponObjectOldSub.gameObject.SetActive(true);
				}
				if(m_WeaponObjectNew != null)
				{
					m_WeaponObjectNew.gameObject.SetActive(true);
				}
				if(m_WeaponObjectNewSub != null)
				{
					m_WeaponObjectNewSub.gameObject.SetActive(true);
				}
			});
		}
	}

	/// <summary>
	/// Returns without a window, and without ever calling onComplete, when weapon or costs is null.
	/// When the request succeeds, the open window is handed to onComplete, and the continue step
	/// destroys it.
	/// </summary>
	void CreateRetryWeaponCustomWindow(
		WeaponModel.Param weapon,
		List<WeaponCustomListModel.CustomCost> costs,
		System.Action<UI_WeaponCustomMaterialDetail, WeaponModel.Param> onComplete)
	{
		if(weapon == null || costs == null)
		{
			return;
		}
		
		var go = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCustomMaterialDetail")) as GameObject;
		go.transform.parent = UIManager.I.UIParent.transform;
		go.transform.localScale = Vector3.one;
		// Sets the world position to zero, whereas the other windows in this class set their local
		// position.
		go.transform.position = Vector3.zero;
		var weaponCustomMaterialDetail = go.GetComponent<UI_WeaponCustomMaterialDetail>();
		weaponCustomMaterialDetail.Open(weapon, costs, (mat, d) =>
		{
			if(d)
			{
				// The request is sent only when both rune cost and gold are sufficient. Otherwise
				// an OK dialog is shown and this window stays open.
				if(mat.IsEnoughCost && mat.IsEnoughGold)
				{
					RequestWeaponSkillCustom(weapon, (newWep) =>
					{
						onComplete(weaponCustomMaterialDetail, newWep);
					} );
				}
				else
				{
					// A rune shortage takes precedence: the rune message appears whether or not
					// gold is also short. The gold message appears only when runes suffice and
					// gold does not.
					string message = string.Empty;
					if(!mat.IsEnoughCost && !mat.IsEnoughGold)
					{
						message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_RUNE);
					}
					else if(!mat.IsEnoughCost && mat.IsEnoughGold)
					{
						message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_RUNE);
					}
					else
					{
						message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
					}
					
					UIManager.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						message
						);
				}
			}
			else
			{
				Destroy(weaponCustomMaterialDetail.gameObject);
			}
		});
	}

	/// <summary>
	/// Blocks input with FrontalCollider for the duration of the request. On success, it replaces
	/// the player's stock weapons, stock items, advanced job items and gold with the server's
	/// values. It then passes on the stock weapon whose UwId matches, which is null if none
	/// matches.
	/// </summary>
	void RequestWeaponSkillCustom(WeaponModel.Param weapon, System.Action<WeaponModel.Param> onComplete)
	{
		DeckCustomWeaponSkillSendParam req = new DeckCustomWeaponSkillSendParam();
		req.uwId = weapon.uwId;
		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<DeckCustomWeaponSkillSendParam, DeckCustomWeaponSkillModel>(DeckCustomWeaponSkillModel.URL, req, (ret) =>
			{
				switch(ret.Error)
				{
				case App.Network.Error.None:
					UIManager.I.CommonUI.FrontalCollider = false;
					GlobalDataManager.I.m_Player.stockWeapons = ret.result.weapons;
					GlobalDataManager.I.m_Player.stockItems = ret.result.items;
					GlobalDataManager.I.m_Player.SetAdvancedJobItem( ret.result.advancedJobItemInfo );
					GlobalDataManager.I.m_Player.status.gold = ret.result.money;

					var nw = GlobalDataManager.I.m_Player.stockWeapons.Find((w) =>
					{
						return (w.UwId == weapon.UwId);
					});

					onComplete(nw);
					break;
					
				// Any error switches straight to the Fatal scene. There is no retry dialog here,
				// unlike the asset loads.
				default:
					UIManager.I.CommonUI.FrontalCollider = false;
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					break;
				}
			});
	}

	/// <summary>
	/// Loads the same custom shop prefab as PlaySkillCustom, without a fade, and then runs
	/// PlayWeaponCombineEvent. Earlier custom objects are destroyed first.
	/// </summary>
	public void PlaySlotOpen(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, bool isGreatSuccess, List<WeaponModel.Param> materialWeapon, List<AccessoryModel.Param> materialAccessory, System.Action onComplete = null, System.Action onContinue = null)
	{
		DestroyCustomObj();
		ResourceManager.I.LoadAsyncRequest("OutGame/WeaponShop/weapon_gousei.prefab", this, (asset) =>
		{
			if(asset.Error != App.Network.Error.None)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error, (sel) =>
				{
					if(sel == Dialog.Result.Yes)
					{
						PlaySlotOpen(weaponOld, weaponNew, isGreatSuccess, materialWeapon, materialAccessory, onComplete, onContinue);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			var go = Object.Instantiate(asset.asset) as GameObject;
			go.transform.parent = gameObject.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.AddComponent<MaterialDisposer>();
			m_WeaponCustomShop = go.GetComponent<UI_WeaponCustomShop>();
			m_WeaponCustomShop.gameObject.SetActive(false);
			PlayWeaponCombineEvent(weaponOld, weaponNew, isGreatSuccess, materialWeapon, materialAccessory, onComplete, onContinue);
		},true, false, true);	//	resident
	}

	/// <summary>
	/// Places the new weapon on both the output parent and the custom shop's input anchor; the old
	/// weapon's model is never loaded. Material weapons and accessories are placed into the shop's
	/// slots. After the start animation, a slot-open result window decides between onContinue and
	/// onComplete.
	/// </summary>
	void PlayWeaponCombineEvent(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, bool isGreatSuccess, List<WeaponModel.Param> materialWeapon, List<AccessoryModel.Param> materialAccessory, System.Action onComplete = null, System.Action onContinue = null)
	{

		foreach(var kv in m_ObjectInputRunes.Select((v, i) => new { v, i }))
		{
			kv.v.gameObject.SetActive(true);
		}

		var parentOutputWeapon = m_ParentOutputWeapons[(int)weaponNew.WeaponType - 1];
		foreach(var parentWeapon in m_ParentOutputWeapons)
		{
			parentWeapon.gameObject.SetActive(parentWeapon == parentOutputWeapon);
		}

		m_AnimationWeapon.gameObject.SetActive(false);
		m_AnimationItem.gameObject.SetActive(false);
		m_AnimatorInputEnhanceEffect.gameObject.SetActive(false);
		m_AnimatorInputEvolutionEffect.gameObject.SetActive(false);
		m_AnimatorOutputBackEffect.gameObject.SetActive(false);

		m_WeaponCustomShop.gameObject.SetActive(true);
		m_WeaponCustomShop.StopEffect();

		// The order is the new weapon, its sub if it is a DoubleSword, then each non-null material
		// weapon followed by its sub where it has one.
		var paths = new System.Collections.Generic.List<string>();
		string weaponNewModelPath = weaponNew.GetModelPath();
		string weaponNewModelPathSub = null;
		paths.Add(weaponNewModelPath);
		switch(weaponNew.WeaponType)
		{
		case Refer.WeaponType.DoubleSword:
			{
				weaponNewModelPathSub = weaponNew.GetModelPath(true);
				paths.Add(weaponNewModelPathSub);
			}
			break;
		}
		if(materialWeapon != null)
		{
			for(int i = 0; i < materialWeapon.Count; ++i)
			{
				var mw = materialWeapon[i];
				if(mw != null)
				{
					var matWep = mw.GetModelPath();
					paths.Add(matWep);
					switch(mw.WeaponType)
					{
					case Refer.WeaponType.DoubleSword:
						{
							var matWepSub = mw.GetModelPath(true);
							paths.Add(matWepSub);
						}
						break;
					}
				}
			}
		}
		
		ResourceManager.I.LoadAsyncRequest(paths, this, (assets) =>
		{
			if(assets.Error != App.Network.Error.None)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
				{
					if(sel == Dialog.Result.Yes)
					{
						PlayWeaponCombineEvent(weaponOld, weaponNew, isGreatSuccess, materialWeapon, materialAccessory, onComplete, onContinue);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			var weaponObjectNew = assets.results[weaponNewModelPath].asset;
			if(weaponObjectNew != null)
			{
				if(m_WeaponObjectNew != null)
				{
					Destroy(m_WeaponObjectNew);
					m_WeaponObjectNew = null;
				}
				
				if(parentOutputWeapon == null)
				{
					return;
				}
				
				m_WeaponObjectNew = Object.Instantiate(weaponObjectNew) as GameObject;
				m_WeaponObjectNew.transform.parent = parentOutputWeapon.transform;
				m_WeaponObjectNew.layer = parentOutputWeapon.layer;
				m_WeaponObjectNew.transform.localPosition = DataTableList.WeaponShopTables.WeaponPositionTable[(int)weaponNew.WeaponType - 1];
				m_WeaponObjectNew.transform.localScale = DataTableList.WeaponShopTables.WeaponScaleTable[(int)weaponNew.WeaponType - 1];
				m_WeaponObjectNew.transform.localRotation = DataTableList.WeaponShopTables.WeaponRotationTable[(int)weaponNew.WeaponType - 1];

				// The input-side model is a second instance of the new weapon's asset, placed with
				// the same table row.
				if(m_WeaponObjectOld != null)
				{
					Destroy(m_WeaponObjectOld);
					m_WeaponObjectOld = null;
				}
				
				if(m_WeaponCustomShop == null || m_WeaponCustomShop.GetInputGameObject == null)
				{
					return;
				}
				
				var target = m_WeaponCustomShop.GetInputGameObject;
				m_WeaponObjectOld = Object.Instantiate(weaponObjectNew) as GameObject;
				m_WeaponObjectOld.transform.parent = target.transform;
				m_WeaponObjectOld.layer = target.layer;
				m_WeaponObjectOld.transform.localPosition = DataTableList.WeaponShopTables.WeaponPositionTable[(int)weaponNew.WeaponType - 1];
				m_WeaponObjectOld.transform.localScale = DataTableList.WeaponShopTables.WeaponScaleTable[(int)weaponNew.WeaponType - 1];
				m_WeaponObjectOld.transform.localRotation = DataTableList.WeaponShopTables.WeaponRotationTable[(int)weaponNew.WeaponType - 1];
			}

			if(weaponNewModelPathSub != null)
			{
				var weaponObjectNewSub = assets.results[weaponNewModelPathSub].asset;
				if(weaponObjectNewSub != null)
				{
					if(m_WeaponObjectNewSub != null)
					{
						Destroy(m_WeaponObjectNewSub);
						m_WeaponObjectNewSub = null;
					}
					
					if(parentOutputWeapon == null)
					{
						return;
					}
					
					m_WeaponObjectNewSub = Object.Instantiate(weaponObjectNewSub) as GameObject;
					m_WeaponObjectNewSub.transform.parent = parentOutputWeapon.transform;
					m_WeaponObjectNewSub.layer = parentOutputWeapon.layer;
					m_WeaponObjectNewSub.transform.localPosition = DataTableList.WeaponShopTables.SubWeaponPositionTable[(int)weaponNew.WeaponType - 1];
					m_WeaponObjectNewSub.transform.localScale = DataTableList.WeaponShopTables.SubWeaponScaleTable[(int)weaponNew.WeaponType - 1];
					m_WeaponObjectNewSub.transform.localRotation = DataTableList.WeaponShopTables.SubWeaponRotationTable[(int)weaponNew.WeaponType - 1];
				
					if(m_WeaponObjectOldSub != null)
					{
						Destroy(m_WeaponObjectOldSub);
						m_WeaponObjectOldSub = null;
					}
					
					if(m_WeaponCustomShop == null || m_WeaponCustomShop.GetInputGameObject == null)
					{
						return;
					}
					
					var target = m_WeaponCustomShop.GetInputGameObject;
					m_WeaponObjectOldSub = Object.Instantiate(weaponObjectNewSub) as GameObject;
					m_WeaponObjectOldSub.transform.parent = target.transform;
					m_WeaponObjectOldSub.layer = target.layer;
					m_WeaponObjectOldSub.transform.localPosition = DataTableList.WeaponShopTables.SubWeaponPositionTable[(int)weaponNew.WeaponType - 1];
					m_WeaponObjectOldSub.transform.localScale = DataTableList.WeaponShopTables.SubWeaponScaleTable[(int)weaponNew.WeaponType - 1];
					m_WeaponObjectOldSub.transform.localRotation = DataTableList.WeaponShopTables.SubWeaponRotationTable[(int)weaponNew.WeaponType - 1];
				}
			}

			// Counts how many material weapon main models were actually placed. The accessory
			// slots below start after them.
			int count = 0;
			if(materialWeapon != null && m_WeaponCustomShop!=null)
			{
				for(int i = 0; i < materialWeapon.Count; ++i)
				{
					var mw = materialWeapon[i];
					if(mw != null)
					{
						var weaponModelPath = mw.GetModelPath();
						var weaponObject = assets.results[weaponModelPath].asset;
						// Material weapon slots follow list positions. A null or unplaced entry
						// still occupies its index i.
						var parent = m_WeaponCustomShop.GetSozaiGameObject(i);
						if(weaponObject != null && parent != null)
						{
							var go = Object.Instantiate(weaponObject) as GameObject;
							go.transform.parent = parent.transform;
							go.layer = parent.layer;
							go.transform.localPosition = DataTableList.WeaponShopTables.WeaponPositionTable[(int)mw.WeaponType - 1];
							go.transform.localScale = DataTableList.WeaponShopTables.WeaponScaleTable[(int)mw.WeaponType - 1];
							go.transform.localRotation = DataTableList.WeaponShopTables.WeaponRotationTable[(int)mw.WeaponType - 1];
							count++;
						}

						switch(mw.WeaponType)
						{
						case Refer.WeaponType.DoubleSword:
							{
								var weaponModelPathSub = mw.GetModelPath(true);
								var weaponObjectSub = assets.results[weaponModelPathSub].asset;
								if(weaponObjectSub != null && parent != null)
								{
									var goSub = Object.Instantiate(weaponObjectSub) as GameObject;
									goSub.transform.parent = parent.transform;
									goSub.layer = parent.layer;
									goSub.transform.localPosition = DataTableList.WeaponShopTables.SubWeaponPositionTable[(int)mw.WeaponType - 1];
									goSub.transform.localScale = DataTableList.WeaponShopTables.SubWeaponScaleTable[(int)mw.WeaponType - 1];
									goSub.transform.localRotation = DataTableList.WeaponShopTables.SubWeaponRotationTable[(int)mw.WeaponType - 1];
								}
							}
							break;
						}
					}
				}
			}
			if(materialAccessory != null&& m_WeaponCustomShop!=null)
			{
				for(int i = 0; i < materialAccessory.Count; ++i)
				{
					var acc = materialAccessory[i];
					if(acc != null)
					{
						// Accessory slots continue after the placed weapons. For example, with two
						// placed weapons, accessory 0 goes to slot 2 and accessory 1 to slot 3.
						var parent = m_WeaponCustomShop.GetSozaiAccGameObject(i + count);
						if(parent != null && acc != null)
						{
							var go = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCombineMaterialDetail")) as GameObject;
							if(go != null)
							{
								go.transform.parent = parent.transform;
								// Moves the whole detail hierarchy to the Default layer, and the
								// 0.01 scale fits the UI prefab into the 3D scene.
								Util.SetLayerInChildren(go.transform, "Default");
								go.transform.localScale = Vector3.one * 0.010f;
								go.transform.localPosition = Vector3.zero;
								var detail = go.GetComponent<UI_WeaponCombineMaterialDetail>();
								detail.Setup(acc);
								// Tracked so that DestroyCustomObj can remove it later.
								m_ObjMaterials.Add(detail);
							}
						}
					}
				}
			}

			m_WeaponCustomShop.PlaySlotOpenEffect();
			SoundManager.I.Play(SoundManager.SE.wep_combine_start);
			PlayAnimation(m_AnimationCamera, "IN_enshutu_create");
			PlayAnimation(m_AnimationWeapon, "appear");

			m_WeaponCustomShop.PlayGouseiStartAnim(() =>
			{
				m_AnimationWeapon.gameObject.SetActive(true);
				m_AnimatorOutputBackEffect.gameObject.SetActive(true);
				m_SpriteAnimationOutputBackEffect.Play("lightsprite_ani");

				// The flag comes from the result window. onContinue runs only when the flag is
				// true and onContinue is set. In every other case, onComplete runs if it is set.
				System.Action<bool> CloseProc = (isSuccess) =>
				{
					m_AnimatorOutputBackEffect.gameObject.SetActive(false);
					PlayAnimation(m_AnimationWeapon, "disappear", () =>
					{
						m_AnimationWeapon.gameObject.SetActive(false);
						m_WeaponCustomShop.StopEffect();

						PlayAnimation(m_AnimationCamera, "OUT_enshutu_create");
						m_WeaponCustomShop.PlayGouseiEndAnim(() =>
						{
							m_AnimationItem.gameObject.SetActive(false);
							for(var i = 0; i < m_ParentInputWeapon.transform.childCount; i++)
							{
								Destroy(m_ParentInputWeapon.transform.GetChild(i).gameObject);
							}
							for(var i = 0; i < parentOutputWeapon.transform.childCount; i++)
							{
								Destroy(parentOutputWeapon.transform.GetChild(i).gameObject);
							}
							// Clears the material models from the shop's slots, then deactivates
							// the shop and destroys it together with the accessory details.
							m_WeaponCustomShop.DestroySozaiChildren();
							m_WeaponCustomShop.gameObject.SetActive(false);
							DestroyCustomObj();
							if(isSuccess && onContinue != null)
							{
								onContinue();
							}
							else if(onComplete != null)
							{
								onComplete();
							}
						});
					});
				};

				// Shows the slot-open outcome for the new and old weapons. Its button destroys the
				// window and then starts CloseProc.
				var go2 = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponSlotOpenResult")) as GameObject;
				go2.transform.parent = UIManager.I.UIParent.transform;
				go2.transform.localScale = Vector3.one;
				go2.transform.localPosition = Vector3.zero;
				var weaponSlotOpenResult = go2.GetComponent<UI_WeaponSlotOpenResult>();
				weaponSlotOpenResult.Open(weaponNew, weaponOld, isGreatSuccess, (b) =>
				{
					Destroy(weaponSlotOpenResult.gameObject);
					CloseProc(b);
				});
			});	//	Effect生成完了Callback
		},true, false, true);	//	resident
	}
	
	/// <summary>
	/// Destroys the custom shop, the accessory detail objects and the skill result window, then
	/// empties the list. Each part is checked for null, so a call with nothing created has no
	/// effect.
	/// </summary>
	void DestroyCustomObj()
	{
		if(m_WeaponCustomShop != null)
		{
			Destroy(m_WeaponCustomShop.gameObject);
			m_WeaponCustomShop = null;
		}
		
		for(int i = 0; i < m_ObjMaterials.Count; ++i)
		{
			var detail = m_ObjMaterials[i];
			if(detail != null)
			{
				Destroy(detail.gameObject);
			}
		}
		m_ObjMaterials.Clear();

		if(m_WeaponSkillCustomResult != null)
		{
			Destroy(m_WeaponSkillCustomResult.gameObject);
			m_WeaponSkillCustomResult = null;
		}
	}

	/// <summary>
	/// Plays a camera clip only. The named clips must exist on m_AnimationCamera, and onComplete
	/// runs when the clip stops playing.
	/// </summary>
	public void Play(Anim anim, System.Action onComplete = null)
	{
		switch(anim)
		{
		case Anim.In:
			PlayAnimation(m_AnimationCamera, "IN", onComplete);
			break;
		case Anim.Out:
			PlayAnimation(m_AnimationCamera, "OUT", onComplete);
			break;

		case Anim.Enhance_In:
		case Anim.Evolution_In:
			PlayAnimation(m_AnimationCamera, "IN_create", onComplete);
			break;
		case Anim.Enhance_Out:
		case Anim.Evolution_Out:
			PlayAnimation(m_AnimationCamera, "OUT_create", onComplete);
			break;

		case Anim.Sell_In:
			PlayAnimation(m_AnimationCamera, "IN_kyouka", onComplete);
			break;
		case Anim.Sell_Out:
			PlayAnimation(m_AnimationCamera, "OUT_kyouka", onComplete);
			break;
		}
	}
	
	/// <summary>
	/// With a callback, the clip runs inside a coroutine that waits for it to finish. Without one,
	/// the clip is started and nothing waits on it.
	/// </summary>
	void PlayAnimation(Animation anim, string index, System.Action onComplete = null)
	{
		if(onComplete != null)
		{
			StartCoroutine(PlayAnimation_Impl(anim, index, onComplete));
		}
		else
		{
			anim.Play(index);
		}
	}
	
	/// <summary>
	/// Polls once per frame until the clip stops. If the Animation is destroyed, the loop exits and
	/// onComplete still runs. The coroutine belongs to this component, so deactivating this
	/// GameObject stops it before onComplete is called.
	/// </summary>
	IEnumerator PlayAnimation_Impl(Animation anim, string index, System.Action onComplete)
	{
		anim.Play(index);
		while(anim != null && anim.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}
}
