/*
 * Declares three empty PropertyAttribute markers that carry no data of their own.
 */
using UnityEngine;

public class OrderingActionArgumentsAttribute : PropertyAttribute
{
}

public class PolarAttribute : PropertyAttribute
{
}

public class StateAttribute : PropertyAttribute
{
}
