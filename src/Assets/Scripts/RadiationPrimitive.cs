using UnityEngine;

/// <summary>
/// 放射状の光（Sunlight の光の筋）. 見た目はこのオブジェクトの Renderer が持ち、色・透明度は Sunlight が動かす.
/// </summary>
public class RadiationPrimitive : MonoBehaviour
{
}
