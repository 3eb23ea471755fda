/*
 * Shows campaign messages in one label, starting with the longest. With two or more messages it
 * rotates through them, using a short fade out and fade in. Data comes from SetParams or model
 * events, and an empty or invalid message set destroys the object. SetUI stops any running
 * rotation before showing text. OnEnable calls it again so the rotation restarts after
 * reactivation, since Unity stops coroutines when the object is deactivated.
 */
using System;
using System.Collections;
using CoopPortal;
using UnityEngine;

namespace CoopPortal
{
	public class CampaignMessageView : MonoBehaviour, IView
	{
		private const string AssetPath = "UI/Prefabs/Coop/CampaignMessageView";
		private const string HideEaseName = "tweenHideCampaignMessage";
		private const string ShowEaseName = "tweenShowCampaignMessage";

		[SerializeField] private UISprite m_Bg;
		[SerializeField] private UILabel m_Label;

		private global::RoomModel.CampaignMessageData m_CampaignMessageData;
		private IEnumerator m_MessageEnumerator;

		private ViewManager m_Manager;

		private Coroutine m_FadeCoroutine;
		
		private Action onDestroySelfEvent;

		public void RegisterDestroyEvent(Action e)
		{
			// Handlers accumulate; all of them run once in OnDestroy and are then cleared.
			onDestroySelfEvent += e;
		}
		
		private void OnEnable()
		{
			if (m_CampaignMessageData == null || m_CampaignMessageData.messages.Count == 0)
			{
				return;
			}
			
			SetUI();
		}
			
		private void OnDestroy()
		{
			m_Manager.Unregister(this);

			if (onDestroySelfEvent != null)
			{
				onDestroySelfEvent();
				onDestroySelfEvent = null;
			}
		}

		public static GameObject CreatePrefab()
		{
			// Returns the loaded prefab asset itself, not an instance, or null when it cannot be
			// loaded.
			var obj = Resources.Load(AssetPath) as GameObject;
			if (obj == null)
			{
				return null;
			}

			return obj;
		}

		public void SetParams(EventCampaignMessageData campaignMessageData)
		{
			m_CampaignMessageData = campaignMessageData.Data;
			
			if (m_CampaignMessageData == null || m_CampaignMessageData.messages.Count == 0)
			{
				// With no messages there is nothing to show, so the view removes itself.
				Destroy(gameObject);
				return;
			}

			SetUI();
		}

		private void SetUI()
		{
			if (m_FadeCoroutine != null) // 既に時間操作しているコルーチンがあるなら停止する
			{
				StopCoroutine(m_FadeCoroutine);
			}
			iTween.StopByName(m_Label.gameObject, HideEaseName);
			iTween.StopByName(m_Label.gameObject, ShowEaseName);

			var maxStr = string.Empty;
			// Finds the longest message; because the comparison is strict, the first of several
			// equally long messages wins.
			for (var i = 0; i < m_CampaignMessageData.messages.Count; i++)
			{
				var msg = m_CampaignMessageData.messages[i];
				if (msg.Length > maxStr.Length)
				{
					maxStr = msg;
				}
			}
			
			m_MessageEnumerator = m_CampaignMessageData.messages.GetEnumerator();
			// Moves the enumerator onto the longest message so rotation continues from the entry
			// after it: for "a", "bbb", "cc" the order shown is "bbb", "cc", then "a" after
			// wrapping.
			while (m_MessageEnumerator.MoveNext())
			{
				if (m_MessageEnumerator.Current.ToString() == maxStr)
				{
					break;
				}
			}

			gameObject.SetActive(true);
			m_Label.text = m_MessageEnumerator.Current.ToString();
			m_Label.color = new Color(1f, 0.8392157f, 0.0f, 1f);

			// The background width is taken once here, from the label width plus 60, while the
			// longest message is shown.
			m_Bg.width = m_Label.width + 60;

			if (IsValidFade())
			{
				m_FadeCoroutine = StartCoroutine(FadeMessage());
			}
		}
		
		private bool IsValidFade()
		{
			return m_CampaignMessageData != null && m_CampaignMessageData.messages.Count > 1;
		}
		
		private IEnumerator FadeMessage()
		{
			while (true)
			{
				// Each cycle shows a message for 1.25 seconds, fades it out over 0.1 seconds,
				// swaps the text and fades back in, so the text changes about every 1.35 seconds.
				yield return new WaitForSeconds(1.25f);
				iTween.ValueTo(
					m_Label.gameObject,
					iTween.Hash(
						"name", HideEaseName,
						"from", 1f,
						"to", 0f,
						"time", 0.1f,
						"onupdate",(Action<float>) (v =>
						{
							m_Label.color = new Color(1f, 0.8392157f, 0.0f, v);
						}))
				);
				yield return new WaitForSeconds(0.1f);
				ShiftMessage();
				iTween.ValueTo(
					m_Label.gameObject,
					iTween.Hash(
						"name", ShowEaseName,
						"from", 0f,
						"to", 1f,
						"time", 0.1f,
						"onupdate", (Action<float>)(v =>
						{
							m_Label.color = new Color(1f, 0.8392157f, 0.0f, v);
						}))
				);
			}
		}

		private void ShiftMessage()
		{
			if (m_CampaignMessageData == null )
			{
				return;
			}
			if (m_MessageEnumerator == null)
			{
				return;
			}

			// At the end of the messages the enumerator is reset and advanced again, so the
			// rotation wraps to the first message.
			if (m_MessageEnumerator.MoveNext() == false)
			{
				m_MessageEnumerator.Reset();
				if (m_MessageEnumerator.MoveNext() == false)
				{
					return;
				}
			}

			m_Label.text = m_MessageEnumerator.Current.ToString();
		}

		public void RecvModelEvent(ModelEventBase evBase)
		{
			switch (evBase.GetEventId())
			{
				case ModelEventId.UpdateCampaignMessage:
					var evMsg = (UpdateCampaignMessageEvent) evBase;
					if (evMsg.CampaignMessage.IsValid() == false)
					{
						Destroy(gameObject);
						return;
					}

					SetParams(evMsg.CampaignMessage); 
					break;
				case ModelEventId.UpdateRaidBossStatus:
					var evRaid = (UpdateRaidBossStatusEvent) evBase;
					var pos = new Vector3(-360, 287, 0);
					// The view sits at y 287, or at y 167 when the raid boss data is valid.
					if (evRaid.RaidBoss.IsValidData())
					{
						// レイドゲージ表示中の場合は下げて表示
						pos.y = 167;
					}
					gameObject.transform.localPosition = pos;
					break;
			}
		}

		public void SetViewManager(ViewManager viewManager){
			m_Manager = viewManager;
		}
	}
}
