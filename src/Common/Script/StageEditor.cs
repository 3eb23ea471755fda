/*
 * Sets up a stage-editing session and keeps the most recently enabled component in a static
 * instance reference. Start waits for the splash to exist and then destroys it without a fade. It
 * then requests the card defaults, the stage environment data and the effects. The weapon model is
 * loaded only from inside the Effect load callback, so isValid turns true only after both loads
 * finish. It also places a virtual joystick in the common UI. Cleanup drops the scene references
 * held by the editor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageEditor : MonoBehaviour {

	//-------------------------------------------
	//プロパティ
	//-------------------------------------------
	public static StageEditor		Instance { get { return instance; } }

	//-------------------------------------------
	//関数
	//-------------------------------------------
	public static bool IsValid() { 
		return null != instance;
	}

	private void OnEnable() {
		//----------------------------------------------
		//Instance参照変数に自分を格納する
		//既に他のインスタンスが格納されている場合は
		//格納されているインスタンスを削除する
		//----------------------------------------------

		if (null != instance && this != instance) {
			if (Application.isPlaying) {
				Destroy(instance);
			} else {
				DestroyImmediate(instance);
			}
		}

		instance = this;
	}

	/// <summary>
	/// Clears the reference unconditionally, even when this object is not the stored instance.
	/// </summary>
	private void OnDisable() {
		//Instance参照変数に格納されている参照を削除する
		instance = null;
	}

	//----------------
	//演出再生編集
	//----------------

	private IEnumerator Start()
	{
		//スプラッシュが読み込まれるまで待つ
		while(null == Splash.Instance)
		{
			yield return null;
		}
		
        //仮置きのため、形が崩れているのでスプラッシュを消す
		Destroy(Splash.Instance.gameObject);

		// A default card with the long weapon class and motion type is used as the data the
		// character defaults are loaded for.
		CardModel.Param card = new CardModel.Param();
		card.weaponClass = (int)eOwnWeaponClass.LONG;
		card.motionType = (int)eWeaponMotionType.LONG;
		this.StartCoroutine(Singleton<CharacterManager>.I.LoadCardDefaultData(card));

		Singleton<GlobalDataManager>.I.LoadStageEnvironmentDataRequest();

		Singleton<EffectManager>.I.LoadRequest();

		// The weapon model load is nested in the Effect callback, so isValid is set only after
		// both loads complete.
		Singleton<ResourceManager>.I.LoadAsyncRequest("Effect", Singleton<GlobalDataManager>.I, (assets) => {
			this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(WeaponModel.GetModelPath(10000), this, (asset) => {
				this.isValid = true;
			}, true, false, true, false));
		}, false, false, true);

		// The joystick prefab is parented under object layer 9, then reset to zero position and
		// unit scale.
		VirtualStick = ((GameObject)Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick"))).GetComponent<VirtualStick>();
		this.VirtualStick.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[9].transform;
		this.VirtualStick.transform.localPosition = Vector3.zero;
		this.VirtualStick.transform.localScale = Vector3.one;
	}

	private void OnDestroy()
	{
	}

	public void Cleanup()
	{
		this.player = null;
		this.playerStart = null;
		this.data = null;
	}

	//-------------------------------------------
	//メンバ変数
	//-------------------------------------------
	public bool				isValid;
    private static StageEditor   instance;
	//--------------------------
	// シーン上のインスタンス
	//--------------------------
	[HideInInspector]
	public Player			player;
	[HideInInspector]
	public StageData		data;
	private PlayerStart		playerStart;
	private VirtualStick	VirtualStick { get; set; }
}
