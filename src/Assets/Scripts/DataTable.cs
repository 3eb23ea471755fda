using UnityEngine;
using System;

/// <summary>
/// データテーブル一覧のクラスです。
/// </summary>

public class DataTableList : System.Object
{
	
	#region データテーブル：カットイン演出

	// カットイン表示　背景色
	public static readonly Color[] SkillCutInBgColor =
	{
		Color.white,
		Color.red,
		Color.yellow,
		Color.blue,
		Color.green,
		new Color(255f / 255f, 0.5f, 0f / 255f, 255f / 255f),
		new Color(132f / 255f, 0f / 255f, 231f / 255f, 255f / 255f),
		new Color(255f / 255f, 60f / 255f, 255f / 255f, 255f / 255f),
		new Color(0f / 255f, 255f, 213f / 255f, 255f / 255f),
		new Color(0.44f, 0.76f, 0f / 255f, 255f / 255f),
		new Color(255f / 255f, 0f / 255f, 0.21f, 255f / 255f),
		new Color(102f / 255f, 0f / 255f, 255f / 255f, 255f / 255f),
	};

	#endregion
	
	#region データテーブル：GachaChara
	/// <summary>
	/// Gacha camera offset per character index, read together with GachaResultCharaScaleTable at
	/// the same index. Both arrays hold 11 entries. Entry 7 is the one that differs in both, at (0,
	/// 60, -180) here and 425 there. Keep the two lengths and orders in step.
	/// </summary>
	public static readonly Vector3[] GachaCharaCameraPosTable =
	{
		// 썬더글로리
		new Vector3(0f, 45, -140),

		// 라우나이어
		new Vector3(0f, 45, -140),

		// 카운트
		new Vector3(0f, 45, -140),

		// 엠젠
		new Vector3(0f, 45, -140),

		// 벳시
		new Vector3(0f, 45, -140),

		// 라파엘라
		new Vector3(0f, 45, -140),

		// 버타
		new Vector3(0f, 45, -140),
		
		// 타입2 : 논타이트
		new Vector3(0f, 60, -180),

		new Vector3(0f, 45, -140),
		// 엠젠
		new Vector3(0f, 45, -140),
		// 벳시
		new Vector3(0f, 45, -140),
	};

	/// <summary>
	/// Result-screen scale per character index, parallel to GachaCharaCameraPosTable. Entry 7 at
	/// 425 is about 0.66 of the common 640. It pairs with the farther camera at z -180 in the other
	/// table.
	/// </summary>
	public static readonly float[] GachaResultCharaScaleTable =
	{
		// 썬더글로리				타입 1
		640,				

		// 라우나이어				타입 1	
		640,

		// 카운트					타입 1
		640,

		// 엠젠						타입 1	
		640,

		// 벳시					타입 1
		640,

		// 라파엘라				타입 1	
		640,
		
		// 버타					타입 2
		640,
		
		// 타입2 : 논타이트		타입 2
		425,

		640,

		// 엠젠					타입 1
		640,
	// 벳시					타입 1
		640,
	};
	
	#endregion

	#region データテーブル：Customize

	#region データテーブル：CommonWeapon

