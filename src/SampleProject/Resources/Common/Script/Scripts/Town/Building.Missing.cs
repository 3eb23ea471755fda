using UnityEngine;

public partial class Building
{
	[SerializeField]
	protected GameObject buttonObject = null;	// 建物のボタン
	[SerializeField]
	protected GameObject arrowObject = null;	// 建物の矢印

	public GameObject ButtonObject {
		get{ return this.buttonObject; }
	}
	public GameObject ArrowObject {
		get{ return this.arrowObject; }
	}
}
