/*
 * Shows a prize weapon in an exchange screen. A 3D model is loaded asynchronously and spun under a
 * parent object. Depending on the Open overload used, it also shows either material weapons with
 * icons or the ticket need and stock labels. Create instantiates one of two prefabs from Resources
 * by mode. A load keeps the current model when the main path is unchanged. Disabling or destroying
 * the component removes the models and clears that cached path. The OK, disabled-OK and Back
 * buttons all report through m_OnButton.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using App;

/// <summary>
/// 武器交換所の交換用 UI
/// </summary>
public class UI_WeaponTradeDetail : MonoBehaviour
{
	[System.Serializable]
	private class TradeMaterialInfo
	{
		[SerializeField]
		public		UILabel				m_LabelName;
		
		[SerializeField]
		public		GameObject			m_IconRoot;
		
		[SerializeField]
		public		UI_WeaponEditListItem	m_Icon;
	}

	public		enum		Type
	{
		Enhance,			// 強化するため
		Evolve,				// 進化するため
		
		Trade,				// 交換
	};

	public enum Mode
	{
		TRADE,
		TRADE_TICKET,
	}

	public Type	m_Type	=	Type.Trade;

	[SerializeField]
	List<TradeMaterialInfo>	m_TradeMaterialInfos;

	[SerializeField]
	GameObject				m_WeaponObjectParent;

	[SerializeField]
	GameObject				m_WeaponEvolveObjectParent;

	/// <summary>
	/// Holds the material weapons for the current Open. LoadMaterials fills the slots only when
	/// this count equals the slot count.
	/// </summary>
	List<WeaponModel.Param> m_WeaponsCost = new List<WeaponModel.Param>();


	[SerializeField]
	GameObject				m_PlaceInfo					= null;		// レリック所持数のパネル

	[SerializeField]
	UIButton				m_ButtonOK					= null;		// 決定ボタン
	[SerializeField]
	UIButton				m_ButtonOKDisable			= null;		// 決定ボタン
	[SerializeField]
	UIButton				m_ButtonBack				= null;		// 戻るボタン
	[SerializeField]
	UILabel					m_labelNeeds				= null;		// 必要な交換チケット数
	[SerializeField]
	UILabel					m_labelStock				= null;		// 持っている交換チケット数
	[SerializeField]
	UILabel					m_LabelName					= null;		// 名前

	[SerializeField]
	Color[]					m_needsLabelColors			= null;		// ラベルカラー

	enum NeedsLabelColorType
	{
		ENOUGH,			// 足りる時
		NOT_ENOUGH,		// 足りない時
	};

	/// <summary>
	/// Receives this panel, with true for OK or disabled OK and false for Back.
	/// </summary>
	public System.Action<UI_WeaponTradeDetail, bool>		m_OnButton;

	WeaponModel.Param		_m_Weapon;
	public WeaponModel.Param	m_Weapon
	{
		get
		{
			return _m_Weapon;
		}
		// Assigning a weapon also writes its name to the title label.
		set
		{
			_m_Weapon			=	value;
			m_LabelName.text	=	_m_Weapon.name;
		}
	}

	/// <summary>
	/// Holds the main model path currently shown. LoadWeaponObject skips reloading when the new
	/// path equals this one. It is reset to empty on disable or destroy, so the next load always
	/// rebuilds the model.
	/// </summary>
	string			m_LastPathMain = string.Empty;
	GameObject		m_WeaponObject;
	GameObject		m_WeaponObjectSub;

	/// <summary>
	/// 生成
	/// </summary>
	public static UI_WeaponTradeDetail Create( Mode mode, Transform parent )
	{
		string path;
		switch( mode )
		{
		case Mode.TRADE_TICKET:
			path = "UI/Prefabs/UI_WeaponTicketTradeDetail";
			break;
		default:
			path = "UI/Prefabs/UI_WeaponTradeDetail_v2";
			break;
		}

		// The prefab path depends on mode: TRADE_TICKET selects the ticket prefab, and any other
		// mode selects the material prefab. Setting transform.parent keeps the world position,
		// which is then overwritten with zero; local scale is set to one.
		GameObject obj			= Instantiate( Resources.Load( path ) ) as GameObject;
		obj.transform.parent		= parent;
		obj.transform.localScale	= Vector3.one;
		obj.transform.position		= Vector3.zero;
		return obj.GetComponent<UI_WeaponTradeDetail>();
	}

	/// <summary>
	/// Destroys the displayed weapon objects when the behaviour is disabled.
	/// </summary>
	void OnDisable()
	{
		if( m_WeaponObject != null )
		{
			GameObject.Destroy( m_WeaponObject );
			m_WeaponObject = null;
		}
		if( m_WeaponObjectSub != null )
		{
			Destroy( m_WeaponObjectSub );
			m_WeaponObjectSub = null;
		}
		m_LastPathMain = string.Empty;
	}

	/// <summary>
	/// Destroys the displayed weapon objects when the behaviour is destroyed.
	/// </summary>
	void OnDestroy()
	{
		if( m_WeaponObject != null )
		{
			GameObject.Destroy( m_WeaponObject );
			m_WeaponObject = null;
		}
		if( m_WeaponObjectSub != null )
		{
			Destroy( m_WeaponObjectSub );
			m_WeaponObjectSub = null;
		}
		m_LastPathMain = string.Empty;
	}

	void LoadWeaponObject()
	{
		if( m_Weapon == null )
		{
			return;
		}

		// A null main path means no model; the method returns and leaves any current objects in
		// place.
		string pathMain = WeaponModel.GetModelPath( m_Weapon.appearanceId );
		if( pathMain == null )
		{
			return;
		}

		// If the main path matches the last successful load, the existing objects are kept as they
		// are.
		if( m_LastPathMain != pathMain )
		{
			List<string> paths = new List<string>();
			paths.Add( pathMain );

			string pathSub = null;
			switch( m_Weapon.WeaponType )
			{
			// A double sword needs a second model. If its path is null, the method returns before
			// anything is destroyed or loaded.
			case Refer.WeaponType.DoubleSword:
				pathSub = WeaponModel.GetModelPath( m_Weapon.appearanceId, true );
				if( pathSub == null )
				{
					return;
				}
				paths.Add( pathSub );
				break;
			}

			// The old objects are destroyed before loading, so nothing stale stays on screen while
			// waiting.
			if( m_WeaponObject != null )
			{
				GameObject.Destroy( m_WeaponObject );
				m_WeaponObject = null;
			}
			if( m_WeaponObjectSub != null )
			{
				GameObject.Destroy( m_WeaponObjectSub );
				m_WeaponObjectSub = null;
			}

			Singleton<ResourceManager>.I.LoadAsyncRequest( paths, this, ( assets ) =>
			{
				// The comparison uses Unity's overloaded null check, so nothing happens if the
				// component was destroyed while the assets were loading.
				if( this != null )
				{
					if( assets.Error != App.Network.Error.Success )
					{
						return;
					}

					// The objects are destroyed again because another load may have completed
					// after the request was made.
					if ( m_WeaponObject != null ) 
					{
						GameObject.Destroy( m_WeaponObject );
						m_WeaponObject = null;
					}
					if( m_WeaponObjectSub != null )
					{
						Destroy( m_WeaponObjectSub );
						m_WeaponObjectSub = null;
					}

					if( m_WeaponObjectParent == null ) 
					{
						return;
					}

					Object prefab	=	assets.results[pathMain].asset;
					if( prefab == null )
					{
						return;
					}

					m_WeaponObject	=	GameObject.Instantiate( prefab ) as GameObject;

					m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
					Util.SetLayerInChildren( m_WeaponObject.transform, "SystemGUI" );

					// ローカルも残っているため
					// GlobalDataManager の値を変えないように
					// ここで値を使用
					m_WeaponObject.transform.localPosition	=	DataTableList.WeaponTradeDetailTables.WeaponPositionTable[(int)m_Weapon.WeaponType-1];
					m_WeaponObject.transform.localScale		=	DataTableList.WeaponTradeDetailTables.WeaponScaleTable[(int)m_Weapon.WeaponType-1];
					m_WeaponObject.transform.localRotation	=	DataTableList.WeaponTradeDetailTables.WeaponRotationTable[(int)m_Weapon.WeaponType-1];

					// The path is recorded only after the main model is placed. An error or a
					// missing prefab leaves the old value, so the next call with this weapon tries
					// again.
					m_LastPathMain = pathMain;

					switch( m_Weapon.WeaponType )
					{
					case Refer.WeaponType.DoubleSword:
						{
							// If the sub prefab is missing, the main model stays and no sub model
							// is created.
							Object prefabSub	=	assets.results[pathSub].asset;
							if( prefabSub == null )
							{
								return;
							}
							m_WeaponObjectSub	=	GameObject.Instantiate( prefabSub ) as GameObject;
							
							m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
							Util.SetLayerInChildren( m_WeaponObjectSub.transform, "SystemGUI" );
							
							m_WeaponObjectSub.transform.localPosition	=	DataTableList.WeaponTradeDetailTables.SubWeaponPositionTable[(int)m_Weapon.WeaponType-1];
							m_WeaponObjectSub.transform.localScale		=	DataTableList.WeaponTradeDetailTables.SubWeaponScaleTable[(int)m_Weapon.WeaponType-1];
							m_WeaponObjectSub.transform.localRotation	=	DataTableList.WeaponTradeDetailTables.SubWeaponRotationTable[(int)m_Weapon.WeaponType-1];

							break;
						}
					}
				}
			}, true, false, true );
		}
	}

	void LoadMaterials()
	{
		// When the counts differ, labels and icons keep whatever they showed before.
		if (m_WeaponsCost.Count != m_TradeMaterialInfos.Count)
			return;

		// Pairs each slot with its index so the matching material can be read from m_WeaponsCost.
		var infos = m_TradeMaterialInfos.Select((v,i) => new { v, i });
		
		foreach (var item in infos)
		{
			WeaponModel.Param cost = m_WeaponsCost[item.i];
			
			item.v.m_LabelName.text = cost.name;
			
			UI_WeaponEditListItem icon = item.v.m_Icon;
			if (icon != null)
			{
				icon.Open(cost, true);
				icon.SetEquiped(false);
				icon.LoadWeaponObject();
			}
		}
	}



	/// <summary>
	/// 開く ( 素材との交換の場合 )
	/// </summary>
	public void Open(WeaponModel.Param weaponPrize, List<WeaponModel.Param> weaponsCost)
	{
		// iTween MoveFrom animates from the given position to the current one. The info panel
		// rises from 420 units below and the weapon parent slides from 640 to the right, both over
		// 0.5 s with no delay.
		float time = 0.5f;
		float	move		=	0.0f;
		Vector3	startPos	=	m_PlaceInfo.transform.localPosition + Vector3.down * 420;
		iTween.MoveFrom( m_PlaceInfo.gameObject, iTween.Hash( "position", startPos, "time", time, "delay",move, "islocal", true ) );

		float wait		= 0.0f;
		Vector3 pos		= m_WeaponObjectParent.transform.localPosition + Vector3.right * 640;
		iTween.MoveFrom(m_WeaponObjectParent.gameObject, iTween.Hash("position", pos, "time", time, "delay", wait, "islocal", true));
		
		m_Weapon = weaponPrize;
		LoadWeaponObject();

		if (m_WeaponsCost == null )
		{
			m_WeaponsCost = new List<WeaponModel.Param>();
		}
		m_WeaponsCost.Clear ();
		m_WeaponsCost.AddRange (weaponsCost);

		LoadMaterials ();
	}

	/// <summary>
	/// 開く ( 交換チケットとの交換の場合 )
	/// </summary>
	public void Open(WeaponModel.Param weaponPrize)
	{
		float time = 0.5f;
		float	move		=	0.0f;
		Vector3	startPos	=	m_PlaceInfo.transform.localPosition + Vector3.down * 420;
		iTween.MoveFrom( m_PlaceInfo.gameObject, iTween.Hash( "position", startPos, "time", time, "delay",move, "islocal", true ) );
		
		float wait		= 0.0f;
		Vector3 pos		= m_WeaponObjectParent.transform.localPosition + Vector3.right * 640;
		iTween.MoveFrom(m_WeaponObjectParent.gameObject, iTween.Hash("position", pos, "time", time, "delay", wait, "islocal", true));
		
		m_Weapon = weaponPrize;
		LoadWeaponObject();
		
		// Materials are cleared, but LoadMaterials is not called, so the material slot widgets are
		// left as they were.
		if (m_WeaponsCost == null )
		{
			m_WeaponsCost = new List<WeaponModel.Param>();
		}
		m_WeaponsCost.Clear ();

		int needsNum	=  weaponPrize.GetRequiredNumForTicketTrade();
		int stockNum	= Singleton<GlobalDataManager>.I.m_Player.GetWeaponTicketNum();
		// The colour compares stock with need. For example, need 3 with stock 5 is ENOUGH, and
		// need 6 with stock 5 is NOT_ENOUGH.
		SetNeeds( needsNum, ( needsNum <= stockNum ) );
		SetStock( stockNum );
	}


	/// <summary>
	/// 手持ち数を設定 ( 交換チケットの場合 )
	/// </summary>
	void SetStock(int stock)
	{
		// The "N0" format adds group separators and no decimals; for example, 12345 becomes 12,345
		// under a culture that uses commas.
		m_labelStock.text	= stock.ToString("N0");
	}

	/// <summary>
	/// 必要数を設定 ( 交換チケットの場合 )
	/// </summary>
	void SetNeeds(int needs, bool enough)
	{
		// The "#" format writes nothing for 0, so a need of 0 shows an empty label.
		m_labelNeeds.text	= string.Format("{0:#}", needs);
		var colorType		= enough ? NeedsLabelColorType.ENOUGH : NeedsLabelColorType.NOT_ENOUGH;
		// The colour is left unchanged if the colour array has no entry at this index.
		if (!Util.Within(m_needsLabelColors, (int)colorType)) return;
		m_labelNeeds.color	= m_needsLabelColors[(int)colorType];
	}

	/// <summary>
	/// 武器の表示 ON/OFF
	/// </summary>
	public void SetWeaponRootActive( bool isActive )
	{
		if( m_WeaponObjectParent != null )
		{
			m_WeaponObjectParent.SetActive( isActive );
		}
	}

	void Update()
	{
		if( m_Weapon == null || m_WeaponObject == null )
		{
			return;
		}
		// Spins the parent 40 degrees per DeltaTime3D unit about its local Y axis, and only while
		// a main model exists.
		m_WeaponObjectParent.transform.Rotate( 0, 40f * Singleton<TimeManager>.I.DeltaTime3D, 0);
	}

	/// <summary>
	/// ボタンを押した時
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		// Buttons are matched by GameObject name, so these strings must equal the names used in
		// the prefab.
		switch(buttonObj.name)
		{
		case "Button OK Disable":
		case "Button OK":
			if(m_OnButton != null)m_OnButton(this, true);
			break;
		case "Button Back":
			if(m_OnButton != null)m_OnButton(this, false);
			break;
		}
	}
}
