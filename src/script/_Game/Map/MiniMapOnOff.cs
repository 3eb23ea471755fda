using UnityEngine;

/// <summary>
/// Holds the minimap and frame objects as inspector references.
/// </summary>
public class MiniMapOnOff : MonoBehaviour
{

    public GameObject miniMap;

    public GameObject frame;

    // Use this for initialization
    void Start ()
    {

    }

    // Update is called once per frame
    void Update ()
    {

    }

    void OnClick(GameObject obj)
    {
    }
}
