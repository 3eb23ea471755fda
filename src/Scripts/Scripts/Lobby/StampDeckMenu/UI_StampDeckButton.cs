/*
 * Drives a new-badge on the stamp deck button: SetStampNum flags new when the stamp count exceeds
 * the seen-id count, and LateUpdate shows the badge, animating it once.
 */
using System;
using UnityEngine;

public class UI_StampDeckButton : UI_NewIconButtonBase {
	private bool isNew;

	protected override void LateUpdate() {
		if( isNew ) {
			if( !newIconObject.activeSelf ) {
				newIconObject.SetActive( true );

				Vector3 scaleFrom = new Vector3( 1.25f, 0.5f, 1.0f );
				Vector3 scaleTo = Vector3.one;

				NewAnimation( scaleFrom, scaleTo, newIconObject, newShineIconObject );
			}
		} else {
			newIconObject.SetActive( false );
		}
	}

	public void SetNewIcon( bool enable ) {
		isNew = enable;
	}

	public void SetStampNum( int stampNum )
	{
		bool isNew = false;

		// For example, 8 stamps against 7 seen ids flags new; 7 does not.
		if( stampNum > Singleton<GlobalDataManager>.I.m_CommonSaveData.userSawStampIds.Count ) {
			isNew = true;
		}

		SetNewIcon( isNew );
	}

	protected override void OnButton() {
		base.OnButton();
	}

}
