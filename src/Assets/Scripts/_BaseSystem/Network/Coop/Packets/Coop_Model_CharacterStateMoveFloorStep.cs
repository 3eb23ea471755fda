/*
 * Converts a character's moving-floor step state to and from a packet. The packet holds the
 * floor's stage id, a target position and two flags: riding, and keeping the height unchanged.
 * ToPacket copies the state's floor, targetPosition, isRide and isNoChangeHeight, plus the owner's
 * id. ToState resolves the floor with an `as` cast to MoveFloor and chooses the position to use.
 * When the riding flag is set, the sent position is replaced by the floor's own current position
 * on the receiving side.
 */
using System;
using UnityEngine;

[StatePacket(typeof(CharacterStateMoveFloorStep), typeof(Coop_Model_CharacterStateMoveFloorStep.Converter))]
public class Coop_Model_CharacterStateMoveFloorStep : Coop_Model_StatePacket
{
    /// <summary>
    /// Stage id of the floor, read through MoveFloorId.
    /// </summary>
    public int mfid;
    public Vector3 pos;
    public bool isrd;
    /// <summary>
    /// Read through IsNoChangeHeight and passed unchanged to the state's constructor.
    /// </summary>
    public bool isnch;
    public Coop_Model_CharacterStateMoveFloorStep()
    {
        this.packet_type = PACKET_TYPE.CHARACTER_MOVE_FLOOR_STEP;
    }

    public int MoveFloorId
    {
        get
        {
            return this.mfid;
        }
        set
        {
            this.mfid = value;
        }
    }

    public Vector3 Position
    {
        get
        {
            return this.pos;
        }
        set
        {
            this.pos = value;
        }
    }

    public bool IsRide
    {
        get
        {
            return this.isrd;
        }
        set
        {
            this.isrd = value;
        }
    }
    
    public bool IsNoChangeHeight
    {
        get
        {
            return this.isnch;
        }
        set
        {
            this.isnch = value;
        }
    }

    public class Converter : IStatePacketConverter
    {
        public Converter()
        {
        }

        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_CharacterStateMoveFloorStep coop_Model_CharacterStateMoveFloorStep = (Coop_Model_CharacterStateMoveFloorStep)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateMoveFloorStep.dest_object_id);
            StageObject stageObject = Singleton<StageManager>.I.GetStageObject(coop_Model_CharacterStateMoveFloorStep.MoveFloorId);
            // The `as` cast yields null when the object under the id is not a MoveFloor, rather
            // than throwing.
            MoveFloor moveFloor = stageObject as MoveFloor;
            Vector3 position = coop_Model_CharacterStateMoveFloorStep.Position;
            // Example: with IsRide false, a sent Position of (1,0,2) is used as is. With IsRide
            // true and the floor's transform at (5,0,5), the state gets (5,0,5), whatever was
            // sent.
            if (coop_Model_CharacterStateMoveFloorStep.IsRide)
            {
                position = moveFloor.myTransform.position;
            }
            CharacterStateMoveFloorStep characterStateMoveFloorStep = new CharacterStateMoveFloorStep(character, position, moveFloor, coop_Model_CharacterStateMoveFloorStep.IsRide, coop_Model_CharacterStateMoveFloorStep.IsNoChangeHeight);
            return characterStateMoveFloorStep;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            CharacterStateMoveFloorStep characterStateMoveFloorStep = (CharacterStateMoveFloorStep)state;
            Coop_Model_CharacterStateMoveFloorStep coop_Model_CharacterStateMoveFloorStep = new Coop_Model_CharacterStateMoveFloorStep();
            coop_Model_CharacterStateMoveFloorStep.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(characterStateMoveFloorStep.owner);
            MoveFloor moveFloor = characterStateMoveFloorStep.moveFloor;
            coop_Model_CharacterStateMoveFloorStep.MoveFloorId = Singleton<StageManager>.I.GetStageObjectId(moveFloor);
            coop_Model_CharacterStateMoveFloorStep.IsRide = characterStateMoveFloorStep.isRide;
            // Sent even when isRide is true, although the receiver then uses the floor position in
            // its place.
            coop_Model_CharacterStateMoveFloorStep.Position = characterStateMoveFloorStep.targetPosition;
            coop_Model_CharacterStateMoveFloorStep.IsNoChangeHeight = characterStateMoveFloorStep.isNoChangeHeight;
            return coop_Model_CharacterStateMoveFloorStep;
        }
    }
}
