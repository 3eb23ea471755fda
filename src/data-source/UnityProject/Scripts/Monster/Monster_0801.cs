/*
 * Reuses Monster_0001's behaviour unchanged under a separate monster class.
 */
using UnityEngine;

public class Monster_0801 : Monster_0001 {

}
