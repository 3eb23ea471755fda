using UnityEngine;

/// <summary>
/// Carries a building parameter record for this button. Its empty Start and Update add no
/// behaviour.
/// </summary>
public class BuildingItemButton : MonoBehaviour
{
    public BuildingModel.Param data;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
