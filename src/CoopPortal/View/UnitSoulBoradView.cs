/*
 * Shows the soul board for one unit. Show hides the header and footer and requests editing for the
 * unit id given as its parameter. When an unlocked ChangeUnitSoulBoradLock event arrives, the
 * unit's assets are loaded and a Player model and a UI_UnitEnhanceTree are created under this
 * view. Closing the board sends CompleteEditSoulBoradViewEvent for the stored unit id. A locked
 * event closes the modal, and Hide then destroys both objects.
 */
using System;
using UnityEngine;
using System.Collections;

namespace CoopPortal
{
	public class UnitSoulBoradView : StackableViewBase
	{
		public const string AssetPath = @"UI/Prefabs/Coop/UnitSoulBoradView";
        UI_UnitEnhanceTree	m_SoulBorad;
		Player m_Player;
		/// <summary>
		/// Captured in Open so the close callback can report the unit without holding the model.
		/// </summary>
		ulong m_UcId;

		public override void RecvModelEvent (ModelEventBase evBase)
		{
			var evId = evBase.GetEventId ();
			switch(evId)
			{
			case ModelEventId.ChangeUnitSoulBoradLock:
			{
				var ev = (ChangeUnitSoulBoradLockEvent)evBase;
				if (!ev.IsLock)
				{
					this.Open(ev.Unit);
				}
				else
				{
					this.Close();
				}
			}
				break;
			}
		}

		public override IEnumerator Show(object param)
		{
		    try
		    {
				// If the parameter cannot be converted, for example a negative or non-numeric
				// value, the exception is swallowed: the header and footer stay as they were and
				// no request is sent.
				ulong ucid = Convert.ToUInt64(param);
				m_UIStacker.CommonActivator.SetHeaderEnable(false);
				m_UIStacker.CommonActivator.SetFooterEnable(false);
				m_Manager.SendViewEvent (new RequestEditSoulBoradViewEvent(ucid), ControllerFilter.All);
			}
		    catch (Exception)
		    {
		    }

			yield break;
		}

		public override IEnumerator Hide()
		{
			m_UIStacker.CommonActivator.SetHeaderEnable(true);
			m_UIStacker.CommonActivator.SetFooterEnable(true);
			ResourceDestroy();
			yield break;
		}

		private void Open(UnitModel unit)
		{
			m_UcId = unit.Param.UcId;
			StartCoroutine(_OpenImpl(unit));
		}

		private IEnumerator _OpenImpl(UnitModel unit)
		{
			// The character must finish loading before PopSoulBoardPlayer can create the model, so
			// this waits for the load coroutine.
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForSoulBoard(unit.Param));
			m_Player = CreateCharacter(unit);
			m_SoulBorad = CreateSoulBorad();
			SetCallback();
			m_SoulBorad.Open(m_Player, unit.Param);
		}

		private Player CreateCharacter(UnitModel unit)
		{
			// The model is placed on the "Player" layer, then parented and reset to this view's
			// local origin.
			Player player = Singleton<CharacterManager>.I.PopSoulBoardPlayer(unit.Param, Vector3.zero, 
			                                                                 Quaternion.identity, LayerMask.NameToLayer("Player"));
			player.gameObject.transform.parent = this.transform;
			player.gameObject.transform.localScale = Vector3.one;
			player.gameObject.transform.localPosition = Vector3.zero;
			player.gameObject.transform.localRotation = Quaternion.identity;
			return player;
		}
		
		private UI_UnitEnhanceTree CreateSoulBorad()
		{
			return UI_UnitEnhanceTree.Create(this.transform);
		}
	
		private void SetCallback()
		{
			// Closing the board only reports completion; the view itself is closed later by the
			// locked event.
			m_SoulBorad.m_OnClose = this.OnCloseSoulBorad;
		}

		private void Close()
		{
			m_UIStacker.CloseModal ();
		}

		private void ResourceDestroy()
		{
			Destroy(m_Player.gameObject);
			m_Player = null;
			Destroy(m_SoulBorad.gameObject);
			m_SoulBorad = null;
		}
		
		private void OnCloseSoulBorad()
		{
			m_Manager.SendViewEvent (new CompleteEditSoulBoradViewEvent(m_UcId), ControllerFilter.All);
		}
	}
}
