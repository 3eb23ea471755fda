/*
 * Keeps this camera's projection matched to a parent camera or a FieldCamera on every LateUpdate.
 * When both are set, the FieldCamera settings are applied second and win.
 */
using UnityEngine;

public class ChildCamera : MonoBehaviour
{
    #region class member
    [SerializeField] private FieldCamera parentFieldCamera;
    [SerializeField] private Camera      parentCamera;
    #endregion

    #region member method
    void Awake()
    {
        // An event mask of 0 means this camera sends no mouse events to any layer.
        camera.eventMask = 0;
    }

    void LateUpdate()
    {
        if (parentCamera != null) {
            camera.nearClipPlane   = parentCamera.nearClipPlane;
            camera.farClipPlane    = parentCamera.farClipPlane;
            camera.fieldOfView     = parentCamera.fieldOfView;
            camera.projectionMatrix = parentCamera.projectionMatrix;
        }

        if (parentFieldCamera != null)
        {
            camera.nearClipPlane   = parentFieldCamera.camera.nearClipPlane;
            camera.farClipPlane    = parentFieldCamera.camera.farClipPlane;
            camera.fieldOfView     = parentFieldCamera.camera.fieldOfView;
            camera.projectionMatrix = parentFieldCamera.camera.projectionMatrix;
            // Resetting after the assignment lets the camera rebuild its projection from the
            // copied near plane, far plane and field of view before SetObliqueness adds the field
            // camera's obliqueness.
            camera.ResetProjectionMatrix();
            FieldCamera.SetObliqueness (camera, parentFieldCamera.obliqueness.x, parentFieldCamera.obliqueness.y);
        }
    }
    #endregion // member method
}
