/*
 * Rotating object that carries other placements with it. A targets entry in the variable string,
 * such as targets|3_7_12, lists placement ids. Start parents each placement it finds to this
 * transform so the tween turns it too, and if the object is already rotated, swings that placement
 * around this position by the current yaw.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotatingObjectMultiple : RotatingObject
{
	private List<int> m_TargetIds = new List<int> ();

	protected override void ImportVariable(string key, string val)
	{
		base.ImportVariable(key, val);

		switch (key) {
			// 対象を指定する
			case "targets":
				string[] placements = val.Split ('_');
				foreach (string placement in placements) {
					m_TargetIds.Add(int.Parse(placement));	
				}
				break;
		}
	}

	protected override void Start()
	{
		base.Start();

		// 対象物を設定する
		for (int i = 0; i < m_TargetIds.Count; i++)
		{
			int ID = m_TargetIds[i];
			PlacementObject placement = Singleton<StageManager>.I.GetPlacementObject(ID);
			if (placement != null){
				placement.myTransform.SetParent(this.myTransform);
				// 現在が回転済み状態であった場合
				if ( RotatingObjectData.isRotate ) { 
					placement.myTransform.RotateAround( 
						myTransform.position , 
						Vector3.up, 
						myTransform.eulerAngles.y );
				}
			}
		}
	}
}
