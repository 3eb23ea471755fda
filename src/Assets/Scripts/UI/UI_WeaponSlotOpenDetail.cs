/*
 * Drives the confirm window for opening a weapon slot: it shows the required materials, the cost,
 * the player's gold and a spinning 3D model of the weapon. Setup stores the weapon, grows the
 * window sprite and moves the label to fit the material text, then starts loading the model.
 * Models load asynchronously and are cached by their main model path, so calling Setup again with
 * the same model skips the reload. A dual-sword weapon adds a second model. Button clicks set
 * m_Select and report back through m_OnButton, and OnDestroy removes any models that were spawned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器スロット解放コマンドWindowに使われる1項目のUIスクリプト
/// </summary>
public class UI_WeaponSlotOpenDetail : MonoBehaviour
{
	/// <summary>
	/// Value read by the m_OnButton handler: Start after OK, None after Back.
	/// </summary>
	public enum Select
	{
		None,
		Start,
	}
	
	// OK
    [SerializeField] private UIButton m_BtnOkDisable;

	// OK
    [SerializeField] private UIButton m_BtnOk;

	// キャンセル
    [SerializeField] private UIButton m_BtnBack;

	// 必要道具
    [SerializeField] private UILabel m_LabelMaterial;

	// 消費金額
    [SerializeField] private UILabel m_LabelMoney;

	// 所持金額
    [SerializeField] private UILabel m_LabelHaveMoney;

	// ウィンドウ
	[SerializeField] private UISprite m_SpriteWindow;

	[SerializeField] private GameObject m_WeaponObjectParent;
	
	public Action<UI_WeaponSlotOpenDetail> m_OnButton;
	
	/// <summary>
	/// Base window height and positions; Setup adds the growth from the material text to each of
	/// them.
	/// </summary>
	private int m_WindowHeight = 400;
	private float m_TextPosY = 360.0f;
	private float m_WindowPosY = -200.0f;
	
	private WeaponModel.Param m_Weapon = null;
	public UI_WeaponSlotOpenDetail.Select m_Select;

	/// <summary>
	/// Spawned model instances, owned by this component and destroyed on reload or in OnDestroy.
	/// </summary>
	private GameObject m_WeaponObject = null;
	private GameObject m_WeaponObjectSub = null;
	/// <summary>
	/// Main model path of the last model spawned. It is set only after a successful spawn, so a
	/// failed load is tried again by the next Setup.
	/// </summary>
	private string m_LastPathMain = string.Empty;

	void OnDestroy()
	{
		if(m_WeaponObject!=null){
			GameObject.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if(m_WeaponObjectSub!=null){
			GameObject.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}
		m_LastPathMain = string.Empty;
	}

	void Update()
	{
		if(m_Weapon == null || m_WeaponObject == null) return;
		
		// Spins the model holder around its Y axis by 40 degrees per unit of the 3D delta time.
		m_WeaponObjectParent.transform.Rotate(0, 40 * Singleton<TimeManager>.I.DeltaTime3D, 0);
	}

	public void Setup(string str, int need, bool able , WeaponModel.Param weapon)
	{
		m_Weapon = weapon;
		m_LabelMaterial.text = str;
		
		// Split gives the number of text lines, one more than the number of newlines. For "A\nB"
		// with fontSize 20, add is 40, so the window is 440 high at y -240 and the label moves up
		// to y 400.
		int enter = m_LabelMaterial.text.Split('\n').Length;	// ラベル内での改行数
		int add = enter * m_LabelMaterial.fontSize;
		m_SpriteWindow.height = m_WindowHeight + add;
		m_SpriteWindow.transform.localPosition = new Vector3( 0f, m_WindowPosY - add );
		m_LabelMaterial.transform.localPosition = new Vector3( 0f, m_TextPosY + add );

		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		
		// "#,0" prints the number with group separators and no decimals, for example 12345 as
		// 12,345.
		m_LabelMoney.text = need.ToString("#,0");
		m_LabelHaveMoney.text = gold.ToString("#,0");
		
		SetupUI();
	}
	
	public void SetBottomLine( bool isVisible )
	{
	}
	
	
	private void SetupUI()
	{
		SetBottomLine( false );
		
		LoadWeaponObject();
	}
	
	/// <summary>
	/// Dispatches on the name of the clicked GameObject. The disabled OK button leaves m_Select
	/// unchanged and raises no callback.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		if(name==null){
			m_Select = Select.None;
			return;
		}
		
		switch(name){
			case "Button OK":{
				m_Select = Select.Start;
				m_OnButton(this);
				break;
			}
			case "Button Back":{
				m_Select = Select.None;
				m_OnButton(this);
				break;
			}
			case "Button OK Disable":{
			
				break;
			}
			default:{
				m_Select = Select.None;
				break;
			}
		}
	}
	
	void LoadWeaponObject()
	{
		if(m_Weapon == null){
			return;
		}
		
		// With no model path, no model is shown and the current one stays.
		string pathMain = WeaponModel.GetModelPath( m_Weapon.weaponId, false );
		if(pathMain == null){
			return;
		}
		
		if(m_LastPathMain != pathMain){
			List<string> list = new List<string>();
			list.Add( pathMain );
			string pathSub = null;
			
			// Dual swords need both models. If the sub path is missing, loading stops before the
			// current models are destroyed.
			switch(m_Weapon.WeaponType){
				case Refer.WeaponType.DoubleSword: {
					pathSub = WeaponModel.GetModelPath( m_Weapon.weaponId, true );
					if(pathSub == null){
						return;
					}
					list.Add( pathSub );

					break;
				}
			}
			
			// Old models are removed before the request so they are not shown while the new model
			// loads.
			if( m_WeaponObject != null ){
				GameObject.Destroy( m_WeaponObject );
				m_WeaponObject = null;
			}
			if( m_WeaponObjectSub != null ){
				GameObject.Destroy( m_WeaponObjectSub );
				m_WeaponObjectSub = null;
			}

			Singleton<ResourceManager>.I.LoadAsyncRequest( list, this, (assets)=>{
				// Unity's overloaded null check skips the callback when this component was
				// destroyed during loading.
				if(this != null){
					if(assets.Error != App.Network.Error.None){
						return;
					}
					
					// Cleared again so that a model spawned by another request that finished in
					// the meantime is not left behind.
					if( m_WeaponObject != null ){
						GameObject.Destroy( m_WeaponObject );
						m_WeaponObject = null;
					}
					if( m_WeaponObjectSub != null ){
						GameObject.Destroy( m_WeaponObjectSub );
						m_WeaponObjectSub = null;
					}
					if(m_WeaponObjectParent == null){
						return;
					}
				
					var obj = assets.results[ pathMain ].asset;
					if(obj==null){
						return;
					}
					
					m_WeaponObject = GameObject.Instantiate( obj ) as GameObject;
					m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
					
					Util.SetLayerInChildren( m_WeaponObject.transform, "SystemGUI" );
					// The tables are indexed by WeaponType minus one, so the weapon type with
					// value 1 uses entry 0.
					m_WeaponObject.transform.localPosition = DataTableList.WeaponSlotOpenDetailTables.WeaponPositionTable[ (int)m_Weapon.WeaponType-1 ];
					m_WeaponObject.transform.localScale = DataTableList.WeaponSlotOpenDetailTables.WeaponScaleTable[ (int)m_Weapon.WeaponType-1 ];
					m_WeaponObject.transform.localRotation = DataTableList.WeaponSlotOpenDetailTables.WeaponRotationTable[ (int)m_Weapon.WeaponType-1 ];
					
					m_LastPathMain = pathMain;

					switch(m_Weapon.WeaponType){
						case Refer.WeaponType.DoubleSword: {
							// If the sub asset is missing, the main model is still shown on its
							// own.
							var objSub = assets.results[ pathSub ].asset;
							if(objSub==null){
								return;
							}
							
							m_WeaponObjectSub = GameObject.Instantiate( objSub ) as GameObject;
							m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
							
							Util.SetLayerInChildren( m_WeaponObjectSub.transform, "SystemGUI" );
							m_WeaponObjectSub.transform.localPosition = DataTableList.WeaponSlotOpenDetailTables.SubWeaponPositionTable[ (int)m_Weapon.WeaponType-1 ];
							m_WeaponObjectSub.transform.localScale = DataTableList.WeaponSlotOpenDetailTables.SubWeaponScaleTable[ (int)m_Weapon.WeaponType-1 ];
							m_WeaponObjectSub.transform.localRotation = DataTableList.WeaponSlotOpenDetailTables.SubWeaponRotationTable[ (int)m_Weapon.WeaponType-1 ];

							break;
						}
					}
				}
			}, true, false, true);
		}
	}
}
