// A stand-in for the Unity engine (not Unity itself): cameras hold their settings and do the real
// projection math between world, viewport and screen points. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		static readonly List<Camera> s_Cameras = new List<Camera>();

		public Camera() { lock (s_Cameras) s_Cameras.Add(this); }

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public bool useOcclusionCulling { get; set; } = true;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		float m_Aspect = -1f;
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; }
			set { m_Aspect = value; }
		}

		// 描画先 (対象テクスチャか画面) の画素上の矩形
		Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				float x0 = Mathf.Clamp01(r.xMin), y0 = Mathf.Clamp01(r.yMin), x1 = Mathf.Clamp01(r.xMax), y1 = Mathf.Clamp01(r.yMax);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
		}
		/// <summary>
		/// pixelRect, pixelWidth and pixelHeight are private floats in this stub, while Unity
		/// exposes them as public properties, with pixelWidth and pixelHeight as ints.
		/// </summary>
		float pixelWidth { get { return pixelRect.width; } }
		float pixelHeight { get { return pixelRect.height; } }

		// 有効なカメラのうち "MainCamera" タグの最初のもの
		public static Camera main
		{
			get
			{
				lock (s_Cameras)
					foreach (Camera c in s_Cameras)
						if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		bool m_CustomProjection;
		Matrix4x4 m_Projection;
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection) return m_Projection;
				return orthographic ? Ortho(orthographicSize * aspect, orthographicSize, nearClipPlane, farClipPlane)
					: Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_Projection = value; m_CustomProjection = true; }
		}
		public void ResetProjectionMatrix() { m_CustomProjection = false; }

		static Matrix4x4 Perspective(float fov, float aspect, float near, float far)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect; m.m11 = f;
			m.m22 = -(far + near) / (far - near); m.m23 = -2f * far * near / (far - near);
			m.m32 = -1f;
			return m;
		}
		static Matrix4x4 Ortho(float halfW, float halfH, float near, float far)
		{
			Matrix4x4 m = Matrix4x4.identity;
			m.m00 = 1f / halfW; m.m11 = 1f / halfH;
			m.m22 = -2f / (far - near); m.m23 = -(far + near) / (far - near);
			return m;
		}

		// 視点空間は OpenGL と同じく -z が前
		public Matrix4x4 worldToCameraMatrix
		{
			// Here the matrix is read-only and always derived from the transform, with scale
			// ignored. Unity also lets scripts set worldToCameraMatrix.
			get
			{
				Transform t = transform;
				Matrix4x4 w = Matrix4x4.TRS(t.position, t.rotation, Vector3.one).inverse;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * w;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w != 0f ? clip.w : 1f;
			return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -view.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 near, far;
			Unproject(position.x, position.y, out near, out far);
			// 前方向の距離 position.z の点を、近平面と遠平面を結ぶ線上に取る
			Transform t = transform;
			Vector3 fwd = t.rotation * Vector3.forward, eye = t.position;
			float dn = Vector3.Dot(near - eye, fwd), df = Vector3.Dot(far - eye, fwd);
			float k = df != dn ? (position.z - dn) / (df - dn) : 0f;
			return near + (far - near) * k;
		}

		void Unproject(float vx, float vy, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			float nx = vx * 2f - 1f, ny = vy * 2f - 1f;
			near = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
			far = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>
		/// This method is private in this stub. In Unity, ViewportPointToRay is public.
		/// </summary>
		Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near, far;
			Unproject(position.x, position.y, out near, out far);
			return new Ray(near, far - near);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
