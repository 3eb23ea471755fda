/*
 * Drives a location dialog made of several view components. Open gives each view this controller
 * and the location, then calls its OnOpen. Close calls each view's OnClose before invoking the
 * close callback. On Awake it puts the UI main font on all child labels and fills each view's
 * fields marked with BindObjectAttribute by finding the named child path under that view.
 */
using System;
using System.Reflection;
using UnityEngine;

public class UI_LocationDialogController : MonoBehaviour
{
	[SerializeField]
	private UI_LocationDialogViewBase[] m_Views;

	private Action m_OnClose;


	/// <summary>
	/// 開く
	/// </summary>
	public virtual void Open(LocationModel.Param location, Action onClose)
	{
		m_OnClose = onClose;

		for (int index = 0, size = m_Views.Length; index < size; ++index)
		{
			m_Views[index].SetController(this);
			m_Views[index].SetLocationModel(location);
			m_Views[index].OnOpen();
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public virtual void Close()
	{
		for (int index = 0, size = m_Views.Length; index < size; ++index)
		{
			m_Views[index].OnClose();
		}

		Util.SafeInvoke(m_OnClose);
	}

	/// <summary>
	/// ロード時
	/// </summary>
	protected virtual void Awake()
	{
		BindFont();
		BindObjects();
	}

	////////////////////////////////////////////////////////////////////////////
	// Freetypeのフォント設定
	////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// フォントの設定
	/// </summary>
	private void BindFont()
	{
		if (!Singleton<UIManager>.IsValid())
		{
			return;
		}

		UIFont fontObject = Singleton<UIManager>.I.UIMainFont;

		// 何かしらの方法で処理の切替を行う。
		// 今回はシーン毎に定義のほうが適切と判断
		UILabel[] labelArray = gameObject.GetComponentsInChildren<UILabel>(true);
		for (int counter = 0, size = labelArray.Length; counter < size; ++counter)
		{
			labelArray[counter].bitmapFont = fontObject;
		}
	}

	////////////////////////////////////////////////////////////////////////////
	// バインド系
	////////////////////////////////////////////////////////////////////////////


	/// <summary>
	/// Viewへのバインド
	/// </summary>
	private void BindObjects()
	{
		Type				t_Type		= typeof(Component);
		Type				k_Type		= typeof(UI_LocationDialogViewBase.BindObjectAttribute);
		BindingFlags		m_Flags		= BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		for (int index = 0, size = m_Views.Length; index < size; ++index)
		{
			UI_LocationDialogViewBase tView = m_Views[index];

			// Takes public and non-public instance fields of the view's runtime type. GetFields
			// does not return private fields declared on base classes.
			FieldInfo[] fields = tView.GetType().GetFields(m_Flags);
			for (int column = 0, total = fields.Length; column < total; ++column)
			{
				UnityEngine.Object			findObject	= null;
				FieldInfo					m_Field		= fields[column];

				if (m_Field == null || !Attribute.IsDefined(m_Field, k_Type, true))
				{ 
					continue; 
				}

				UI_LocationDialogViewBase.BindObjectAttribute	k_Attr		= (UI_LocationDialogViewBase.BindObjectAttribute)Attribute.GetCustomAttribute(m_Field, k_Type);
				// The path is relative to the view's transform; a missing path leaves the field
				// unchanged.
				Transform							t_Found		= tView.transform.Find(k_Attr.GetPath());

				if (t_Found == null) { continue; }

				findObject = t_Found.gameObject;
				// A Component-typed field gets that component from the found object, and any other
				// field gets the GameObject. For example, a UITexture field receives the UITexture
				// on that child, or null if it has none.
				if (m_Field.FieldType.IsSubclassOf(t_Type))
				{
					findObject = t_Found.gameObject.GetComponent(m_Field.FieldType);
				}
				m_Field.SetValue(tView, findObject);
			}
		}
	}
}
