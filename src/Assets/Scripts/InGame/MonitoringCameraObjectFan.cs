/*
 * Sweeps the monitoring camera back and forth around its up axis while it is monitoring. Start
 * turns the rest rotation by half of baseAngle. UpdateAngleArea then eases an offset angle toward
 * -baseAngle and back to 0 relative to that rotation, and the parity of rotationCount picks the
 * direction.
 */
using UnityEngine;

public class MonitoringCameraObjectFan : MonitoringCameraObjectBase
{
    [SerializeField]
    private Quaternion targetRotate;
    [SerializeField]
    private int rotationCount = 0;
    [SerializeField]
    private float baseAngle = 30;
    [SerializeField]
    private float tmpAngle;
    public float delay = 0.5f;
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        var po = baseData as InGameManager.PlacementObject;
        if (po == null)
        {
            return;
        }
        if (po.generateData == null)
        {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_PLACEOBJ_MONITORING_CAMERA_OBJ_ERR_SEARCH_LIGHT);
            return;
        }

        // Only a positive dropValue1 replaces the default of 30 degrees.
        if (po.generateData.dropValue1 > 0) baseAngle = po.generateData.dropValue1;
    }

    protected override void Start()
    {
        base.Start();
        // Offsetting by baseAngle/2 makes the 0 to -baseAngle sweep span ±baseAngle/2 around the
        // placed direction.
        var rotation = startRotation * Quaternion.AngleAxis(baseAngle / 2, myTransform.up);
        myTransform.rotation = rotation;
        this.startRotation = rotation;
    }

    protected override void UpdateAngleArea()
    {
        base.UpdateAngleArea();

        // Lerp factor per frame; for example 3.5 × 0.016 × 0.5 closes about 0.028 of the remaining
        // gap.
        var speed = this.speed * Singleton<TimeManager>.I.DeltaTime3D * delay;
        if (rotationCount % 2 == 0)
        {
            tmpAngle = Mathf.Lerp(tmpAngle, -baseAngle, speed);
            myTransform.rotation = startRotation * Quaternion.AngleAxis(tmpAngle, myTransform.up);

            // The outward leg flips direction once Ftoi(baseAngle + tmpAngle) is at most 0, and
            // the return leg flips once Ftoi(tmpAngle) is at least 0.
            if (Util.Ftoi(baseAngle + tmpAngle) <= 0)
            {
                rotationCount++;
            }
        }
        else {
            tmpAngle = Mathf.Lerp(tmpAngle, 0, speed);
            myTransform.rotation = startRotation * Quaternion.AngleAxis(tmpAngle, myTransform.up);

            if (Util.Ftoi(tmpAngle) >= 0)
            {
                rotationCount++;
            }
        }
    }
}
