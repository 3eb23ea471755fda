/*
 * Same boss behavior as Monster_2022, inherited without changes.
 */
using UnityEngine;

public class Monster_2024 : Monster_2022
{

}
