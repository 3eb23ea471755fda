/*
 * Marks a stop for a moving floor. It is hidden at zero scale and height 0 on start.
 */
using UnityEngine;

public class MoveFloorTarget : PlacementObject {

	private float m_WaitTime = -1f;

	public float WaitTime {
		get {
			return m_WaitTime;
		}
	}

	protected override void Start() {
		base.Start();

		myTransform.localScale = Vector3.zero;
		myTransform.localPosition = new Vector3(myTransform.localPosition.x, 0, myTransform.localPosition.z);
	}

	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

		InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;

		if ( po.generateData == null )
		{
			return;
		}

		// atk holds the wait in milliseconds, so 1500 gives 1.5 seconds; the default of -1
		// disables ride-off in EnableRideOffPoint.
		m_WaitTime = po.generateData.atk / 1000f;
	}

	public bool EnableRideOffPoint() {
		return (m_WaitTime > 0.01f);
	}
}
