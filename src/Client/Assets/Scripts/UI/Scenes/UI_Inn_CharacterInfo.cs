/*
 * Holds one character slot on the inn screen: the Player, its parent object, model path, unit
 * parameters and a placement index into CharaStandPosTable. A slot counts as valid only once
 * m_Unit is set.
 */
using System;
using UnityEngine;

public partial class UI_Inn : UIController
{
	/// <summary>
	/// 宿屋に立たせるキャラクター1人分の情報
	/// </summary>
	[Serializable]
	public class CharacterInfo
	{
		// 立ち位置 (m_PlacementIndex 番目)
		public static Vector3[] CharaStandPosTable = new[]
		{
			new Vector3(0f, 0f, -10f),
			new Vector3(-4f, 0f, -14f),
			new Vector3(4f, 0f, -14f),
			new Vector3(-8f, 0f, -18f),
			new Vector3(8f, 0f, -18f),
		};
		// TOPへ入ってくる/出ていく位置
		public static Vector3 PosTopCharaIn		= new Vector3(-20f, 0f, -10f);
		public static Vector3 PosTopCharaOut	= new Vector3(20f, 0f, -10f);

		public Player			m_Character;
		public GameObject		m_CharacterParent;
		public string			m_ModelPath		= string.Empty;
		public UnitModel.Param	m_Unit;
		/// <summary>
		/// Indexes CharaStandPosTable, so values 0 through 4 fit its five entries; 0 is the front
		/// centre at z = -10.
		/// </summary>
		public int				m_PlacementIndex;

		// 武器の付け替えなどでモーションの作り直しが必要
		[HideInInspector]
		public bool				isMotionChanged;

		public bool IsValid()
		{
			// Only m_Unit is checked, so a slot that has a Player or model path but no unit
			// parameters still reports invalid.
			return null != m_Unit;
		}
	}
}
