/*
 * Museum projector building that, when actioned, turns the camera onto itself and opens the museum
 * theater UI, locking its own targeting until the theater closes. OpenTheater creates the UI
 * prefab under the town panel, and both closing it and a scene change destroy it through
 * DestroyTheater.
 */
using System;
using UnityEngine;

public class MuseumProjecter : TargetableBuilding
{
	public bool isTargetableLock;

	private GameObject theterObj;

	private UI_Museum theaterTop;

	private void Start()
	{
	}

	/// <summary>
	/// Targetable only when neither locked nor in the museum-appear tutorial talk, the opposite of
	/// MuseumBase.
	/// </summary>
	protected override void Update()
	{
		if (this.isTargetableLock)
		{
			this.IsTargetable = false;
		}
		else if (Singleton<GlobalDataManager>.I.tutorialTalkMuseumAppear)
		{
			this.IsTargetable = false;
		}
		else
		{
			this.IsTargetable = true;
		}
	}

	public override void BuildingAction()
	{
		if (Singleton<CharacterManager>.I.myChara != null)
		{
			// Records the player's position in GlobalDataManager before the view changes.
			Singleton<GlobalDataManager>.I.m_LastBasementPosition = Singleton<CharacterManager>.I.myChara.transform.position;
		}
		Singleton<TownManager>.I.MainMenu.SetMuseumItemObject(false);
		Singleton<TownManager>.I.ShowWalkCharasEventIcon(false);
		this.isTargetableLock = true;
		Singleton<TownManager>.I.CancelSelectBuilding(null, true);
		Singleton<TownManager>.I.BuildingLook(this, delegate
		{
			this.OpenTheater(delegate
			{
			}, delegate
			{
				// Closing the theater restores targeting, the building look and the icons hidden
				// above.
				this.isTargetableLock = false;
				Singleton<TownManager>.I.BuildingLookClose();
				Singleton<TownManager>.I.MainMenu.SetMuseumItemObject(true);
				Singleton<TownManager>.I.ShowWalkCharasEventIcon(true);
			});
		});
	}

	public void OpenTheater(Action onComplete, Action onClose = null)
	{
		// Any earlier theater is destroyed first, so a projector keeps at most one.
		if (this.theterObj != null)
		{
			UnityEngine.Object.Destroy(this.theterObj.gameObject);
			this.theaterTop = null;
		}
		this.theterObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Museum"));
		this.theaterTop = this.theterObj.GetComponent<UI_Museum>();
		this.theterObj.transform.parent = Singleton<TownManager>.I.TownPanel.transform;
		this.theterObj.transform.localPosition = Vector3.zero;
		this.theterObj.transform.localScale = Vector3.one;
		this.theaterTop.Open(delegate
		{
			this.DestroyTheater();
			if (onComplete != null)
			{
				onComplete();
			}
			if (onClose != null)
			{
				onClose();
			}
		});
		// Replaces the scene-change hook so that a scene switch destroys the theater and then
		// continues through the passed callback.
		Singleton<OutGameManager>.I.m_OnChangeScene = delegate(Action oncomplete)
		{
			this.DestroyTheater();
			if (oncomplete != null)
			{
				oncomplete();
			}
		};
	}

	public void DestroyTheater()
	{
		UnityEngine.Object.Destroy(this.theterObj.gameObject);
		this.theaterTop = null;
	}

	public override Vector3 GetMoveCameraPos()
	{
		Vector3 result;
		string name = this.ModelObject.gameObject.name;
		// Uses a child named moveCameraPos under the model when present, otherwise the base
		// position.
		if (base.gameObject.transform.Find(name + "/moveCameraPos") != null)
		{
			result = base.gameObject.transform.Find(name + "/moveCameraPos").gameObject.transform.position;
		}
		else
		{
			result = base.GetMoveCameraPos();
		}
		return result;
	}
}
