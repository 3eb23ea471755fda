/*
 * Holds three inspector-filled lists of GameObjects: draw meshes, general hit colliders and
 * character-only hit colliders. SetVisible changes the active state of the draw list only and
 * leaves both hit lists untouched.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// CombineChildrenもどき。
/// 子に対して描画側の処理をわけていくように変更する。
/// </summary>
public class CombinedMesh : MonoBehaviour 
{
    public List<GameObject> draw     = new List<GameObject>();//!< 描画用の独立したメッシュの配置。
    public List<GameObject> hitAll   = new List<GameObject>();//!< 当たり判定。
    public List<GameObject> hitChara = new List<GameObject>();//!< キャラのみの当たり判定。

    public void SetVisible( bool isVisible )
    {
        foreach( var go in draw )
        {
            go.SetActive( isVisible );
        }
    }
}
