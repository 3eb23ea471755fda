/*
 * Holds a static start scene that defaults to Register; Awake does nothing.
 */
using UnityEngine;

public class BootSceneChecker : MonoBehaviour
{
	public static SceneManager.Scene m_StartScene = SceneManager.Scene.Register;

	void Awake()
	{
	}
}
