/*
 * Trigger that gives a player riding a car a horizontal push direction and a strength read from
 * generate data.
 */
using UnityEngine;

public class CarRaceFlowDirection : PlacementObject
{
    private Vector3 m_ForceMoveDirection;
    /// <summary>
    /// Passed on as -1 unchanged when generate data gives no positive num.
    /// </summary>
    private float m_MoveMagnitude = -1.0f;

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        var placementObject = this.baseData as InGameManager.PlacementObject;

        if (placementObject == null ||
            placementObject.generateData == null)
            return;

        if(placementObject.generateData.num > 0)
        {
            // num is in hundredths: a num of 150 gives 1.5.
            m_MoveMagnitude = placementObject.generateData.num * 0.01f;
        }
    }

    protected override void Start()
    {
        base.Start();
        m_ForceMoveDirection = this.myTransform.forward;
        // The vertical part is dropped so the push stays horizontal. The direction is taken once
        // at Start, so later rotation of the object has no effect.
        m_ForceMoveDirection.y = 0.0f;
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);

        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            var player = collider.GetComponent<Player>();
            if (player == null)
                return;

            // Only players currently in the mountable car state are pushed.
            var parentState = player.StateContext.CurrentState as CharacterStateMountableCar;
            if (parentState == null)
                return;

            parentState.UpdateForceMoveDirection(m_ForceMoveDirection, m_MoveMagnitude);
        }
    }
}
