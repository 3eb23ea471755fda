/*
 * Abstract component that periodically builds a co-op event through the subclass's CreateCoopEvent
 * and broadcasts it to other players while the stage is under user control. Start launches one
 * endless coroutine, and OnEnable caches the owning StageObject for subclasses to use.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// コープイベント発火オブジェクト
/// </summary>
public abstract class CoopEventEmitter : UnityEngine.MonoBehaviour
{
	private const float DEFAULT_EMISSION_INTERVAL = 10.0f;	//! <<デフォルトの発生間隔

	[SerializeField]
	private float emissionInterval = CoopEventEmitter.DEFAULT_EMISSION_INTERVAL;	//! <<シーン内で設定するパケット送信間隔

	protected StageObject owner;

	/// <summary>
	/// 送信するイベントを生成する
	/// </summary>
	protected abstract Coop_Model_Base CreateCoopEvent();

	/// <summary>
	/// 送信間隔プロパティ
	/// </summary>
	public float EmissionInterval {
		get{ return this.emissionInterval; }
		set{ this.emissionInterval = value;}
	}
	
	/// <summary>
	/// イベントを送信するコルーチン
	/// </summary>
	private IEnumerator EmitCoopEvent(float interval)
	{
		while (true)
		{
			// While control is unavailable, the loop polls each frame and neither builds nor sends
			// an event.
			if (!Singleton<StageManager>.IsValid() || !Singleton<StageManager>.I.IsUserControlable())
			{
				yield return new WaitForEndOfFrame(); 
				continue;
			}

			var model = this.CreateCoopEvent();

			// A null event or a disconnected socket skips the send but still waits the full
			// interval.
			if (Singleton<ValnetixWebSocket>.I.IsConnected() && model != null)
			{
				try
				{
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast((Coop_Model_Base)model, model.GetType());
				}
				catch(System.Exception e)
				{
					
				}
			}

			yield return new WaitForSeconds(interval);
		}
	}

	void OnEnable()
	{
		this.owner = this.GetComponent<StageObject>();
	}

	void Start()
	{
		// The interval is read once here, so setting EmissionInterval later does not change the
		// running coroutine's period.
		StartCoroutine(this.EmitCoopEvent(this.emissionInterval));
	}
}
