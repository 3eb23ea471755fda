/*
 * Captures the rendered screen into a Texture2D and saves textures as PNG files under
 * persistentDataPath. HasPermission only checks writability by trying to create the save folder.
 * Each method reports through its callback instead of a return value, and file errors become false
 * rather than exceptions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// 画面キャプチャと、端末への画像保存
/// </summary>
public class NativeImageSaveObject : MonoBehaviour
{
	// 保存先 (persistentDataPath 以下)
	[SerializeField]
	private string m_SaveDirectoryName = "Pictures";

	[SerializeField]
	private string m_FileNamePrefix = "photo_";

	private string SaveDirectory
	{
		get { return Path.Combine(Application.persistentDataPath, m_SaveDirectoryName); }
	}

	/// <summary>
	/// 保存先へ書き込めるか
	/// </summary>
	public void HasPermission(Action<bool> onComplete)
	{
		bool result;
		try
		{
			// CreateDirectory does nothing when the folder already exists, so repeat calls also
			// return true.
			Directory.CreateDirectory(SaveDirectory);
			result = true;
		}
		catch (Exception)
		{
			result = false;
		}
		onComplete(result);
	}

	/// <summary>
	/// 描画の終わった画面をテクスチャに取り込む
	/// </summary>
	public void CaptureScreenShot(Action<Texture2D> onComplete)
	{
		StartCoroutine(CaptureScreenShotImpl(onComplete));
	}

	private IEnumerator CaptureScreenShotImpl(Action<Texture2D> onComplete)
	{
		// Waits until rendering finishes so ReadPixels copies the finished frame.
		yield return new WaitForEndOfFrame();

		Texture2D tex = new Texture2D(Screen.width, Screen.height);
		// Reads the full screen from the bottom-left corner into the texture; Apply uploads the
		// pixels before the callback gets it.
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		onComplete(tex);
	}

	/// <summary>
	/// テクスチャをPNGで保存
	/// </summary>
	public void SaveTextureToNative(Texture2D texture, Action<bool> onComplete)
	{
		bool result;
		try
		{
			Directory.CreateDirectory(SaveDirectory);
			// The file name is the prefix, then the local time to the second, then .png.
			string path = Path.Combine(SaveDirectory, m_FileNamePrefix + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png");
			File.WriteAllBytes(path, texture.EncodeToPNG());
			result = true;
		}
		catch (Exception)
		{
			result = false;
		}
		onComplete(result);
	}
}
