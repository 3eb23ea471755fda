/*
 * Drives an area-screen receptionist built on a legacy Animation component: it holds an idle clip
 * and plays a random voice from the inspector-configured voice sets on a tap, on the first area
 * entry or on a location selection. A tap or entry runs StartTapAnim, which plays the voice,
 * cross-fades to the tap clip, waits for it to end and cross-fades back to idle. playingVoiceTimer
 * is set from the chosen voice's recastTime and counted down in Update. While that timer is
 * positive, or while the last started clip is not an idle one, further tap and entry sequences are
 * ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エリア画面受付キャラクター
/// </summary>
public class UI_AreaReceptionCharacter : UI_AreaReceptionActor {
	//----------------------------------------------------------
	// ●Define、構造体
	//==========================================================
	/// <summary>
	/// ボイス識別子
	/// </summary>
	public enum VoiceType {
		Tap,
		Enter,
		SelectLocation,
		SelectLocationEventBoad,
	}
	[System.Serializable]
	public class Voice {
		public string name;
		public float recastTime = 1f;
	}

	[System.Serializable]
	public class VoiceSet {
		public VoiceType type;
		public List<Voice> voiceList;
		/// <summary>
		/// Null or empty names are returned unchanged; any other name is mapped through
		/// AssetModel.Sound.GetAssetPath.
		/// </summary>
		public string GetVoicePath(string str) {
			if (!string.IsNullOrEmpty(str)){
				str = AssetModel.Sound.GetAssetPath(str);
			}
			return str;
		}
		/// <summary>
		/// Entries with an empty name are skipped, and duplicates are removed only within this set,
		/// after mapping, so names a, a, b give two paths.
		/// </summary>
		public List<string> GetVoicePaths() {
			List<string> paths = new List<string>();
			if (voiceList != null) {
				for (int i = 0; i < voiceList.Count; i++) {
					if (!string.IsNullOrEmpty(voiceList[i].name)) {
						string path = GetVoicePath(voiceList[i].name);
						if (!paths.Contains(path)) {
							paths.Add(path);
						}
					}
				}
			}
			return paths;
		}
	}

	//----------------------------------------------------------
	// ○Const、readonly
	//==========================================================
	//! アニメーションクリップ名
	readonly string ANIM_NAME_HEAD_IDLE = "idle";
	readonly string ANIM_NAME_HEAD_TAP = "tap";

	//----------------------------------------------------------
	// ●Field
	//==========================================================
	[SerializeField]
	private Animation anim;		//!< Unity3Dアニメーションコンポーネント
	[SerializeField]
	private List<VoiceSet> voices;	//!< ボイス

	/// <summary>
	/// Remaining voice lock in seconds; -1 means no lock, and any value above zero blocks new tap
	/// sequences.
	/// </summary>
	float playingVoiceTimer = -1f;

	/// <summary>
	/// Name of the clip last passed to PlayAnim; IsPlayingIdle checks its prefix instead of asking
	/// the Animation component which clip runs.
	/// </summary>
	string playingAnimName = string.Empty;

	/// <summary>
	/// Cleared by the first OnCompleteOpenArea call, whatever place that call reports.
	/// </summary>
	bool isFirstEnter = true;

	//----------------------------------------------------------
	// ●プロパティ
	//==========================================================
	//! Idling以外のアニメーション中か？
	private bool isPlayingAnim {
		// True whenever anim is missing, is not playing, or the last started clip does not begin
		// with idle, so a stopped Animation also counts as busy.
		get {
			return !IsPlayingIdle();
		}
	}

	private bool isPlayingVoice {
		get {
			return playingVoiceTimer > 0f;
		}
	}

	private bool isPlaying {
		get {
			return isPlayingAnim || isPlayingVoice;
		}
	}


	//----------------------------------------------------------
	// ○基本I/Fメソッド
	//==========================================================
	public override void Setup() {
		playingVoiceTimer = -1f;
		// 待機開始
		string animName = ANIM_NAME_HEAD_IDLE + "0";
		// Plain Play instead of CrossFade, so idle0 starts at full weight at once.
		if (HasAnimation(animName)) {
			PlayAnim(animName, false);
		}
	}
	
	public void Update(){
		if (isPlayingVoice) {
			// Counts down with the 3D time delta and is pinned to -1 once below zero; with
			// recastTime 1 the lock ends after one second of that delta.
			playingVoiceTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if (playingVoiceTimer < 0f) {
				playingVoiceTimer = -1f;
			}
		}
	}

	//----------------------------------------------------------
	// ○その他 I/Fメソッド
	//==========================================================
	/// <summary>
	/// ボタン
	/// </summary>
	/// <param name="obj">押されたオブジェクト名を取得するため</param>
	public void OnButton(GameObject obj){
 		StartCoroutine(StartTapAnim(VoiceType.Tap));
	}

	IEnumerator StartTapAnim(VoiceType vType) {
		// A running voice or non-idle clip aborts the whole sequence, voice included, so rapid
		// taps do not stack.
		if (isPlaying) {
			yield break;
		}

		// The voice starts before the clip check, so it still plays when tap0 is absent; the
		// coroutine then ends without returning to idle.
		PlayVoice(vType);

		string tAnimName = ANIM_NAME_HEAD_TAP + "0";
		if (HasAnimation(tAnimName)) {
			PlayAnim(tAnimName, true);
		}
		else {
			yield break;
		}

		// 終了まで待つ
		while (anim.IsPlaying(tAnimName)) {
			// One frame per check until the tap clip stops; the idle cross-fade below starts only
			// after that.
			yield return null;
		}

		// Idle開始
		string aAnimName = ANIM_NAME_HEAD_IDLE + "0";
		if (HasAnimation(aAnimName)) {
			PlayAnim(aAnimName, true);
		}
	}

	#region Privateメソット
	/// <summary>
	/// animation開始
	/// </summary>
	/// <param name="name"></param>
	bool PlayAnim(string name, bool enableCrossFade = false) {
		if (!HasAnimation(name)) {
			return false;
		}

		playingAnimName = name;

		if (enableCrossFade) {
			anim.CrossFade(name);
		}
		else {
			anim.Play(name);
		}

		return true;
	}

	void PlayVoice(VoiceType type) {
		if (voices != null) {
			for (int i = 0; i < voices.Count; i++) {
				if (voices[i] != null && voices[i].type == type && voices[i].voiceList != null) {
					// Every set whose type matches plays one random voice, and the timer keeps the
					// last played voice's recastTime. The timer is not reset here, so a type with
					// no playable voice leaves a running lock as it is.
					int index = Random.Range(0, voices[i].voiceList.Count);
					Voice v = voices[i].voiceList[index];
					if (v != null && !string.IsNullOrEmpty(v.name)) {
						Singleton<SoundManager>.I.PlaySplitSEAsVoice(v.name);
						playingVoiceTimer = v.recastTime;
					}
				}
			}
		}
	}

	/// <summary>
	/// アニメーションを持っているか？
	/// </summary>
	bool HasAnimation(string name){
		if (anim != null) {
			foreach (AnimationState state in anim) {
				if (state != null && state.name == name) {
					return true;
				}
			}
		}
		return false;
	}

	bool HasVoice(VoiceType type) {
		if (voices != null) {
			for (int i = 0; i < voices.Count; i++) {
				// A matching set with a non-null list counts even when that list is empty.
				if (voices[i] != null && voices[i].type == type && voices[i].voiceList != null) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 再生中のアニメーションがIdleか？
	/// </summary>
	/// <returns></returns>
	bool IsPlayingIdle(){
		if (anim != null) {
			// Prefix match, so idle0 and any other clip name starting with idle count as idle.
			if (anim.isPlaying && playingAnimName.StartsWith(ANIM_NAME_HEAD_IDLE)) {
				return true;	
			}
		}
		return false;
	}
	#endregion

	/// <summary>
	///	使用アセットのパスを取得
	/// </summary>
	/// <returns>アセットのパス</returns>
	public override List<string> GetAssetPaths(){
		return GetVoicePaths();
	}

	public List<string> GetVoicePaths() {
		List<string> paths = new List<string>();
		if (voices != null) {
			for (int i = 0; i < voices.Count; i++) {
				// Sets are concatenated without de-duplication across sets, so a voice listed in
				// two sets appears twice.
				paths.AddRange(voices[i].GetVoicePaths());
			}
		}
		return paths;
	}

	public override void OnSelectLocation(LocationModel.Param loc) {
		if (loc != null) {
			// Board quest locations use the event board voice type; a null location plays nothing.
			if (!loc.IsBoardQuest) {
				PlayVoice(VoiceType.SelectLocation);
			}
			else {
				PlayVoice(VoiceType.SelectLocationEventBoad);
			}
		}
	}

	public override void OnCompleteOpenArea(UI_Area.Place place) {
		// 初回エリア出入りしかしない
		if (!isFirstEnter){
			return;
		}
		isFirstEnter = false;
		// エリアのみ
		if (place != UI_Area.Place.Map || !HasVoice(VoiceType.Enter)) {
			return;
		}
		// Reached only on the first call, for the Map place, when an Enter voice set exists; a
		// first call for any other place uses up the only chance.
		StartCoroutine(StartTapAnim(VoiceType.Enter));
	}
}
