using UnityEngine;

public class WindGodBreath : BulletController {
	
	float sizeZ;
	
	// Use this for initialization
	protected void Start () {
		boxCollider = GetComponent<BoxCollider>();
	}
	
	// Update is called once per frame
	protected override void Update () {
		// Grows at 25 units per second up to 10, so full length is reached after 0.4 s. The centre
		// moves by half the length, so the box reaches forward from the origin.
		sizeZ += 25f * Singleton<TimeManager>.I.DeltaTime3D;
		sizeZ = Mathf.Min(10f, sizeZ);
		boxCollider.size = new Vector3( 2f, 2f, sizeZ );
		boxCollider.center = new Vector3( 0f, 1f, sizeZ * 0.5f );
	}
	
	/// <summary>
	/// Trigger entry does nothing for this bullet.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider) { }
}
