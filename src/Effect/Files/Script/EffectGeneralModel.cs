/*
 * Describes where an effect sits relative to an owner transform. SetParam sets the owner and
 * effect id, SetOffset sets the offset and coordinate type, and Position derives the world point
 * from them.
 */
using UnityEngine;

public class EffectGeneralModel
{
    public enum CoordinateType
    {
        XYZ = 0,
        XZ,
    }

    public class Param
    {
        public Transform ownerTransform { get; private set; }
        public int effectId { get; private set; }
        public Vector3 offset { get; private set; }
        public CoordinateType coordinateType = CoordinateType.XYZ;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 Position
        {
            get
            {
                // Needs SetParam first. XZ passes the owner position through Util.XZ, and the
                // offset is rotated by the owner's rotation, so (0,0,1) lands one unit along the
                // owner's forward axis.
                var startPos = coordinateType == CoordinateType.XZ ? Util.XZ(ownerTransform.position) : ownerTransform.position;
                return startPos + ownerTransform.rotation * offset;
            }
        }

        public void SetParam(Transform _ownerTransform, int _effectId)
        {
            ownerTransform = _ownerTransform;
            effectId = _effectId;
        }

        public void SetOffset(Vector3 _offset, CoordinateType _coordinateType = CoordinateType.XYZ)
        {
            offset = _offset;
            coordinateType = _coordinateType;
        }
    }
}
