/*
 * Draws a radar-chart polygon as a mesh sized to the widget, with each parameter scaling one
 * spoke. When the material has a _Rate property, that value is animated from 0 to 1 with an
 * ease-out curve.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(UIWidget))]
public class StatusGraph : MonoBehaviour
{
	private Coroutine m_AnimationCoroutine;

	private MeshRenderer m_Renderer;
	private MeshRenderer MeshRenderer
	{
		get
		{
			if (m_Renderer == null)
			{
				m_Renderer = GetComponent<MeshRenderer>();
			}
			return m_Renderer;
		}
	}
	
	
	public void Setup(float[] parameters, float animationTime)
	{
		UIWidget w = gameObject.GetComponent<UIWidget>();
		// The radius is half the widget width, so a parameter of 1 reaches the edge.
		float r = w.width * 0.5f;
		
		int l = parameters.Length;
		// Vertex 0 is the center and vertex i+1 lies on spoke i, forming a triangle fan.
		Vector3[] polygon = new Vector3[l + 1];
		Vector2[] uv      = new Vector2[l + 1];
		int[] tris        = new int[l * 3];
		polygon[0] = Vector3.zero;
		uv[0] = Vector2.zero;
		for (int i = 0; i < l; i++)
		{
			int offset = i * 3;
			tris[offset]     = 0;
			tris[offset + 1] = i + 1;
			// The last triangle wraps back to vertex 1: with l=5 and i=4 it is 0, 5, 1.
			tris[offset + 2] = (i + 1) % l + 1;
			// Angle 0 points up (sin 0, cos 1), and the spokes go clockwise.
			float th = Mathf.PI * 2 * i / l;
			Vector3 nextPos = new Vector3(Mathf.Sin(th) * r * parameters[i], Mathf.Cos(th) * r * parameters[i], -1.0f);
			polygon[i + 1] = nextPos;
			uv[i + 1] = Vector2.one;
		}
		
		Mesh mesh = new Mesh();
		mesh.vertices  = polygon;
		mesh.triangles = tris;
		mesh.uv        = uv;
		mesh.MarkDynamic();

		MeshFilter mf = GetComponent<MeshFilter>();
		mf.sharedMesh = mesh;
		
		// Drawn one render-queue step above the widget's material; sharedMaterial changes every
		// renderer using it.
		MeshRenderer.sharedMaterial.renderQueue = w.renderer.sharedMaterial.renderQueue + 1;
		
		if (MeshRenderer.sharedMaterial.HasProperty("_Rate"))
		{
			// The running animation is stopped, so two coroutines never write _Rate at once.
			StopAnimation();
			
			m_AnimationCoroutine = StartCoroutine(_Animation(animationTime));
		}
	}
	
	private void StopAnimation()
	{
		if (m_AnimationCoroutine != null)
		{
			StopCoroutine(m_AnimationCoroutine);
			m_AnimationCoroutine = null;
		}
	}

	private IEnumerator _Animation(float time)
	{
		float timer = 0;
		// A time of zero or less sets the final rate at once.
		if (time <= 0)
		{
			MeshRenderer.sharedMaterial.SetFloat("_Rate", 1);
			m_AnimationCoroutine = null;
			yield break;
		}
		
		while (timer <= time)
		{
			float t = timer / time;
			float rate = Mathf.Lerp(0f, 1.0f, iTween.easeOutQuad(0f, 1f, t));
			
			MeshRenderer.sharedMaterial.SetFloat("_Rate", rate);
			
			timer += Time.deltaTime;
			yield return null;
		}
		MeshRenderer.sharedMaterial.SetFloat("_Rate", 1);
		m_AnimationCoroutine = null;
	}
}
