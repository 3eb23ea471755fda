/*
 * Spawns an area NPC character from the model position's unit under the map's NPC root, with its
 * scale, tilt and position, and hides its weapon. It attaches camera-distance scaling and a motion
 * controller, then returns a new UI_AreaNpc component on the character.
 */
using UnityEngine;

public class UI_AreaNpc : UI_AreaObject
{
    public static UI_AreaNpc CreateNpc(QuestListModel.ModelPosition modelPosition, UI_Area.MapInfo map)
    {
        Player character = Singleton<CharacterManager>.I.PopAreaNpcCharacter(modelPosition.npc.Unit , Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
        character.myTransform.parent = map.m_NpcCharacterRoot.transform;
        character.myTransform.localScale = Vector3.one * modelPosition.scale;

        // Turns the character 180 degrees about the vertical, then tilts it by map.CharaSlant
        // about x; the same rotation becomes TargetRotate and the motion controller's base.
        Quaternion rotation = Quaternion.AngleAxis (map.CharaSlant, Vector3.right) * Quaternion.AngleAxis (180f, Vector3.down);
        character.myTransform.rotation = rotation;
        character.TargetRotate = rotation;
        character.HideWeapon ();

        // カメラ距離に合わせてスケールを小さくする
        var cds = character.gameObject.AddComponent<CameraDistanceScale>();
        // A null camera is passed when the map turns the feature off.
        cds.m_Camera = map.UseCameraDistanceScale ? map.m_3DCamera : null;
        cds.m_CameraDistanceMin = map.CameraDistanceScaleMin;
        cds.m_CameraDistanceMax = map.CameraDistanceScaleMax;
        cds.m_AxisIdentity = Vector3.up;
        cds.m_ScaleRateMin = 0.2f;

        // ローカル座標、スケールを考慮した最終的なポジションを指定
        Vector3 localScale = map.m_NpcCharacterRoot.transform.localScale;
        character.myTransform.localPosition = new Vector3(modelPosition.posX / localScale.x, modelPosition.posY / localScale.y, modelPosition.posZ / localScale.z);

        AreaNpcMotionController areaNpcMotionController = character.gameObject.AddComponent<AreaNpcMotionController>();

        areaNpcMotionController.SetUp(character, modelPosition.emotionTime, character.TargetRotate);

        return character.gameObject.AddComponent<UI_AreaNpc>();
    }
}
