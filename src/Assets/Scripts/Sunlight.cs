/*
 * Makes each listed radiation renderer flicker. Start gives every entry a random noise offset and
 * saves its material colour. Update then rescales that colour's alpha each frame by Perlin noise
 * sampled along a time-advancing axis, times the shared alpha.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sunlight : MonoBehaviour {
  [System.Serializable] public class LightTex{
    public RadiationPrimitive radiation = null;
    public Vector2 noiseScale = Vector2.zero;
    public Vector2 noiseAlpha = Vector2.zero;
    public Color startColor;
  }
  public List<LightTex> lights = new List<LightTex>();
  /// <summary>
  /// Global multiplier on every light's alpha; 0 makes them all fully transparent.
  /// </summary>
  public float alpha = 1.0f;
	// Use this for initialization
	void Start () {
		if( Singleton<CameraManager>.I.root3D != null ){
		}
    // Attrs
    foreach( LightTex l in lights ){
      l.noiseScale = new Vector2( Random.Range( 0f, 1f ), Random.Range( 0f, 1f ) );
      l.noiseAlpha = new Vector2( Random.Range( 0f, 1f ), Random.Range( 0f, 1f ) );
      l.startColor = l.radiation.GetComponent<Renderer>().material.color;
    }
	}
	// Update is called once per frame
	void Update () {
		foreach(LightTex l in lights ){
      // Change alpha
      l.noiseAlpha.y += Singleton<TimeManager>.I.DeltaTime3D;
      l.radiation.GetComponent<Renderer>().material.color = new Color(
        l.startColor.r, l.startColor.g, l.startColor.b, l.startColor.a * Mathf.PerlinNoise( l.noiseAlpha.x, l.noiseAlpha.y ) * alpha );
    }
	}
}
