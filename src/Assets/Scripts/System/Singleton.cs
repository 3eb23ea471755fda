using UnityEngine;

/// <summary>
/// シーン上に1つだけ存在するマネージャの基底クラス
/// Awakeで自身を登録し、OnDestroyで登録を外す（Awakeで登録しない派生はシーンから探す）
/// </summary>
public abstract class Singleton<T> : MonoBehaviour
	where T : Singleton<T>
{
	private static T m_Instance;

	/// <summary>インスタンス</summary>
	public static T I
	{
		get
		{
			// Unity's null comparison is also true for a destroyed object, so a destroyed instance
			// triggers a fresh scene search.
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<T>();
			}
			return m_Instance;
		}
	}

	/// <summary>インスタンス（Iと同じ）</summary>
	public static T Instance
	{
		get { return I; }
	}

	/// <summary>インスタンスを取得</summary>
	public static T GetInstance()
	{
		return I;
	}

	/// <summary>インスタンスが存在するか</summary>
	public static bool IsValid()
	{
		return I != null;
	}

	protected virtual void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Debug.LogWarning(typeof(T).Name + " already exists.");
		}
		m_Instance = (T)this;
	}

	protected virtual void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}
}
