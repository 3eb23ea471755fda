/*
 * Adds helpers that build UI from prefabs, run a cutscene on behalf of a talk, and query physics,
 * tables and animations for gameplay code. The cutscene path hides the talk and UI cameras while
 * it plays, and on completion restores them and advances the talk.
 */
using System;
using UnityEngine;

/// <summary>
/// 汎用処理
/// </summary>
public static partial class Util
{
	/// <summary>
	/// 全画面ムービー再生
	/// </summary>
	public static void PlayFullScreenMovie(string movieName)
	{
		Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.Full);
	}

	/// <summary>
	/// 会話ダイアログを作成する
	/// </summary>
	public static UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		// Instantiated at the root and then re-parented; local scale is reset to one so the dialog
		// takes its size from the parent.
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		return obj.GetComponent<UI_SimpleTalk>();
	}

	/// <summary>
	/// カットシーン再生 (トークからのリクエスト)
	/// </summary>
	/// <param name="owner">リソースの所有者</param>
	/// <param name="onBeforeCutScene">再生直前</param>
	/// <param name="onFinishCutScene">再生終了後</param>
	public static void SimplePlayCutScene(UI_Talk.OpenCutSceneRequest request, MonoBehaviour owner, Action onBeforeCutScene, Action onFinishCutScene)
	{
		// 再生するBGMの指定がない場合、BGMを停止
		if (request.bgmIndex == SoundManager.BGM.None)
		{
			Singleton<SoundManager>.I.StopBGM();
		}
		else
		{
			Singleton<SoundManager>.I.Play(request.bgmIndex);
		}

		string pathCutScene = request.pathCutScene;
		UI_Talk talk = request.talk;
		// The BGM change above still happens when the request has no talk; everything after needs
		// it.
		if (talk == null) return;

		SafeInvoke(onBeforeCutScene);

		// 演出中は表示を消しておく
		talk.gameObject.SetActive(false);
		Singleton<UIManager>.I.UICamera.gameObject.SetActive(false);
		Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(false);

		// 演出中のSE
		if (request.isSpitSE)
		{
			Singleton<SoundManager>.I.PlaySplitSE(request.seName, true);
		}
		else
		{
			Singleton<SoundManager>.I.PlaySE(request.seName, true);
		}

		// カットシーン再生
		UnityEngine.Object obj = Singleton<ResourceManager>.I.Load(pathCutScene);
		GameObject cutScene = UnityEngine.Object.Instantiate(obj) as GameObject;
		Singleton<CutSceneManager>.I.Play(cutScene, null, true);

		if (!string.IsNullOrEmpty(request.actionFile))
		{
			Singleton<CutSceneManager>.I.SetActionObjectTable(request.actionFile);
		}

		// カメラが邪魔しないよう下にずらす
		cutScene.transform.localPosition = Vector3.down * 2000.0f;

		// スリープさせない
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0.0f);

		// Assigning onComplete replaces any earlier handler; it undoes the hiding above, restores
		// a 30 second sleep timeout, unloads the cutscene for owner, and calls onFinishCutScene
		// before showing the talk and moving it to its next line.
		Singleton<CutSceneManager>.I.onComplete = () =>
		{
			// 再生し終えたらトークを再開
			Singleton<SoundManager>.I.StopSELoop();
			Singleton<UIManager>.I.UICamera.gameObject.SetActive(true);
			Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(true);
			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30.0f);
			Singleton<ResourceManager>.I.Unload(pathCutScene, owner);
			SafeInvoke(onFinishCutScene);
			talk.gameObject.SetActive(true);
			talk.Next();
		};
	}

	/// <summary>
	/// 種別とサブタイプが一致する場合のみアクションスキルのテーブルデータを返す
	/// </summary>
	public static ActionSkillTable.Data GetActionSkillTableData(int skillId, int type, int subType)
	{
		ActionSkillTable.Data data = GetActionSkillTableData(skillId);
		// Returns null for an unknown id or when type or subType differs.
		if (data == null || data.type != type || data.subType != subType) return null;
		return data;
	}

	/// <summary>
	/// キャラクターの当たり(CharacterController)のカプセルを direction へ distance 動かしたときに当たるものを調べる
	/// </summary>
	public static bool CapsuleCastForCharacter(Character chara, Vector3 direction, float distance, int layerMask, out RaycastHit hit)
	{
		CharacterController cc = chara.characterController;
		float radius = chara.GetRadius();
		// The cast spans the capsule's sphere centers: half height minus radius, never negative.
		// E.g. height 2, baseScale 1, radius 0.5 gives 0.5, so the spheres sit 0.5 above and below
		// center; without a CharacterController both coincide at GetCenterPosition.
		float halfHeight = (cc != null) ? Mathf.Max(cc.height * chara.baseScale * 0.5f - radius, 0.0f) : 0.0f;
		Vector3 center = (cc != null) ? chara.transform.TransformPoint(cc.center) : chara.GetCenterPosition();
		Vector3 up = chara.transform.up * halfHeight;
		return Physics.CapsuleCast(center - up, center + up, radius, direction, out hit, distance, layerMask);
	}

	/// <summary>
	/// アトラスを複製し、マテリアルのシェーダーを差し替える（不要になったら複製の gameObject を破棄すること）
	/// </summary>
	public static UIAtlas CreateOtherShaderAtlas(UIAtlas src, Shader shader)
	{
		if (src == null) return null;
		UIAtlas atlas = UnityEngine.Object.Instantiate(src);
		// The material is copied so the source atlas keeps its shader; the caller owns the new
		// atlas and its material.
		Material material = new Material(src.spriteMaterial);
		material.shader = shader;
		atlas.spriteMaterial = material;
		return atlas;
	}

	/// <summary>
	/// 対象以下のアニメーションを、それぞれ index 番目のクリップで再生する（顔Optionの目パチ等）
	/// </summary>
	public static void PlayTargetObjectAnimation(this Transform target, int index)
	{
		foreach (Animation anim in target.GetComponentsInChildren<Animation>(true))
		{
			int i = 0;
			foreach (AnimationState state in anim)
			{
				// index counts clips in each Animation's own enumeration order; an index past the
				// last clip plays nothing for that Animation.
				if (i++ == index)
				{
					anim.Play(state.name);
					break;
				}
			}
		}
	}
}