	/// <summary>
	/// Every array in this class and the classes below has 11 entries and uses one shared weapon
	/// index. Position, scale and rotation at the same index describe one weapon, so insert or
	/// remove entries in all arrays at once. An index outside 0 to 10 throws
	/// IndexOutOfRangeException. The arrays are static readonly, but only the reference is fixed.
	/// Assigning an element changes the value for every screen that reads it.
	/// </summary>
	public class CommonWeaponDataTables : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(-160, -40, 0),		// 샤블롱
			new Vector3(0, 120, 0),			// 싱귤러 핸드
			new Vector3(-60, 20, 0),		// 듀얼 핸드	
			new Vector3(-220, -20, 0),		// 핸드 캐논		
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-140, 220, -40),	// 그레이드 브레이드
			new Vector3(-200, 20, 0),		// 식스 카논	
			new Vector3(0, 0, 0),
			new Vector3(-160, -40, 0),		// 클릭 건
			new Vector3(-80, 10, 0),		// 데빌 게이즈	
		};
		
		/// <summary>
		/// Scales here are mostly twice the detail-screen values, for example 800 against 400 and
		/// 880 against 440. This matches the x offsets in WeaponPositionTable, which are also
		/// doubled, such as -160 against -80.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(800, 800, 800),		// 샤블롱
			new Vector3(1500, 1500, 1500),	// 싱귤러 핸드
			new Vector3(500, 500, 500),		// 듀얼 핸드
			new Vector3(500, 500, 500),		// 핸드 캐논
			new Vector3(880, 880, 880),
			new Vector3(800, 800, 800),
			new Vector3(1000, 1000, 1000),	// 그레이드 브레이드
			new Vector3(500, 500, 500),		// 식스 카논
			new Vector3(1000, 1000, 1000),
			new Vector3(500, 500, 500),		// 클릭 건
			new Vector3(600, 600, 600),	// 데빌 게이즈
		};
		
		/// <summary>
		/// The right-hand factor acts on a vector first. For entry 0, the model is turned 60
		/// degrees about the up axis, then -90 degrees about the right axis. Quaternion products do
		/// not commute, so swapping the factors gives a different pose. AngleAxis takes degrees,
		/// not radians.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-50, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 카논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			
			Quaternion.AngleAxis(-90, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
		};
	}
	
	#endregion
	
	#region データテーブル：WeaponDetail

	/// <summary>
	/// This class copies only the weapon layout, not the other screens' values. Editing an entry
	/// here leaves the same index in every other class unchanged.
	/// </summary>
	public class WeaponDetailDataTable : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(-80, -40, 0),		// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(-30, 20, 0),		// 듀얼 핸드	
			new Vector3(-110, -20, 0),		// 핸드 캐논		
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-70, 140, -20),	// 그레이드 브레이드
			new Vector3(-100, 20, 0),		// 식스 카논	
			new Vector3(0, 100, 0),
			new Vector3(-90, -20, 0),		// 클릭 건
			new Vector3(-40, 10, 0),		// 데빌 게이즈	
		};
		
		/// <summary>
		/// Entry 8 is 600 here, where most other detail classes use 500.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(400, 400, 400),		// 샤블롱
			new Vector3(800, 800, 800),		// 싱귤러 핸드
			new Vector3(250, 250, 250),		// 듀얼 핸드
			new Vector3(250, 250, 250),		// 핸드 캐논
			new Vector3(440, 440, 440),
			new Vector3(400, 400, 400),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(250, 250, 250),		// 식스 카논
			new Vector3(600, 600, 600),
			new Vector3(150, 150, 150),		// 클릭 건
			new Vector3(300, 300, 300),	// 데빌 게이즈
		};
		
		/// <summary>
		/// Entry 1 turns -90 degrees about up here, while CommonWeaponDataTables uses -50. Entry 8
		/// is the identity, while several other screens use -90 degrees about up alone.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-90, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 카논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
		};

		//SubWeapon
		public static readonly Vector3[] SubWeaponPositionTable =
		{
			new Vector3(0, 0, 0),			// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(0, 0, 0),			// 듀얼 핸드
			new Vector3(0, 0, 0),			// 핸드 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(70, 140, 20),	// 그레이드 브레이드
			new Vector3(0, 0, 0),			// 식스 카논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),			// 클릭 건
			new Vector3(0, 0, 0),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Entries other than 6 use unit scale, zero position and identity rotation. A sub-weapon
		/// drawn with them stays untouched. Entry 6 matches WeaponScaleTable[6] at 500, so both
		/// parts come out the same size.
		/// </summary>
		public static readonly Vector3[] SubWeaponScaleTable =
		{
			new Vector3(1, 1, 1),		// 샤블롱
			new Vector3(1, 1, 1),		// 싱귤러 핸드
			new Vector3(1, 1, 1),		// 듀얼 핸드
			new Vector3(1, 1, 1),		// 핸드 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(1, 1, 1),		// 식스 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),		// 클릭 건
			new Vector3(1, 1, 1),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 holds a real sub-weapon pose. It uses the same -90 degree turn about right
		/// as WeaponRotationTable[6], but 42 degrees about up instead of -42. The two parts
		/// therefore mirror each other. All other entries multiply two zero-angle rotations, which
		/// yields identity.
		/// </summary>
		public static readonly Quaternion[] SubWeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up),
			// 식스 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up)
		};
	}

	#endregion
	
	#region データテーブル：WeaponCustomDetail

	/// <summary>
	/// The values nearly match WeaponEnhanceDetailTables and WeaponSlotOpenDetailTables but not
	/// entirely. Entry 9 sits at y -100 here, -80 and -20 there. Check every class before assuming
	/// two screens share a pose.
	/// </summary>
	public class WeaponCustomDetailTables : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(-80, -40, 0),		// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(-30, 20, 0),		// 듀얼 핸드	
			new Vector3(-110, -20, 0),		// 핸드 캐논		
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-70, 120, -20),	// 그레이드 브레이드
			new Vector3(-110, -50, 0),		// 식스 카논	
			new Vector3(0, 0, 0),
			new Vector3(-90, -100, 0),		// 클릭 건
			new Vector3(-40, 10, 0),		// 데빌 게이즈	
		};
		
		/// <summary>
		/// Entry 8 is 500 here, while WeaponDetailDataTable uses 600 at the same index.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(400, 400, 400),		// 샤블롱
			new Vector3(800, 800, 800),		// 싱귤러 핸드
			new Vector3(250, 250, 250),		// 듀얼 핸드
			new Vector3(250, 250, 250),		// 핸드 캐논
			new Vector3(440, 440, 440),
			new Vector3(400, 400, 400),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(250, 250, 250),		// 식스 카논
			new Vector3(500, 500, 500),
			new Vector3(150, 150, 150),		// 클릭 건
			new Vector3(300, 300, 300),	// 데빌 게이즈
		};
		
		/// <summary>
		/// Entry 7 turns 50 degrees about up. WeaponDetailDataTable and CommonWeaponDataTables use
		/// 40 for the same index.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-90, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 카논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
		};

		//SubWeapon
		public static readonly Vector3[] SubWeaponPositionTable =
		{
			new Vector3(0, 0, 0),			// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(0, 0, 0),			// 듀얼 핸드
			new Vector3(0, 0, 0),			// 핸드 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(70, 120, 20),	// 그레이드 브레이드
			new Vector3(0, 0, 0),			// 식스 카논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),			// 클릭 건
			new Vector3(0, 0, 0),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from unit scale.
		/// </summary>
		public static readonly Vector3[] SubWeaponScaleTable =
		{
			new Vector3(1, 1, 1),		// 샤블롱
			new Vector3(1, 1, 1),		// 싱귤러 핸드
			new Vector3(1, 1, 1),		// 듀얼 핸드
			new Vector3(1, 1, 1),		// 핸드 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(1, 1, 1),		// 식스 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),		// 클릭 건
			new Vector3(1, 1, 1),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Same layout as the other sub-weapon rotation tables. Only entry 6 is not the identity.
		/// </summary>
		public static readonly Quaternion[] SubWeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up),
			// 식스 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up)
		};
	}

	#endregion
	
	#region データテーブル：WeaponEnhanceDetail

	/// <summary>
	/// Entries 9 and 10 differ from the custom-detail layout: (-90, -80, 0) and (-40, -40, 0)
	/// against (-90, -100, 0) and (-40, 10, 0).
	/// </summary>
	public class WeaponEnhanceDetailTables : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(-80, -40, 0),		// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(-30, 20, 0),		// 듀얼 핸드	
			new Vector3(-110, -20, 0),		// 핸드 캐논		
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-70, 120, -20),	// 그레이드 브레이드
			new Vector3(-110, -50, 0),		// 식스 카논	
			new Vector3(0, 0, 0),
			new Vector3(-90, -80, 0),		// 클릭 건
			new Vector3(-40, -40, 0),		// 데빌 게이즈	
		};
		
		/// <summary>
		/// Same scales as WeaponCustomDetailTables.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(400, 400, 400),		// 샤블롱
			new Vector3(800, 800, 800),		// 싱귤러 핸드
			new Vector3(250, 250, 250),		// 듀얼 핸드
			new Vector3(250, 250, 250),		// 핸드 캐논
			new Vector3(440, 440, 440),
			new Vector3(400, 400, 400),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(250, 250, 250),		// 식스 카논
			new Vector3(500, 500, 500),
			new Vector3(150, 150, 150),		// 클릭 건
			new Vector3(300, 300, 300),	// 데빌 게이즈
		};
		
		/// <summary>
		/// Same rotations as WeaponCustomDetailTables, entry for entry.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-90, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 카논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
		};

		//SubWeapon
		public static readonly Vector3[] SubWeaponPositionTable =
		{
			new Vector3(0, 0, 0),			// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(0, 0, 0),			// 듀얼 핸드
			new Vector3(0, 0, 0),			// 핸드 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(70, 120, 20),	// 그레이드 브레이드
			new Vector3(0, 0, 0),			// 식스 카논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),			// 클릭 건
			new Vector3(0, 0, 0),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from unit scale.
		/// </summary>
		public static readonly Vector3[] SubWeaponScaleTable =
		{
			new Vector3(1, 1, 1),		// 샤블롱
			new Vector3(1, 1, 1),		// 싱귤러 핸드
			new Vector3(1, 1, 1),		// 듀얼 핸드
			new Vector3(1, 1, 1),		// 핸드 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(1, 1, 1),		// 식스 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),		// 클릭 건
			new Vector3(1, 1, 1),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from the identity.
		/// </summary>
		public static readonly Quaternion[] SubWeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up),
			// 식스 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up)
		};
	}

	#endregion
	
	#region データテーブル：WeaponSlotOpenDetail

	/// <summary>
	/// Same shape as the other detail tables. Entry 9 position is (-90, -20, 0) here.
	/// </summary>
	public class WeaponSlotOpenDetailTables : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(-80, -40, 0),		// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(-30, 20, 0),		// 듀얼 핸드	
			new Vector3(-110, -20, 0),		// 핸드 캐논		
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-70, 120, -20),	// 그레이드 브레이드
			new Vector3(-110, -50, 0),		// 식스 카논	
			new Vector3(0, 0, 0),
			new Vector3(-90, -20, 0),		// 클릭 건
			new Vector3(-40, 10, 0),		// 데빌 게이즈	
		};
		
		/// <summary>
		/// Same scales as WeaponCustomDetailTables.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(400, 400, 400),		// 샤블롱
			new Vector3(800, 800, 800),		// 싱귤러 핸드
			new Vector3(250, 250, 250),		// 듀얼 핸드
			new Vector3(250, 250, 250),		// 핸드 캐논
			new Vector3(440, 440, 440),
			new Vector3(400, 400, 400),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(250, 250, 250),		// 식스 카논
			new Vector3(500, 500, 500),
			new Vector3(150, 150, 150),		// 클릭 건
			new Vector3(300, 300, 300),	// 데빌 게이즈
		};
		
		/// <summary>
		/// Same rotations as WeaponCustomDetailTables.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-90, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 카논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
		};

		//SubWeapon
		public static readonly Vector3[] SubWeaponPositionTable =
		{
			new Vector3(0, 0, 0),			// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(0, 0, 0),			// 듀얼 핸드
			new Vector3(0, 0, 0),			// 핸드 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(70, 120, 20),	// 그레이드 브레이드
			new Vector3(0, 0, 0),			// 식스 카논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),			// 클릭 건
			new Vector3(0, 0, 0),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from unit scale.
		/// </summary>
		public static readonly Vector3[] SubWeaponScaleTable =
		{
			new Vector3(1, 1, 1),		// 샤블롱
			new Vector3(1, 1, 1),		// 싱귤러 핸드
			new Vector3(1, 1, 1),		// 듀얼 핸드
			new Vector3(1, 1, 1),		// 핸드 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(1, 1, 1),		// 식스 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),		// 클릭 건
			new Vector3(1, 1, 1),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from the identity.
		/// </summary>
		public static readonly Quaternion[] SubWeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up),
			// 식스 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up)
		};
	}

	#endregion
	
	#region データテーブル：WeaponEdit

	/// <summary>
	/// Entries 1, 6 and 8 sit higher than on the detail screens: y 120, 220 and 150. The sub-weapon
	/// position at entry 6 follows with y 220.
	/// </summary>
	public class WeaponEditTables : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(-80, -40, 0),		// 샤블롱
			new Vector3(0, 120, 0),		// 싱귤러 핸드
			new Vector3(-30, 20, 0),		// 듀얼 핸드	
			new Vector3(-110, -20, 0),		// 핸드 캐논		
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-70, 220, -20),	// 그레이드 브레이드
			new Vector3(-100, 20, 0),		// 식스 카논	
			new Vector3(0, 150, 0),
			new Vector3(-90, -20, 0),		// 클릭 건
			new Vector3(-40, 10, 0),		// 데빌 게이즈	
		};
		
		/// <summary>
		/// Entry 1 is 750 here, against 800 on the detail screens.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(400, 400, 400),		// 샤블롱
			new Vector3(750, 750, 750),		// 싱귤러 핸드
			new Vector3(250, 250, 250),		// 듀얼 핸드
			new Vector3(250, 250, 250),		// 핸드 캐논
			new Vector3(440, 440, 440),
			new Vector3(400, 400, 400),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(250, 250, 250),		// 식스 카논
			new Vector3(500, 500, 500),
			new Vector3(150, 150, 150),		// 클릭 건
			new Vector3(300, 300, 300),	// 데빌 게이즈
		};
		
		/// <summary>
		/// Rotations match CommonWeaponDataTables entry for entry.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-50, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 카논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
		};

		//SubWeapon
		public static readonly Vector3[] SubWeaponPositionTable =
		{
			new Vector3(0, 0, 0),			// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(0, 0, 0),			// 듀얼 핸드
			new Vector3(0, 0, 0),			// 핸드 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(70, 220, 20),		// 그레이드 브레이드
			new Vector3(0, 0, 0),			// 식스 카논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),			// 클릭 건
			new Vector3(0, 0, 0),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from unit scale.
		/// </summary>
		public static readonly Vector3[] SubWeaponScaleTable =
		{
			new Vector3(1, 1, 1),		// 샤블롱
			new Vector3(1, 1, 1),		// 싱귤러 핸드
			new Vector3(1, 1, 1),		// 듀얼 핸드
			new Vector3(1, 1, 1),		// 핸드 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(1, 1, 1),		// 식스 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),		// 클릭 건
			new Vector3(1, 1, 1),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from the identity.
		/// </summary>
		public static readonly Quaternion[] SubWeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up),
			// 식스 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up)
		};
	}

	#endregion
	
	#region データテーブル：WeaponShop

	/// <summary>
	/// The values here are in units near 1, not the hundreds used by the other classes. Positions
	/// such as -0.115 and scales such as 0.3 cannot be copied to or from the other tables without
	/// rescaling.
	/// </summary>
	public class WeaponShopTables : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(0, 0, 0),			// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(0, 0, 0),			// 듀얼 핸드
			new Vector3(0, 0, 0),			// 핸드 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-0.115f, 0.3f, -0.03f),	// 그레이드 브레이드
			new Vector3(0, 0, 0),			// 식스 카논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),			// 클릭 건
			new Vector3(-0.1f, 0, 0),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entries 9 and 10 shrink, to 0.3 and 0.6. All other weapons keep their model scale.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(1, 1, 1),			// 샤블롱
			new Vector3(1, 1, 1),			// 싱귤러 핸드
			new Vector3(1, 1, 1),			// 듀얼 핸드
			new Vector3(1, 1, 1),			// 핸드 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),			// 그레이드 브레이드
			new Vector3(1, 1, 1),			// 식스 카논
			new Vector3(1, 1, 1),
			new Vector3(0.3f, 0.3f, 0.3f),		// 클릭 건
			new Vector3(0.6f, 0.6f, 0.6f),	// 데빌 게이즈
		};
		
		/// <summary>
		/// Unlike the other classes, most entries are the plain identity. Only entry 6 carries the
		/// paired -90 and -42 degree turn.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.identity,
			// 싱귤러 핸드
			Quaternion.identity,
			// 듀얼 핸드
			Quaternion.identity,
			// 핸드 캐논
			Quaternion.identity,
			Quaternion.identity,
			Quaternion.identity,
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 캐논
			Quaternion.identity,
			Quaternion.identity,
			// 클릭 건
			Quaternion.identity,
			// 데빌 게이즈
			Quaternion.identity,
		};

		//SubWeapon
		public static readonly Vector3[] SubWeaponPositionTable =
		{
			new Vector3(0, 0, 0),			// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(0, 0, 0),			// 듀얼 핸드
			new Vector3(0, 0, 0),			// 핸드 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(0.115f, 0.3f, 0.03f),	// 그레이드 브레이드
			new Vector3(0, 0, 0),			// 식스 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),			// 클릭 건
			new Vector3(0, 0, 0),		// 데빌 게이즈
		};
		
		/// <summary>
		/// All entries use unit scale, including entry 6. The other classes set entry 6 to 500.
		/// </summary>
		public static readonly Vector3[] SubWeaponScaleTable =
		{
			new Vector3(1, 1, 1),		// 샤블롱
			new Vector3(1, 1, 1),		// 싱귤러 핸드
			new Vector3(1, 1, 1),		// 듀얼 핸드
			new Vector3(1, 1, 1),		// 핸드 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),		// 그레이드 브레이드
			new Vector3(1, 1, 1),		// 식스 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),		// 클릭 건
			new Vector3(1, 1, 1),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Entry 6 mirrors WeaponRotationTable[6] with 42 degrees about up. All other entries stay
		/// identity.
		/// </summary>
		public static readonly Quaternion[] SubWeaponRotationTable =
		{
			// 샤블롱
			Quaternion.identity,
			// 싱귤러 핸드
			Quaternion.identity,
			// 듀얼 핸드
			Quaternion.identity,
			// 핸드 캐논
			Quaternion.identity,
			Quaternion.identity,
			Quaternion.identity,
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up),
			// 식스 캐논
			Quaternion.identity,
			Quaternion.identity,
			// 클릭 건
			Quaternion.identity,
			// 데빌 게이즈
			Quaternion.identity,
		};
	}

	#endregion
	
	#region データテーブル：WeaponTradeDetail

	/// <summary>
	/// Entry 1 position (0, 120, 0) and scale 750 match WeaponEditTables. The other entries follow
	/// the detail-screen layout.
	/// </summary>
	public class WeaponTradeDetailTables : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(-80, -40, 0),		// 샤블롱
			new Vector3(0, 120, 0),			// 싱귤러 핸드
			new Vector3(-30, 20, 0),		// 듀얼 핸드	
			new Vector3(-110, -20, 0),		// 핸드 캐논		
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-70, 120, -20),	// 그레이드 브레이드
			new Vector3(-110, -50, 0),		// 식스 카논	
			new Vector3(0, 0, 0),
			new Vector3(-90, -70, 0),		// 클릭 건
			new Vector3(-40, 10, 0),		// 데빌 게이즈	
		};
		
		/// <summary>
		/// Same scales as WeaponEditTables.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(400, 400, 400),		// 샤블롱
			new Vector3(750, 750, 750),		// 싱귤러 핸드
			new Vector3(250, 250, 250),		// 듀얼 핸드
			new Vector3(250, 250, 250),		// 핸드 캐논
			new Vector3(440, 440, 440),
			new Vector3(400, 400, 400),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(250, 250, 250),		// 식스 카논
			new Vector3(500, 500, 500),
			new Vector3(150, 150, 150),		// 클릭 건
			new Vector3(300, 300, 300),	// 데빌 게이즈
		};
		
		/// <summary>
		/// Entry 8 is the identity here. Entries 7 and 9 turn 50 degrees about up.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-50, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 카논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
		};

		//SubWeapon
		public static readonly Vector3[] SubWeaponPositionTable =
		{
			new Vector3(0, 0, 0),			// 샤블롱
			new Vector3(0, 0, 0),			// 싱귤러 핸드
			new Vector3(0, 0, 0),			// 듀얼 핸드
			new Vector3(0, 0, 0),			// 핸드 캐논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(70, 120, 20),	// 그레이드 브레이드
			new Vector3(0, 0, 0),			// 식스 카논
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),			// 클릭 건
			new Vector3(0, 0, 0),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from unit scale.
		/// </summary>
		public static readonly Vector3[] SubWeaponScaleTable =
		{
			new Vector3(1, 1, 1),		// 샤블롱
			new Vector3(1, 1, 1),		// 싱귤러 핸드
			new Vector3(1, 1, 1),		// 듀얼 핸드
			new Vector3(1, 1, 1),		// 핸드 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(1, 1, 1),		// 식스 캐논
			new Vector3(1, 1, 1),
			new Vector3(1, 1, 1),		// 클릭 건
			new Vector3(1, 1, 1),		// 데빌 게이즈
		};
		
		/// <summary>
		/// Only entry 6 differs from the identity.
		/// </summary>
		public static readonly Quaternion[] SubWeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up),
			// 식스 캐논
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(0, Vector3.right) * Quaternion.AngleAxis(0, Vector3.up)
		};
	}

	#endregion
	
	#region データテーブル：WeaponEnhance

	/// <summary>
	/// Several x offsets are half the edit-screen values, for example -70 to -35 and -30 to -15.
	/// The y values stay the same.
	/// </summary>
	public class WeaponEnhanceTables : System.Object
	{
		//Weapon
		public static readonly Vector3[] WeaponPositionTable =
		{
			new Vector3(-40, 0, 0),			// 샤블롱
			new Vector3(0, 120, 0),			// 싱귤러 핸드
			new Vector3(-15, 20, 0),			// 듀얼 핸드	
			new Vector3(-50, -20, 0),		// 핸드 캐논		
			new Vector3(0, 0, 0),
			new Vector3(0, 0, 0),
			new Vector3(-35, 220, -20),	// 그레이드 브레이드
			new Vector3(-25, 20, 0),		// 식스 카논	
			new Vector3(0, 150, 0),
			new Vector3(-20, -20, 0),		// 클릭 건
			new Vector3(-20, 10, 0),		// 데빌 게이즈	
		};
		
		/// <summary>
		/// Same scales as WeaponEditTables.
		/// </summary>
		public static readonly Vector3[] WeaponScaleTable =
		{
			new Vector3(400, 400, 400),		// 샤블롱
			new Vector3(750, 750, 750),		// 싱귤러 핸드
			new Vector3(250, 250, 250),		// 듀얼 핸드
			new Vector3(250, 250, 250),		// 핸드 캐논
			new Vector3(440, 440, 440),
			new Vector3(400, 400, 400),
			new Vector3(500, 500, 500),		// 그레이드 브레이드
			new Vector3(250, 250, 250),		// 식스 카논
			new Vector3(500, 500, 500),
			new Vector3(150, 150, 150),		// 클릭 건
			new Vector3(300, 300, 300),	// 데빌 게이즈
		};
		
		/// <summary>
		/// Rotations match WeaponEditTables entry for entry.
		/// </summary>
		public static readonly Quaternion[] WeaponRotationTable =
		{
			// 샤블롱
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 싱귤러 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-50, Vector3.up),
			// 듀얼 핸드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up),
			// 핸드 캐논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(50, Vector3.up),
			Quaternion.AngleAxis(90, Vector3.right) * Quaternion.AngleAxis(120, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 그레이저 브레이드
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(-42, Vector3.up),
			// 식스 카논
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			Quaternion.AngleAxis(-90, Vector3.up),
			// 클릭 건
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
			// 데빌 게이즈
			Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(40, Vector3.up),
		};

		//SubWeapon
		public static readonly Vector3 DoubleSwordSubWeaponPositionTable = new Vector3(35, 220, 10);
		/// <summary>
		/// Matches WeaponScaleTable[6] at 500. This is the size the other classes give the
		/// sub-weapon at entry 6.
		/// </summary>
		public static readonly Vector3 DoubleSwordSubWeaponScaleTable = new Vector3(500, 500, 500);
		/// <summary>
		/// Unlike the other classes, this class holds a single sub-weapon value and not an 11-entry
		/// table. The rotation equals the entry 6 sub-weapon rotation used elsewhere: -90 degrees
		/// about right after 42 degrees about up.
		/// </summary>
		public static readonly Quaternion DoubleSwordSubWeaponRotationTable = Quaternion.AngleAxis(-90, Vector3.right) * Quaternion.AngleAxis(42, Vector3.up);
	}

	#endregion
	
	#endregion
}
