/*
 * Reads the device position once through Unity's Input.location and keeps the outcome as a STATUS
 * plus latitude and longitude. GetLocation starts the acquiring coroutine. IsCompleted returns a
 * yield instruction that waits while the status is ACQUIRING. GenerateLocationOption joins the
 * stored coordinates and an MD5 hex digest of them into one string.
 */
using UnityEngine;
using System.Collections;

public class LocationManager : Singleton<LocationManager> {

	/// <summary>ステータス.</summary>
	public enum STATUS {
		/// <summary>.</summary>
		NONE = -1,
		/// <summary>取得中.</summary>
		ACQUIRING,
		/// <summary>タイムアウト.</summary>
		TIME_OUT,
		/// <summary>失敗.</summary>
		FAILED,
		/// <summary>成功(有効な位置情報取得済み).</summary>
		COMPLETE,
	}

	[SerializeField]
	float m_Latitude = 0.0f;
	[SerializeField]
	float m_Longitude = 0.0f;

	[SerializeField]
    STATUS m_CurrentStatus = STATUS.NONE;

	public STATUS CurrentStatus
	{
		get
		{
			return m_CurrentStatus;
		}
		private set
		{
			m_CurrentStatus = value;
		}
	}

	public float Latitude
	{
		get
		{
			return m_Latitude;
		}
		private set
		{
			m_Latitude = value;
		}
	}

	public float Longitude
	{
		get
		{
			return m_Longitude;
		}
		private set
		{
			m_Longitude = value;
		}
	}

	/// <summary>
	/// 位置情報取得開始.
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	public void GetLocation(System.Action onComplete = null) {
		// 位置情報取得開始
		StartCoroutine (StartAcquiringLocation (onComplete));
	}

	/// <summary>
	/// 位置情報取得開始.
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	IEnumerator StartAcquiringLocation(System.Action onComplete) {

		// Coordinates are reset first, so a timed-out or failed attempt leaves zeros rather than
		// the previous position.
		this.Latitude = 0.0f;
		this.Longitude = 0.0f;

		// 位置情報取得中
		this.CurrentStatus = STATUS.ACQUIRING;

		// 位置情報の取得を開始
		Input.location.Start();
		
		// 最大10秒間 位置情報の取得状況をチェックする
		int maxWait = 10;
		// Checks once a second, up to ten times, while the service is still initializing. If
		// initialization finishes during the tenth wait, maxWait is already 0, so the result is
		// still TIME_OUT.
		while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
		{
			yield return new WaitForSeconds(1.0f);
			maxWait--;
		}
		
		// 位置情報取得がタイムアウトしたらエラー
		if (maxWait < 1)
		{
			// 位置情報取得タイムアウト
			CurrentStatus = STATUS.TIME_OUT;
			// 取得完了後処理を呼び出し
			if(onComplete != null)
			{
				onComplete();
			}
			// 処理終了
			yield break;
		}
		
		// 位置情報の取得に失敗したらエラー
		if (Input.location.status != LocationServiceStatus.Running)
		{
			// 位置情報取得失敗
			CurrentStatus = STATUS.FAILED;
			// 取得完了後処理を呼び出し
			if(onComplete != null)
			{
				onComplete();
			}
			// 処理終了
			yield break;
		}
		
		// 緯度を取得
		this.Latitude = Input.location.lastData.latitude;
		// 経度を取得
		this.Longitude = Input.location.lastData.longitude;
		
		// 位置情報の取得を停止
		Input.location.Stop();
		// 位置情報取得完了
		CurrentStatus = STATUS.COMPLETE;
		// 取得完了後処理を呼び出し
		if(onComplete != null)
		{
			onComplete();
		}
		// 処理終了
		yield break;
	}

	/// <summary>
	/// 位置情報取得が完了したかを受け取る.
	/// </summary>
	/// <returns>The completed.</returns>
	public YieldInstruction IsCompleted() {
		// Each call starts a new waiting coroutine and returns it, so callers can yield on it.
		return StartCoroutine(WaitCompleteAcquringLocation());
	}

	/// <summary>
	/// 位置情報取得の完了を待つ.
	/// </summary>
	/// <returns>The complete acquring location.</returns>
	IEnumerator WaitCompleteAcquringLocation() {
		// Returns at once for any status other than ACQUIRING, including NONE when no attempt was
		// started.
		while (this.CurrentStatus == STATUS.ACQUIRING) {
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// 位置情報のハッシュ値を取得.
	/// </summary>
	/// <returns>The location data hash.</returns>
	public string GenerateLocationDataHash()
	{
		// 値をハッシュ化
		string lat_lng_str = this.Latitude.ToString() + this.Longitude.ToString();
		// The coordinates are joined with no separator using the current culture's number format;
		// for example 35.5 and 139.25 give "35.5139.25". The 16-byte digest is written as 32
		// lowercase hex characters.
		byte[] md5_byte = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(lat_lng_str));
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for(int i = 0; i < md5_byte.Length ; i++){
			sb.Append(md5_byte[i].ToString("x2"));
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// 位置情報付加文字列の生成.
	/// 仕様が変更されるとフォーマットが変わる可能性があるので、取扱には注意すること。
	/// GenerateLocationDataHashはサーバに不正が無いかどうかを知らせるための検証情報。
	/// サーバは検証した後、情報が正しくない場合は、
	/// 位置情報取得がオンの状態でクエストを受けさせない、
	/// 次回ログイン時に強制的にログアウトさせる等の処理が実施されることになっている。
	/// </summary>
	/// <returns>The location hash.</returns>
	public string GenerateLocationOption() {
		// Produces "latitude:longitude:hash", with both numbers formatted under the current
		// culture.
		return string.Format("{0}:{1}:{2}", Latitude, Longitude, GenerateLocationDataHash());
	}
}
