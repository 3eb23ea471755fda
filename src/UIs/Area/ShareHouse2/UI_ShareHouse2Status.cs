/*
 * Shows the share-house status screen. Open stores the close callback and starts a coroutine that
 * requests status data, waits for the reply and stores it globally. It then loads every character
 * texture plus the status texture in one batch and lays out one item per character in a horizontal
 * row. Selecting an item highlights it, fills the name and parameter labels from a comma-separated
 * description and reloads the status image. The help handler reads the globally stored status, so
 * it does nothing until the coroutine has saved one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ShareHouse2Status : UI_ShareHouseSnsViewBase
{
#region Inspector Field
	[SerializeField]
	UI_ShareHouseStatusItem m_item = null;

	[SerializeField]
	UI_ShareHouseStatusItem m_item6chara = null;

	[SerializeField]
	UILabel[] m_paramLebels = null;

	[SerializeField]
	UITexture m_chara = null;

	[SerializeField]
	UILabel m_charaName = null;

	[SerializeField] 
	GameObject m_paramBase = null;
#endregion
#region Public Method
	public override bool CanClose()
	{
		return true;
	}

	public void Open(Action onClose, Action onComplete)
	{
		m_OnClose = onClose;

		StartCoroutine(_Open(onComplete));
	}
#endregion
#region Private Member

	IEnumerator _Open(Action onComplete)
	{
		m_chara.gameObject.SetActive(false);
		m_charaName.text = string.Empty;

		ShareHouseStatusModel.Param model = null;
		// Set inside the request callback; the loop below polls it once per frame instead of
		// blocking.
		var isFinished = false;
		ShareHouseStatusModel.RequestStatus((param) =>
		{
			isFinished = true;
			model = param;
		});

		while (!isFinished)
		{
			yield return null;
		}

		// A null result ends the coroutine here, so nothing is shown and onComplete is not
		// invoked.
		if (model == null)
		{
			yield break;
		}

		GlobalDataManager.I.SetSharehouseStatus(model);

		var prefab = m_item;
		var pos = new Vector3(-280f, -270f, 0f);
		var interval = new Vector3(140f, 0f, 0f);

		// Six characters use the narrower prefab and 120-unit steps from x = -300, spanning -300
		// to 300. Any other count uses 140-unit steps from -280, so five items land at -280, -140,
		// 0, 140 and 280.
		if (model.characters.Length == 6)
		{
			prefab = m_item6chara;
			pos = new Vector3(-300f, -270f, 0f);
			interval = new Vector3(120, 0f, 0f);
		}

		var charaPaths = model.characters.Select(o => o.GetTextureAssetPath()).ToList();
		// The status texture is appended last, so indices 0 to characters.Length - 1 of charaPaths
		// line up with model.characters in the loop below.
		charaPaths.Add(model.GetStatusTextureAssetPath());

		ResourceManager.I.LoadAsyncRequest(charaPaths, this, (assets) =>
		{
			// The view may be destroyed while loading, and Unity's overloaded == reports a
			// destroyed object as null.
			if (this == null)
			{
				return;
			}

			for (var i = 0; i < model.characters.Length; i++)
			{
				var texture2D = assets.results[charaPaths[i]].asset as Texture2D;
				var charaModel = model.characters[i];

				var instance = (GameObject)Instantiate(prefab.gameObject);
				instance.transform.SetParent(this.transform, false);
				instance.transform.localPosition = pos;
				pos += interval;

				var item = instance.GetComponent<UI_ShareHouseStatusItem>();
				item.Setup(charaModel, OnSelect, texture2D);
				m_items.Add(item);
			}

			var texture = assets.results[model.GetStatusTextureAssetPath()].asset as Texture2D;
			m_chara.mainTexture = texture;
			m_chara.gameObject.SetActive(true);

			Util.SafeInvoke(onComplete);
		});
	}

	void OnSelect(ShareHouseStatusModel.EventCharactorModel model)
	{
		foreach (var item in m_items)
		{
			item.SetSelect(item.Model == model);
		}

		m_charaName.text = model.statusName;

		// Without a description, only the name changes; the parameter labels, their base and the
		// image keep their previous state.
		if (string.IsNullOrEmpty(model.statusDescription))
		{
			return;
		}

		m_paramBase.SetActive(true);

		var splitCharacter = ",";

		var split = model.statusDescription.Split(splitCharacter.ToCharArray());
		// Labels beyond the split pieces keep their old text, and pieces beyond the labels are
		// ignored. For example, "A,B" with three labels changes only the first two.
		for (var i = 0; i < m_paramLebels.Length; i++)
		{
			if (i >= split.Length)
			{
				break;
			}

			m_paramLebels[i].text = split[i];
		}

		var path = model.GetStatusTextureAssetPath();
		ResourceManager.I.LoadAsyncRequest(path, this, (asset) =>
		{
			if (this == null)
			{
				return;
			}

			var texture = asset.asset as Texture2D;
			m_chara.mainTexture = texture;
			m_chara.gameObject.SetActive(true);
		});
	}

	void OnClose(GameObject button)
	{
		Util.SafeInvoke(m_OnClose);
	}

	void OnClickHelp(GameObject button)
	{
		if (GlobalDataManager.IsValid() == false)
		{
			return;
		}

		if (GlobalDataManager.I.ShareHouseStatus == null)
		{
			return;
		}

		if (string.IsNullOrEmpty(GlobalDataManager.I.ShareHouseStatus.statusHelp))
		{
			return;
		}

		var url = GlobalDataManager.GetNotificationUrl(GlobalDataManager.I.ShareHouseStatus.statusHelp);
		NotificationManager.I.Open(url);
	}
#endregion
	Action m_OnClose;
	/// <summary>
	/// Filled by the load callback in _Open. OnSelect walks this list so that only the item whose
	/// Model equals the chosen one shows its frame.
	/// </summary>
	readonly List<UI_ShareHouseStatusItem> m_items = new List<UI_ShareHouseStatusItem>();
}
