/*
 * Reuses Monster_0035's behaviour unchanged under a separate monster class.
 */
using UnityEngine;

public class Monster_0094 : Monster_0035 {

}
