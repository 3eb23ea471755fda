/*
 * Rotates a target transform each frame once started, using a speed, angle and mode read from a
 * '|'-separated string. Setup parses that string, records the starting rotation and stores one of
 * two per-frame routines in the Rotate delegate. Update runs the delegate only while the state is
 * Rotate. StartRotate and EndRotate switch the state and copy it into an optional animator's
 * "Rotate" bool. Setup must run before StartRotate, because the routines use the target and the
 * delegate that Setup assigns.
 */
using UnityEngine;
using System;

public class PlacementObjComp_Rotate : MonoBehaviour
{
    private const string ANIMATOR_PARAM_NAME_ROTATE = "Rotate";
    private const string VARIABLE_PARAM_NAME_SPEED = "s";
    private const string VARIABLE_PARAM_NAME_SPEED_F = "sf";
    private const string VARIABLE_PARAM_NAME_ANGLE = "a";
    private const string VARIABLE_PARAM_NAME_TYPE = "t";


    public enum State
    {
        Idle,
        Rotate,
        Wait,
        Stop,
        Max,
    }

    public enum RotateType
    {
        Repeat,
        Round,
        Max,
    }

    /// <summary>
    /// Defaults stay in place for any key the string leaves out: speed 1, angle 90, Repeat.
    /// </summary>
    public class Param
    {
        public float speed;
        public float angle;
        public RotateType type;

        public Param()
        {
            speed = 1;
            angle = 90;
            type = RotateType.Repeat;
        }
    }

    private State m_State;

    private Param m_InitParam = new Param();
    private Transform m_Target;
    private UnityEngine.Animator m_Animator;

    private Action Rotate;

    private Quaternion m_StartRotation;

    /// <summary>
    /// Neither field is reset by Setup, StartRotate or EndRotate, so a restarted swing carries on
    /// from the angle and direction where it stopped.
    /// </summary>
    private int rotationCount = 0;
    private float tmpAngle;
    private float dt;
    /// <summary>
    /// Halves the Repeat swing's lerp factor; the Round spin does not use it.
    /// </summary>
    private float delay = 0.5f;

    /// <summary>
    /// The target must not be null, because its current rotation is read straight away as the base
    /// pose for Repeat swings.
    /// </summary>
    public void Setup(string variable, Transform target, UnityEngine.Animator animator = null)
    {
        m_InitParam = GetParam(variable);
        m_Target = target;
        m_State = State.Idle;
        m_Animator = animator;

        m_StartRotation = m_Target.rotation;

        switch (m_InitParam.type)
        {
            case RotateType.Repeat:
                Rotate = RotateImpl_Repeat;
                break;
            case RotateType.Round:
                Rotate = RotateImpl_Round;
                break;
        }
    }
    
    /// <summary>
    /// Only segments after the first '|' are read, each as key:value with an integer value. For
    /// example, "x|sf:150|a:45|t:1" gives speed 1.5, angle 45 and type Round. Empty segments are
    /// skipped, and values that fail to parse leave the default unchanged.
    /// </summary>
    private Param GetParam(string variable)
    {
        Param result = new Param();
        var array = variable.Split('|');

        for (int j = 1; j < array.Length; j++)
        {
            var str = array[j];

            if (string.IsNullOrEmpty(str))
            {
                continue;
            }

            var sArray = str.Split(':');

            var value = 0;

            for (int i = 0; i < sArray.Length; ++i)
            {
                var param = sArray[0];
                var str_value = sArray[1];

                switch (param)
                {
                    case VARIABLE_PARAM_NAME_SPEED:
                        if (int.TryParse(str_value, out value))
                        {
                            result.speed = value;
                        }
                        break;
                    case VARIABLE_PARAM_NAME_SPEED_F:
                        if (int.TryParse(str_value, out value))
                        {
                            // The value is in hundredths, so "sf:150" gives 1.5.
                            result.speed = (float)value * 0.01f;
                        }
                        break;
                    case VARIABLE_PARAM_NAME_ANGLE:
                        if (int.TryParse(str_value, out value))
                        {
                            result.angle = value;
                        }
                        break;
                    case VARIABLE_PARAM_NAME_TYPE:
                        if (int.TryParse(str_value, out value))
                        {
                            // Casts to RotateType; Setup assigns a routine only for 0 (Repeat) and
                            // 1 (Round).
                            result.type = (RotateType)value;
                        }
                        break;
                }
            }
        }

        return result;
    }

  

    private void Update () 
    {
	    switch (m_State)
        {
            case State.Rotate:
                Rotate();
                break;
            case State.Wait:
                Wait();
                break;
        }
	}

    public void StartRotate()
    {
        m_State = State.Rotate;
        if (m_Animator != null)
        {
            m_Animator.SetBool(ANIMATOR_PARAM_NAME_ROTATE, true);
        }
    }

    public void EndRotate()
    {
        m_State = State.Stop;
        if (m_Animator != null)
        {
            m_Animator.SetBool(ANIMATOR_PARAM_NAME_ROTATE, false);
        }
    }

    /// <summary>
    /// Keeps the state at Wait and the animator bool off, so no rotation runs while waiting.
    /// </summary>
    private void Wait()
    {
        m_State = State.Wait;
        if (m_Animator != null)
        {
            m_Animator.SetBool(ANIMATOR_PARAM_NAME_ROTATE, false);
        }
    }

    

    /// <summary>
    /// Swings back and forth around the start pose. Even counts ease tmpAngle toward -angle, and
    /// odd counts ease it back toward 0. For example, with speed 1, delta 0.016 and delay 0.5, dt
    /// is 0.008, so the first step moves tmpAngle from 0 to -0.72.
    /// </summary>
    private void RotateImpl_Repeat()
    {
        dt = m_InitParam.speed * Singleton<TimeManager>.I.DeltaTime3D * delay;

        if(rotationCount % 2 == 0)
        {            
            tmpAngle = Mathf.Lerp(tmpAngle, -m_InitParam.angle, dt);

            // The angle is applied as an offset from the stored start rotation, not added to the
            // current one, so the swing does not drift.
            m_Target.rotation = m_StartRotation * Quaternion.AngleAxis(tmpAngle, m_Target.up);

            if (Util.Ftoi(m_InitParam.angle + tmpAngle) <= 0)
            {
                rotationCount++;
            }
        }
        else
        {
            tmpAngle = Mathf.Lerp(tmpAngle, 0, dt);

            m_Target.rotation = m_StartRotation * Quaternion.AngleAxis(tmpAngle, m_Target.up);

            if (Util.Ftoi(tmpAngle) >= 0)
            {
                rotationCount++;
            }
        }
    }

    /// <summary>
    /// Spins the target about its up axis by speed × frame delta degrees on each call, with no end
    /// angle. For example, speed 30 and a delta of 0.02 turn it 0.6 degrees.
    /// </summary>
    private void RotateImpl_Round()
    {
        dt = m_InitParam.speed * Singleton<TimeManager>.I.DeltaTime3D;
        m_Target.Rotate(m_Target.up, dt);
    }
}
