/*
 * Base class for views inside a location dialog. The controller injects itself and the location
 * before calling OnOpen, subclasses override OnOpen and OnClose, and Close asks the controller to
 * close every view.
 */
using System;
using UnityEngine;

/// <summary>
/// LocationDialog上で作成する汎用的なView
/// </summary>
public abstract class UI_LocationDialogViewBase : MonoBehaviour
{
	/// <summary>
	/// バインド対象のパスを指定する属性
	/// </summary>
	[System.AttributeUsageAttribute(AttributeTargets.Field)]
	public class BindObjectAttribute : System.Attribute
	{
		private string m_Path;
		/// <summary>
		/// The path is a child path under the view's transform, resolved in the controller's Awake.
		/// </summary>
		public BindObjectAttribute(string path)
		{
			m_Path			= path;
		}

		public string GetPath()
		{
			return m_Path;
		}
	}

	private UI_LocationDialogController					m_Controller;

	protected LocationModel.Param						m_Location;


	/// <summary>
	/// 親の設定
	/// </summary>
	public void SetController(UI_LocationDialogController controller)
	{
		m_Controller = controller;
	}

	/// <summary>
	/// ロケーション情報の紐づけ
	/// </summary>
	public void SetLocationModel(LocationModel.Param location)
	{
		m_Location = location;
	}

	//Open時の処理
	public virtual void OnOpen()
	{

	}

	//Close時の処理
	public virtual void OnClose()
	{

	}

	/// <summary>
	/// 閉じる
	/// </summary>
	protected virtual void Close()
	{
		m_Controller.Close();
	}
}
