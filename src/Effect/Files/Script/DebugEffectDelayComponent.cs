/*
 * Declares an empty serializable DataSet and an empty MonoBehaviour limited to one per object.
 */
using System;
using UnityEngine;

namespace DebugEffectDelayComponentSpace
{
    [Serializable]
    public class DataSet
    {
    }

    [DisallowMultipleComponent]
    public class DebugEffectDelayComponent : MonoBehaviour
    {
    }
}
