/*
 * Plays a character-reveal effect for a card trade, then replaces it with a result page. Open
 * stores the close callback, copies the units and starts OpenGachaEffectPage_Impl by name. That
 * coroutine loads the effect prefabs and rarity textures, spawns two character copies of the first
 * unit, shows only cut 03 and waits for its animation. OnButton moves to the result page once the
 * effect has ended or skipping is allowed. OpenGachaResultPage_Impl fades out, stops the effect
 * coroutine by the same name, tears down the spawned objects and loaded assets, and opens
 * UI_CardTradeResult, whose callback ends in Close and the stored onClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UI_CardTrade : MonoBehaviour
{
	/// <summary>
	/// Page hidden as soon as the result page starts opening.
	/// </summary>
	[SerializeField]
	private GameObject m_PageActing = null;

	/// <summary>
	/// Rarity logo instance; the cut-03 character event receives it as its logo object.
	/// </summary>
	private GameObject m_ObjGachaEffectRarity = null;
	/// <summary>
	/// Silver and gold court textures, handed to the cut-02 court model event together with the
	/// rarity.
	/// </summary>
	private Texture m_TextureGachaRaritySilver = null;
	private Texture m_TextureGachaRarityGold = null;
	/// <summary>
	/// Set when the effect may be skipped before it ends; OnButton accepts a tap when this flag or
	/// m_bEndCharaGachaEffect is true.
	/// </summary>
	private bool m_bSkipCharaLast = false;
	/// <summary>
	/// Set only after cut 03's animation finishes and the cut animations have been stopped.
	/// </summary>
	private bool m_bEndCharaGachaEffect = false;
	private bool m_bNewChara = false;
	private GameObject m_ObjGachaBG = null;
	private Animation m_AnimGachaBG = null;
    
	/// <summary>
	/// Characters popped for cuts 02 and 03; depopped and cleared before each new effect and when
	/// the result page opens.
	/// </summary>
	private List<Player> m_Players = new List<Player>();

	/// <summary>
	/// Copy of the units passed to Open; the list object is reused and cleared before each refill,
	/// so the caller's list is not kept.
	/// </summary>
	private List<UnitModel.Param> m_Units = null;

	private GameObject m_ObjGachaEffectCut01;
	private GameObject m_ObjGachaEffectCut02;
	private GameObject m_ObjGachaEffectCut03;
	private GameObject m_ObjRainbowRune;
	/// <summary>
	/// Asset paths loaded for the current effect, kept so the same set can be unloaded on the next
	/// run or when the result page opens.
	/// </summary>
	private List<string> m_PathCharaEffect;

	private Action m_OnClese;

	/// <summary>
	/// The callback is stored before the coroutine starts, so it is in place when the result page
	/// calls Close. units must hold at least one entry, because the effect reads the first one.
	/// </summary>
	public void Open(List<UnitModel.Param> units, Action onClose)
	{
		m_OnClese = onClose;
		OpenGachaEffectPage(units);
	}
	
	private void OpenGachaEffectPage(List<UnitModel.Param> units)
	{
		if (m_Units == null)
		{
			m_Units = new List<UnitModel.Param>();
		}
		m_Units.Clear ();
		m_Units.AddRange(units);
			
		// Started by string name so OpenGachaResultPage_Impl can stop it with StopCoroutine using
		// the same name; Unity only stops string-started coroutines that way.
		StartCoroutine("OpenGachaEffectPage_Impl");
	}

	private IEnumerator OpenGachaEffectPage_Impl()
	{
        OutGameManager.I.Menu.CloseTopMenu();
		OutGameManager.I.Menu.CloseBottomMenu();

		// Reset to false for the effect; OpenGachaResultPage_Impl sets it back to true.
		UIManager.I.CommonUI.FrontalCollider = false;

		// Both flags are reset so a tap during loading cannot open the result page early.
		m_bSkipCharaLast = false;
		m_bEndCharaGachaEffect = false;

		// キャラガチャエフェクト
		Action<GameObject> SafeDestroy = (obj) =>
		{
			if (obj != null)
			{
				UnityEngine.Object.Destroy(obj);
				obj = null;
			}
		};
		// Leftover instances from a previous run are destroyed before new ones are created.
		SafeDestroy(m_ObjGachaEffectCut01);
		SafeDestroy(m_ObjGachaEffectCut02);
		SafeDestroy(m_ObjGachaEffectCut03);
		SafeDestroy(m_ObjGachaEffectRarity);
		SafeDestroy(m_ObjRainbowRune);

		// Assets from the previous run are unloaded before the same paths are loaded again; the
		// list object is kept and only emptied.
		if (m_PathCharaEffect != null)
		{
			if (m_PathCharaEffect.Count > 0)
			{
				ResourceManager.I.Unload(m_PathCharaEffect, this);
				Util.GCCollect();
			}
			m_PathCharaEffect.Clear();
		}
		else
		{
			m_PathCharaEffect = new List<string>();
		}
	
		string pathGachaEffectCut01 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01.prefab";
		string pathGachaEffectCut02 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut02.prefab";
		string pathGachaEffectCut03 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut03.prefab";
		string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity.prefab";
		string pathGachaSilverTexture = "OutGame/CharacterGacha/Texture/courtcol_silver.png";
		string pathGachaGoldTexture = "OutGame/CharacterGacha/Texture/courtcol_gold.png";
		var paths = new List<string>();
		paths.Add(pathGachaEffectCut01);
		paths.Add(pathGachaEffectCut02);
		paths.Add(pathGachaEffectCut03);
		paths.Add(pathGachaEffectRarity);
		paths.Add(pathGachaSilverTexture);
		paths.Add(pathGachaGoldTexture);

		AssetsModel assets = null;
		// Waits until the callback has filled assets; results are then indexed by the same path
		// strings used in the request.
		yield return StartCoroutine(ResourceManager.I.LoadAsync(
			paths, this, (a) => { assets = a; }, true, false, true, false));
        // Paths are recorded right after loading so the next run or the result page can unload
        // them.
        m_PathCharaEffect.AddRange(paths);

		m_TextureGachaRaritySilver = null;
		m_TextureGachaRarityGold = null;
		// The named children looked up below must exist in the prefabs, since .gameObject is read
		// directly on each lookup.
		m_ObjGachaEffectCut01 = Instantiate(assets.results[pathGachaEffectCut01].asset) as GameObject;
		GameObject objCourtModel01 = m_ObjGachaEffectCut01.transform.FindChild("ply_courtmodel").gameObject;
		m_ObjGachaEffectCut02 = Instantiate(assets.results[pathGachaEffectCut02].asset) as GameObject;
		GameObject objCourtModel02 = m_ObjGachaEffectCut02.transform.FindChild("ply_courtmodel").gameObject;
		m_ObjGachaEffectCut03 = Instantiate(assets.results[pathGachaEffectCut03].asset) as GameObject;
		Animation camAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
		m_ObjGachaEffectRarity = Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;

		// 背景の星(スター沢山)を表示非表示
		GameObject objLightBack03Star2 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star02").gameObject;
		GameObject objLightBack03Star3 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star03").gameObject;
		GameObject objLightBack03Star4 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star04").gameObject;
		GameObject objRearityStar1 = m_ObjGachaEffectRarity.transform.FindChild("star_01").gameObject;
		GameObject objRearityStar2 = m_ObjGachaEffectRarity.transform.FindChild("star_02").gameObject;
		GameObject objRearityStar3 = m_ObjGachaEffectRarity.transform.FindChild("star_03").gameObject;
		GameObject objRearityStar4 = m_ObjGachaEffectRarity.transform.FindChild("star_04").gameObject;
		GameObject objRearityStar5 = m_ObjGachaEffectRarity.transform.FindChild("star_05").gameObject;
		GameObject objRearityRainbow1 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_lune").gameObject;
		GameObject objRearityRainbow2 = m_ObjGachaEffectRarity.transform.FindChild("rainbow_highlune").gameObject;
		GameObject objRearityRainbow3 = m_ObjGachaEffectRarity.transform.FindChild("raobow_starlune").gameObject;
		GameObject objRearityNew = m_ObjGachaEffectRarity.transform.FindChild("new").gameObject;
		GameObject objRearityGet = m_ObjGachaEffectRarity.transform.FindChild("get").gameObject;

		// レアリティアイコン用テクスチャロード
		m_TextureGachaRaritySilver = assets.results [pathGachaSilverTexture].asset as Texture;
		m_TextureGachaRarityGold = assets.results [pathGachaGoldTexture].asset as Texture;

		// キャラガチャエフェクトで使用するオブジェクトを非表示にしておく
		objLightBack03Star2.gameObject.SetActive (false);
		objLightBack03Star3.gameObject.SetActive (false);
		objLightBack03Star4.gameObject.SetActive (false);
        m_ObjGachaEffectCut01.gameObject.SetActive (false);
        m_ObjGachaEffectCut02.gameObject.SetActive (false);
        m_ObjGachaEffectCut03.gameObject.SetActive (false);
		m_ObjGachaEffectRarity.gameObject.SetActive (false);

		// ユニットモデルロード
		var unit = m_Units[0];
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		units.AddRange (m_Units);
		
		// Characters from a previous run are removed before new ones are popped.
		m_Players.ForEach(x => CharacterManager.I.DePopCharacter(x, true));
		m_Players.Clear();
		
		int rarity = 0;
		// The cut-02 motion name uses fixed arguments, while the cut-03 names below are built from
		// the unit's motion type and weapon type.
		String animation2Name = Motion.GetAnimationNameByType(6,0,0,0,CardModel.Param.JobStyleScene.Gacha);
		String animation3SName = String.Empty;
		String animation3LName = String.Empty;
		String animation3CName = String.Empty;       
	
		// isNewChara is true whenever m_Units has entries; it decides below whether the effect may
		// be skipped.
		bool isNewChara = 0 < m_Units.Count;
		if (0 < m_Units.Count) {
			// All three cut-03 names share one base name: _s is played first, _l is cross-faded in
			// after it, and _cam drives the cut-03 camera.
			animation3SName = Motion.GetAnimationNameByType (3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, 0, CardModel.Param.JobStyleScene.Gacha) + "_s";
			animation3LName = Motion.GetAnimationNameByType (3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, 0, CardModel.Param.JobStyleScene.Gacha) + "_l";
			animation3CName = Motion.GetAnimationNameByType (3, (int)unit.Card.motionType, (int)unit.Weapon.WeaponType, 0, CardModel.Param.JobStyleScene.Gacha) + "_cam";
			rarity = unit.Card.rarity;
		}
		// Unit models must finish loading before PopGachaCharacter is called; CharacterManager is
		// initialised after loading.
		yield return StartCoroutine (CharacterManager.I.LoadUnitsCharaGacha(units, false));
		CharacterManager.I.Init ();


		// スフィア
		GameObject eventGameobj = objCourtModel01.gameObject;
		eventGameobj.AddComponent<GachaCharacterEvent>();
        
		// ユニット生成
		var playerCut02 = CharacterManager.I.PopGachaCharacter (unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut02.layer);		
		// Passes a null state with true, then parents the character under cut 02 and zeros its
		// local transform so it sits at the cut's origin.
		playerCut02.StateContext.SetState(null, true);
		m_Players.Add (playerCut02);
		playerCut02.transform.parent = m_ObjGachaEffectCut02.transform;
		playerCut02.transform.localPosition = Vector3.zero;
		playerCut02.transform.localScale = Vector3.one;
		playerCut02.transform.localRotation = Quaternion.identity;
		
		eventGameobj = objCourtModel02.gameObject;
		// The cut-02 court model event receives the rarity, the body mesh's material and both
		// court textures.
		GachaCharacterEvent charaEvent1 = eventGameobj.AddComponent<GachaCharacterEvent>();
		charaEvent1.Rarity = rarity;
		charaEvent1.RarityMaterial = objCourtModel02.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
		charaEvent1.SilverTexture = m_TextureGachaRaritySilver;
		charaEvent1.GoldTexture = m_TextureGachaRarityGold;

		// Cut 02 only gets the fixed motion and stays hidden; the playback below only uses cut 03.
		playerCut02.animation.AddClip(CharacterManager.I.LoadCharacterAnimation(animation2Name), animation2Name);
		playerCut02.gameObject.SetActive(false);

		var playerCut03 = CharacterManager.I.PopGachaCharacter (unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut03.layer);		
		playerCut03.StateContext.SetState(null, true);
		m_Players.Add (playerCut03);
		playerCut03.transform.parent = m_ObjGachaEffectCut03.transform;
		playerCut03.transform.localPosition = Vector3.zero;
		playerCut03.transform.localScale = Vector3.one;
		playerCut03.transform.localRotation = Quaternion.identity;
		// When a rune object exists, the character's weapon is removed and the rune is parented to
		// the right-hand attach point at zero local offset.
		if (null != m_ObjRainbowRune)
		{
		    // 虹色のルーンを持つ
            playerCut03.CleanupWeapon();
		    m_ObjRainbowRune.transform.parent = playerCut03.AttachHandR;
		    m_ObjRainbowRune.transform.localPosition = Vector3.zero;
		    m_ObjRainbowRune.transform.localScale = Vector3.one;
		    m_ObjRainbowRune.transform.localRotation = Quaternion.identity;
		}
	
		eventGameobj = playerCut03.gameObject;
		GachaCharacterEvent charaEvent2 = eventGameobj.AddComponent<GachaCharacterEvent>();
		// The cut-03 character event holds the rarity logo and the card id.
		charaEvent2.ObjLogo = m_ObjGachaEffectRarity;
		charaEvent2.CId = unit.Card.cId;
	
		playerCut03.animation.AddClip(CharacterManager.I.LoadCharacterAnimation(animation3SName), animation3SName);
		playerCut03.animation.AddClip(CharacterManager.I.LoadCharacterAnimation(animation3LName), animation3LName);
		playerCut03.gameObject.SetActive(false);

		// レアリティによって背景の星(スター沢山)を表示
		objRearityStar1.SetActive(false);
		objRearityStar2.SetActive(false);
		objRearityStar3.SetActive(false);
		objRearityStar4.SetActive(false);
		objRearityStar5.SetActive(false);
		objRearityRainbow1.SetActive(false);
		objRearityRainbow2.SetActive(false);
		objRearityRainbow3.SetActive(false);
		// Rarities 1 and 2 use backlight star02, 3 uses star03, 4 and any other value use star04.
		// With units present the matching star_01 to star_04 is shown, star_05 for any other value
		// such as 0 or 6, together with New and Get; the else branches show a rainbow marker
		// instead and hide New and Get.
		switch (rarity) {
		case 1:
			charaEvent2.ObjBackLight = objLightBack03Star2;
			if (0 < m_Units.Count)
			{
				objRearityStar1.SetActive (true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow1.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		case 2:
			charaEvent2.ObjBackLight = objLightBack03Star2;
			if (0 < m_Units.Count)
			{
				objRearityStar2.SetActive (true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow1.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		case 3:
			charaEvent2.ObjBackLight = objLightBack03Star3;
			if (0 < m_Units.Count)
			{
				objRearityStar3.SetActive (true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow2.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		case 4:
			charaEvent2.ObjBackLight = objLightBack03Star4;
			if (0 < m_Units.Count)
			{
				objRearityStar4.SetActive (true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow3.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		default:
			charaEvent2.ObjBackLight = objLightBack03Star4;
			if (0 < m_Units.Count)
			{
				objRearityStar5.SetActive (true);
				objRearityNew.SetActive(true);
				objRearityGet.SetActive(true);
			} else {
				objRearityRainbow3.SetActive(true);
				objRearityNew.SetActive(false);
				objRearityGet.SetActive(false);
			}
			break;
		}

		// BGM再生
		SoundManager.I.Play (SoundManager.BGM.Gacha_C, false, null);
		
		// フェードイン後エフェクト再生
		float fitime = 0.05f;
		TransitionManager.I.FadeIn(0, fitime, null);
		yield return new WaitForSeconds(fitime);

		// エフェクトのオブジェクト生成
		m_ObjGachaEffectCut01.gameObject.SetActive (false);
		m_ObjGachaEffectCut02.gameObject.SetActive (false);
		m_ObjGachaEffectCut03.gameObject.SetActive (true);

		// エフェクトのモデルに合わせて魔石を持たせる
		playerCut02.gameObject.SetActive(false);
		playerCut03.gameObject.SetActive(true);
		// Stop then Play restarts the _s clip from the beginning, and CrossFadeQueued starts the
		// _l clip once it ends.
		playerCut03.animation.Stop ();
		playerCut03.animation.Play (animation3SName);
		playerCut03.animation.CrossFadeQueued (animation3LName);
        // OnStart swaps every material on the rune's mesh renderers to the rainbow rune shader and
        // does nothing when there is no rune; reading materials gives per-renderer copies, so
        // shared materials are untouched.
        playerCut03.OnStart = () => {
            if (m_ObjRainbowRune != null)
            {
		        var meshList = m_ObjRainbowRune.GetComponentsInChildren<MeshRenderer>();
		        foreach (var mesh in meshList)
		        {
		            var mats = mesh.materials;
		            foreach (var mat in mats)
		            {
		                mat.shader = Shader.Find("Custom/DropItems/RainbowRune");
		            }
		        }
		    }
		};

		camAnimaiton03.Stop ();
		camAnimaiton03.Play (animation3CName);
		
		// The first Animation found in cut 03's hierarchy paces the effect; without one the
		// coroutine goes straight to the end flag.
		var anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();
		if (anim03 != null)
		{
			anim03.Play();

			// スキップ可能を設定
			if(!isNewChara)
			{
				m_bSkipCharaLast = true;
			}

			// Polls once per physics step until the animation stops.
			while(anim03.isPlaying)
			{
				yield return new WaitForFixedUpdate();
			}
		}


		// アニメーション終了
		Action<GameObject> stopAnim = (go) =>
		{
			var ani = go.GetComponentInChildren<Animation>();
			if (ani != null)
			{
				ani.Stop();
			}
		};
		// All three cuts' animations are stopped before the end flag is set, so OnButton sees the
		// flag only once playback is over.
		stopAnim(m_ObjGachaEffectCut01);
		stopAnim(m_ObjGachaEffectCut02);
		stopAnim(m_ObjGachaEffectCut03);

		m_bEndCharaGachaEffect = true;
	}

	/// <summary>
	/// Called from OnButton; this coroutine is started from an IEnumerator, not by name.
	/// </summary>
	private void OpenGachaResultPage()
	{
		StartCoroutine(OpenGachaResultPage_Impl());
	}
	
	
	private IEnumerator OpenGachaResultPage_Impl()
	{
		UIManager.I.CommonUI.FrontalCollider = true;	// 結果を表示するまで操作できないようにする。(タップして結果を早く見れないように)
		m_PageActing.SetActive(false);
		
		float time = 0.3f;
		TransitionManager.I.FadeOut(0,time,null);
		// The 0.3 s wait matches the fade-out, so the teardown below happens while the screen is
		// faded.
		yield return new WaitForSeconds(time);
        
		// Stops the effect coroutine if it is still running, so it cannot reach the objects
		// destroyed below.
		StopCoroutine("OpenGachaEffectPage_Impl");
		if (m_ObjGachaEffectCut01 != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaEffectCut01);
			m_ObjGachaEffectCut01 = null;
		}
		if (m_ObjGachaEffectCut02 != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaEffectCut02);
			m_ObjGachaEffectCut02 = null;
		}
		if (m_ObjGachaEffectCut03 != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaEffectCut03);
			m_ObjGachaEffectCut03 = null;
		}
		if (m_ObjGachaEffectRarity != null)
		{
			UnityEngine.Object.Destroy(m_ObjGachaEffectRarity);
			m_ObjGachaEffectRarity = null;
		}
		// Same cleanup as at the start of the effect: characters depopped, assets unloaded and the
		// path list emptied; GC runs even when nothing was unloaded.
		m_Players.ForEach(x => CharacterManager.I.DePopCharacter(x, true));
		m_Players.Clear();
		if (m_PathCharaEffect != null)
		{
			if (m_PathCharaEffect.Count > 0)
			{
				ResourceManager.I.Unload(m_PathCharaEffect, this);
			}
			m_PathCharaEffect.Clear();
		}
		Util.GCCollect();

        OutGameManager.I.Menu.CloseBottomMenu();
        
		// Result prefab is loaded from Resources and parented to this object at zero local offset,
		// unit scale and no rotation.
		GameObject resultObject = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/CardTrade/UI_CardTradeResult")) as GameObject;
		resultObject.transform.parent = this.transform;
        resultObject.transform.localPosition = Vector3.zero;
        resultObject.transform.localScale = Vector3.one;
        resultObject.transform.localRotation = Quaternion.identity;

        var charaResult = resultObject.GetComponent<UI_CardTradeResult>();
		charaResult.Owner = this;
		// Shows the first unit; whatever ret holds, the result page's callback closes this screen.
		charaResult.Open(m_Units[0], (ret) =>
		{
			Close();
		});
	}

    public void OnButton(GameObject buttonObj)
	{
		// Taps are ignored until the effect has ended or skipping has been allowed.
		if (m_bEndCharaGachaEffect || m_bSkipCharaLast)
		{
			OpenGachaResultPage();
		}
	}

	public void Close()
	{
		// Runs the stored callback; nothing happens if Open was given null.
		if (m_OnClese != null)
		{
			m_OnClese();
		}
	}
}
