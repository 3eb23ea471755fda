/*
 * Scrolls texture offsets on one material slot of this object's renderer every frame. Each
 * ScrollParam names a texture property and keeps its own offset. The offset moves by the param's X
 * and Y speeds times frame time and is wrapped into the 0 to 1 range.
 */
using System;
using UnityEngine;

public class SM_MultiUVScroller : MonoBehaviour
{
    public int targetMaterialSlot;
    [SerializeField]
    public ScrollParam[] scrollParamList;
    
    public SM_MultiUVScroller() { }

    void Update()
    {
        if (scrollParamList == null) return;
        int length = scrollParamList.Length;
        if (length == 0) return;
        if (Util.Within(renderer.materials, targetMaterialSlot))
        {
            float deltaTime = Time.deltaTime;
            Material material = renderer.materials[targetMaterialSlot];
            for (int i = 0; i < length; ++i)
            {
                ScrollParam param = scrollParamList[i];
                param.timeWent.x += deltaTime * param.speedX;
                param.timeWent.y += deltaTime * param.speedY;
                // Repeat wraps the offset, so 0.9 plus 0.3 becomes 0.2 rather than growing without
                // bound.
                param.timeWent.x = Mathf.Repeat(param.timeWent.x, 1.0f);
                param.timeWent.y = Mathf.Repeat(param.timeWent.y, 1.0f);
                material.SetTextureOffset(param.propertyName, param.timeWent);
            }
        }
    }

    [Serializable]
    public class ScrollParam
    {
        public string propertyName;
        public float speedY;
        public float speedX;
        /// <summary>
        /// Unity does not save this field, so the offset starts from zero.
        /// </summary>
        [NonSerialized]
        public Vector2 timeWent = new Vector2(0f, 0f);
    }
}
