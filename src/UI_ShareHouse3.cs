/*
 * Runs the share house overlay on the area map. It plays the open tweens of its panels while a
 * status is loaded, the area is at the map place and no roulette plays, and it plays the close
 * tweens otherwise. Start collects tween pairs, subscribes Setup to share house status changes and
 * runs it once; Setup caches the status and current area that Update tests every frame. An option
 * panel toggles through OnOption, and the help, top view and view mode handlers reuse the cached
 * area and stand down during camera control or roulette.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ShareHouse3 : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_uiBase;

	[SerializeField]
	private GameObject m_optionRoot;

	private UITweener m_optionOpen;

	private UITweener m_optionClose;

	private bool m_optionOpened;

	private ShareHouseStatusModel.Param m_status;

	private UI_Area m_area;

	private bool m_uiOpened;

	protected List<UITweener> m_openTween = new List<UITweener>();

	protected List<UITweener> m_closeTween = new List<UITweener>();

	protected void Start()
	{
		GameObject[] uiBase = this.m_uiBase;
		for (int i = 0; i < (int)uiBase.Length; i++)
		{
			GameObject gameObject = uiBase[i];
			UITweener[] components = gameObject.gameObject.GetComponents<UITweener>();
			// Each panel must carry its open tweener first and its close tweener second; component
			// order alone decides which is which.
			this.m_openTween.Add(components[0]);
			this.m_closeTween.Add(components[1]);
		}
		UITweener[] components2 = this.m_optionRoot.GetComponents<UITweener>();
		this.m_optionOpen = components2[0];
		this.m_optionClose = components2[1];
		this.m_optionOpen.ResetToBeginning();
		this.m_optionOpened = false;
		Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus += new Action(this.Setup);
		this.Setup();
	}

	private void OnEnable()
	{
		// Start runs after the first OnEnable, so the tweeners can still be null here.
		if (this.m_optionOpen != null)
		{
			this.m_optionOpen.ResetToBeginning();
			this.m_optionOpen.enabled = false;
		}
		if (this.m_optionClose != null)
		{
			this.m_optionClose.enabled = false;
		}
		this.m_optionOpened = false;
		Gesture.onShortTapE += this.OnTap;
	}

	private void OnDisable()
	{
		Gesture.onShortTapE -= this.OnTap;
	}

	protected void OnDestroy()
	{
		if (Singleton<GlobalDataManager>.IsValid())
		{
			Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus -= new Action(this.Setup);
		}
	}

	private void Setup()
	{
		ShareHouseStatusModel.Param shareHouseStatus = Singleton<GlobalDataManager>.I.ShareHouseStatus;
		if (shareHouseStatus == null)
		{
			return;
		}
		this.m_area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
		this.m_status = shareHouseStatus;
	}

	protected void Update()
	{
		// Tweens replay only when visibility flips, so a steady state does not restart them every
		// frame.
		bool flag = this.m_status != null && this.m_area && this.m_area.CurrentPlace == UI_Area.Place.Map && !(Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette());
		if (flag != this.m_uiOpened)
		{
			foreach (UITweener current in this.m_openTween)
			{
				current.enabled = flag;
				if (current.enabled)
				{
					current.ResetToBeginning();
					current.PlayForward();
				}
			}
			foreach (UITweener current2 in this.m_closeTween)
			{
				current2.enabled = !flag;
				if (current2.enabled)
				{
					current2.ResetToBeginning();
					current2.PlayForward();
				}
			}
			this.m_uiOpened = flag;
		}
		// The area's AreaWVBtn is hidden again on every frame while this overlay runs.
		if (this.m_area != null && this.m_area.AreaWVBtn != null)
		{
			this.m_area.AreaWVBtn.SetHideFlag(true);
		}
	}

	private void OnTap(Vector2 pos)
	{
		// Taps that hit a UI collider belong to that control; only taps on empty space close the
		// option panel.
		if (UICamera.lastHit.collider != null)
		{
			return;
		}
		if (!this.m_optionOpened)
		{
			return;
		}
		this.CloseOption();
	}

	private void OnOption()
	{
		// After a toggle exactly one of the two tweeners is enabled, and it replays from its
		// start.
		this.m_optionOpened = !this.m_optionOpened;
		this.m_optionOpen.enabled = this.m_optionOpened;
		if (this.m_optionOpen.enabled)
		{
			this.m_optionOpen.ResetToBeginning();
			this.m_optionOpen.PlayForward();
		}
		this.m_optionClose.enabled = !this.m_optionOpened;
		if (this.m_optionClose.enabled)
		{
			this.m_optionClose.ResetToBeginning();
			this.m_optionClose.PlayForward();
		}
	}

	private void CloseOption()
	{
		// Forcing the flag to true makes the toggle land on closed, so the close tween plays
		// whether or not the panel was open.
		this.m_optionOpened = true;
		this.OnOption();
	}

	protected void OnHelp()
	{
		this.CloseOption();
		if (this.m_area.m_MapInfo.IsCameraControl())
		{
			return;
		}
		if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette())
		{
			return;
		}
		if (this.m_area.AreaWVBtn != null)
		{
			this.m_area.AreaWVBtn.OnButton(base.gameObject);
		}
	}

	protected void OnTopView()
	{
		this.CloseOption();
		if (this.m_area.m_MapInfo.IsCameraControl())
		{
			return;
		}
		if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette())
		{
			return;
		}
		// Uses the first model object that offers a map camera transform; if none does, the camera
		// stays where it is.
		Transform transform = (from mo in this.m_area.m_modelObjects
		select mo.Value.GetMapCameraTransform() into m
		where m != null
		select m).FirstOrDefault<Transform>();
		if (transform != null)
		{
			this.m_area.m_MapInfo.MoveTo(transform, 1f);
		}
	}

	private void OnViewMode()
	{
		if (this.m_area.m_MapInfo.IsCameraControl())
		{
			return;
		}
		if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette())
		{
			return;
		}
		// Adds a new view-mode component on a fresh child of the current area, showing all parts;
		// unlike the help and top view handlers, it leaves the option panel as it is.
		UI_Area area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
		GameObject gameObject = new GameObject("viewMode");
		gameObject.transform.parent = area.transform;
		area.m_AreaViewMode = gameObject.AddComponent<UI_AreaViewMode>();
		area.m_AreaViewMode.SetViewMode((int)UI_AreaViewMode.Parts.ALL);
	}
}
