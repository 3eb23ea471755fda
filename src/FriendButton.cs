using UnityEngine;

/// <summary>
/// フレンドボタン.
/// </summary>
public class FriendButton : MonoBehaviour
{
	/// <summary>
	/// フレンドID.
	/// </summary>
	[SerializeField]
	private	int		m_FriendId = 0;

	/// <summary>
	/// フレンドID.
	/// </summary>
	public int FriendId { get{ return m_FriendId; } set{ m_FriendId = value; } }

	/// <summary>
	/// 開始.
	/// </summary>
	private void Start()
	{
	}

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
	}
}
