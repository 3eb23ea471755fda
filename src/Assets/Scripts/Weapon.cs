/*
 * Manages one equipped weapon: its stats, one or two instantiated models with their renderer
 * lists, the swing trails, and the switch between a default and a changed look. SetupParameter
 * copies stats from a WeaponModel.Param, then runs SetupModel and CreateTrail. SetupModel loads
 * and instantiates the models, collects their renderers, and hands them to WeaponAppearance.Setup
 * before selecting DEFAULT. SetupWeapon then parents the models under the character's bones.
 * WeaponAppearance swaps which renderer is active and plays start, loop and end effects, deferring
 * the start and end effects while no model is visible until UpdateEffectDisplay runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 武器.
/// </summary>
[ExecuteInEditMode]
public partial class Weapon
{
	/// <summary>
	/// 武器の最大保持数.
	/// </summary>
	public const int WEPON_COUNT_MAX = 2;

	/// <summary>
	/// 武器の軌跡生成の間隔、ポリフレディングテックのロジック実行間隔にあわせてある.
	/// </summary>
	protected const float t = 0.033f;

	/// <summary>
	/// 武器の移動距離、あんま大きすぎると駄目.
	/// </summary>
	protected const float animationIncrement = 0.003f;

	/// <summary>
	/// ID.
	/// </summary>
	public int weaponId;

	/// <summary>
	/// Prefab.
	/// </summary>
	public GameObject model;

	/// <summary>
	/// 装備時にアタッチするオブジェクト.
	/// </summary>
	public GameObject model2;

	/// <summary>
	/// 武器の軌跡.
	/// </summary>
	public WeaponTrail trail;

	/// <summary>
	/// グーの武器の2個目の軌跡.
	/// </summary>
	public WeaponTrail trail2;

	/// <summary>
	/// 装備しているキャラクター.
	/// </summary>
	public Character user;

	/// <summary>
	/// 現在の移動割合.
	/// </summary>
	protected float m;

	/// <summary>
	/// 補完用時間.
	/// </summary>
	private float tempT;

	/// <summary>
	/// 現在の移動割合（グーの2つ目の軌跡用）.
	/// </summary>
	protected float m2;

	/// <summary>
	/// 補完用秒（グーの2つ目の軌跡用）.
	/// </summary>
	private float tempT2;

	/// <summary>
	/// レンダラ.
	/// </summary>
	public List<Renderer> renderers = new List<Renderer>(1);

	/// <summary>
	/// 二天一流やグーの追加レンダラ.
	/// </summary>
	public List<Renderer> renderers2 = new List<Renderer>(1);

	/// <summary>
	/// シェーダタイプ.
	/// </summary>
	public GraphicsManager.ShaderType shaderType1 = GraphicsManager.ShaderType.Toon;

	/// <summary>
	/// シェーダタイプ.
	/// </summary>
	public GraphicsManager.ShaderType shaderType2 = GraphicsManager.ShaderType.Toon;

	/// <summary>
	/// ヒットエフェクト.
	/// </summary>
	public int hitEffect { get; set; }
	/// <summary>
	/// ヒットSE
	/// </summary>
	public SoundManager.SE hitSE { get; set; }

	/// <summary>
	/// 武器の種類.
	/// </summary>
	public Refer.WeaponType type { get; set; }

	/// <summary>
	/// 攻撃タイプ.
	/// </summary>
	public Refer.WeaponAttribute WeaponAttribute { get; set; }

	/// <summary>
	/// 属性.
	/// </summary>
	public Refer.ElementType Element { get; private set; }

	/// <summary>
	/// 属性攻撃値.
	/// </summary>
	public int ElementAttack { get; private set; }

	/// <summary>
	/// 武器の攻撃力.
	/// </summary>
	public int attackPower { get; set; }

	/// <summary>
	/// 遠距離武器、弓かロッド.
	/// </summary>
	public bool IsFar
	{
		get
		{
			return type == Refer.WeaponType.Bow || type == Refer.WeaponType.Rod;
		}
	}

	/// <summary>
	/// 属性攻撃を持っているかどうか.
	/// </summary>
	public bool HasElement
	{
		get
		{
			// Both parts must hold: an element other than None with an attack of 0 still reports
			// no element.
			return Element != Refer.ElementType.None && ElementAttack > 0;
		}
	}

	/// <summary>
	/// Replaced wholesale by SetupParameter. WeaponAppearance.Setup captures this reference, so
	/// reassigning the field afterwards is not seen by the appearance logic.
	/// </summary>
	public WeaponModel.Param param = new WeaponModel.Param();

	/// <summary>
	/// Constructed up front so the delegating methods below can run before SetupModel; until Setup
	/// runs, its weapon param stays null and ChangeAppearance does nothing.
	/// </summary>
	private WeaponAppearance m_weaponAppearance = new WeaponAppearance();

	public WeaponAppearance WeaponAppearance
	{
		get
		{
			return m_weaponAppearance;
		}
		set
		{
			m_weaponAppearance = value;
		}
	}

	/// <summary>
	/// WeaponModelのインスタンスを指定して武器のセットアップ.
	/// </summary>
	public void SetupParameter(WeaponModel.Param src)
	{
		// Must be assigned before SetupModel, because WeaponAppearance.Setup inside it reads
		// weapon.param.
		param = src;

		weaponId = param.weaponId;
		WeaponAttribute = src.AttackType;
		Element = (Refer.ElementType)src.elem;
		ElementAttack = src.elemAtk;
		type = src.WeaponType;
		attackPower = src.attack;
		// Runs before CreateTrail, which returns early while model is still null.
		SetupModel(param.weaponId, param.appearanceId);

		// Overwrites any value set earlier; this is the same id as the default branch of
		// SetupDefaultParameter.
		hitEffect = 152;
		CreateTrail();
	}

	/// <summary>
	/// デフォルトパラメータを指定して武器のセットアップ.
	/// </summary>
	public void SetupDefaultParameter(Refer.WeaponType weaponType)
	{
		// No model is loaded here, so CreateTrail only attaches a trail if a model was assigned
		// beforehand.
		type = weaponType;
		hitEffect = 152;
		attackPower = 30;

		// Bow, Glove and Rod get hit effect 145 and attack 10 instead of 152 and 30.
		if (type == Refer.WeaponType.Bow || type == Refer.WeaponType.Glove || type == Refer.WeaponType.Rod)
		{
			hitEffect = 145;
			attackPower = 10;
		}

		CreateTrail();
	}

	/// <summary>
	/// ローダーを作成.
	/// 親(武器位置のBoneTransform)を入力.
	/// </summary>
	public void SetupModel(int id, int appearanceId = -1)
	{
		// With the default argument, the appearance follows the id: SetupModel(10023) loads the
		// path for appearance 10023.
		if (appearanceId == -1)
		{
			appearanceId = id;
		}

		// An id of -1 loads nothing and leaves model, the renderers and the appearance as they
		// were.
		if (id == -1)
		{
			return;
		}

		string path = WeaponModel.GetModelPath(appearanceId);
		// Integer division by 10000 yields the type: id 30512 gives type value 3. The type comes
		// from the id, not from the type property.
		Refer.WeaponType weaponType = (Refer.WeaponType)(id / 10000);

		Object res = Singleton<ResourceManager>.I.Load(path);
		
		// A failed load returns before anything is instantiated.
		if (res == null)
		{
			return;
		}

		model = (GameObject)GameObject.Instantiate(res);

		//ローダーの中にあるMeshRendererのリスト.
		SetRenderer(model, renderers);

		//レンダラのループ.
		for (int j = 0; j < Util.Size(renderers); j++)
		{
			Renderer r = renderers[j];

			// Changing sharedMaterial edits the shared material asset, so every object using that
			// material gets the outline shader. shaderType1 ends up reflecting the last renderer
			// in the list.
			if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(r.sharedMaterial))
			{
				r.sharedMaterial.shader = Singleton<CharacterManager>.I.outlineShader;
				shaderType1 = GraphicsManager.ShaderType.Toon;
			}
			else
			{
				shaderType1 = GraphicsManager.ShaderType.CharacterEffect;
			}

			//レンダラの中にあるシェーダリストのループ.
			CharacterUtility.CheckShader(r);
		}

		// 装備品二天一流
		if (weaponType == Refer.WeaponType.Glove)
		{
			// A Glove loads the same prefab path a second time; SetupWeapon mirrors this copy on X
			// so it can serve as the other hand.
			Object res1 = Singleton<ResourceManager>.I.Load(path);
			if (res1 == null)
			{
				return;
			}
			model2 = (GameObject)GameObject.Instantiate(res1);
			SetRenderer(model2, renderers2);

			for (int j = 0; j < Util.Size(renderers2); j++)
			{
				Renderer r = renderers2[j];

				if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(r.sharedMaterial))
				{
					r.sharedMaterial.shader = Singleton<CharacterManager>.I.outlineShader;
					shaderType2 = GraphicsManager.ShaderType.Toon;
				}
				else
				{
					shaderType2 = GraphicsManager.ShaderType.CharacterEffect;
				}

				//レンダラの中にあるシェーダリストのループ.
				CharacterUtility.CheckShader(r);
			}
		}
		else if (weaponType == Refer.WeaponType.DoubleSword)
		{
			// A DoubleSword loads a separate sub-model path for its second blade instead.
			string subPath = WeaponModel.GetModelPath(appearanceId, true);

			Object resourceModel = Singleton<ResourceManager>.I.Load(subPath);
			if (null == resourceModel)
			{
				return;
			}
			model2 = (GameObject)GameObject.Instantiate(resourceModel);
			SetRenderer(model2, renderers2);

			for (int j = 0; j < Util.Size(renderers2); j++)
			{
				Renderer r = renderers2[j];

				if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(r.sharedMaterial))
				{
					r.sharedMaterial.shader = Singleton<CharacterManager>.I.outlineShader;
					shaderType2 = GraphicsManager.ShaderType.Toon;
				}
				else
				{
					shaderType2 = GraphicsManager.ShaderType.CharacterEffect;
				}
			}
		}

		// Renaming happens after both instantiations, and model2 may still be null here, which
		// RenameWeaponObject accepts.
		RenameWeaponObject(model, false);
		RenameWeaponObject(model2, true);
		
		// Setup must follow instantiation and SetRenderer, since it captures the renderer lists
		// and the model transforms. ChangeAppearance(DEFAULT) then leaves renderer 0 active in
		// each list.
		m_weaponAppearance.Setup(this);
		ChangeAppearance(WeaponAppearance.AppearanceIndex.DEFAULT);
	}

	//-----------------------------------------------------------------------------
	/// <summary>
	/// Rename weapon object
	/// </summary>
	//-----------------------------------------------------------------------------
	private void RenameWeaponObject(GameObject obj, bool isSub)
	{
		if( obj == null ) return;

		// Uses the weaponId field, not SetupModel's id argument, and drops the last digit: 30517
		// becomes 30510, named "wep_00030510", plus "_sub" for model2.
		int renameID = weaponId - (weaponId % 10);
		string subName = isSub ? "_sub" : string.Empty;
		obj.gameObject.name = "wep_"+renameID.ToString("00000000")+subName;
	}
	
	/// <summary>
	/// モデルからマテリアルを探索して、指定した配列にセット.
	/// StaticBatchingされてる場合は探す方法が異なるので
	/// 異なるロジックで取得する.
	/// </summary>
	public void SetRenderer(GameObject model, List<Renderer> renderers)
	{
		// The parameters shadow the fields of the same names, so the caller picks which list is
		// filled.
		if (model == null)
		{
			return;
		}

		// Cleared first so that repeated setup doesn't accumulate stale renderers.
		renderers.Clear();

		Renderer renderer = model.GetComponent<Renderer>();

		// A renderer on the root is used alone. Otherwise every descendant renderer is taken,
		// including inactive ones because of the true argument.
		if (renderer != null)
		{
			renderers.Add(renderer);
		}
		else
		{
			renderers.AddRange(model.GetComponentsInChildren<Renderer>(true));
		}
	}

	/// <summary>
	/// 装備時に一旦武器置き場のオブジェクトにアタッチし、他武器との干渉を防ぐ.
	/// Characterから
	/// </summary>
	public void SetupWeapon(Character character, int layer)
	{
		// Sets user, which IsTargetAttack, IsTargetHeal and IsChangeAppearanceActive dereference,
		// so this overload must run before those methods.
		user = character;
		SetupWeapon(user.transformCache, layer);
	}

	/// <summary>
	/// 装備時に一旦武器置き場のオブジェクトにアタッチし、他武器との干渉を防ぐ.
	/// </summary>
	public void SetupWeapon(TransformCache transformCache, int layer)
	{
		string parentName = CharacterUtility.GetWeaponParentName(type);
		// Requires model to be non-null. Assigning transform.parent keeps the world pose, which is
		// why the local position, rotation and scale are reset below.
		model.transform.parent = transformCache.SearchTransform(parentName);

		switch (type)
		{
		case Refer.WeaponType.Glove:
		case Refer.WeaponType.DoubleSword:
			{
				string subParentName = CharacterUtility.GetWeaponParentName(type, true);
				// Glove and DoubleSword also require model2, which goes under a second bone
				// resolved with the sub flag.
				model2.transform.parent = transformCache.SearchTransform(subParentName);
			}
			break;
		}

		model.transform.localPosition = Vector3.zero;

		if (type == Refer.WeaponType.Glove)
		{
			SetWeaponLayer(model2, layer);
			model2.transform.localPosition = Vector3.zero;
			model2.transform.localRotation = Quaternion.identity;
			// The negative X scale mirrors the duplicated Glove prefab. IsModelActive uses the
			// absolute lossy scale, so this mirroring does not hide its effects.
			model2.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else if (type == Refer.WeaponType.DoubleSword)
		{
			SetWeaponLayer(model2, layer);
			model2.transform.localPosition = Vector3.zero;
			model2.transform.localRotation = Quaternion.identity;
			model2.transform.localScale = Vector3.one;
		}

		SetWeaponLayer(model, layer);
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Recurses depth-first, so every descendant gets the layer, not just direct children.
	/// </summary>
	private void SetWeaponLayer(GameObject model, int layer)
	{
		model.layer = layer;
		for (int j = 0; j < model.transform.childCount; j++)
		{
			GameObject child = model.transform.GetChild(j).gameObject;
			SetWeaponLayer(child, layer);
		}
	}

	/// <summary>
	/// 軌跡.
	/// </summary>
	public void CreateTrail()
	{
		// A trail is added only when the model has a child named "wep_trail".
		if (model == null)
		{
			return;
		}

		//トレイルオブジェクトに付与する.
		Transform point = model.transform.FindChild("wep_trail");

		if (point == null)
		{
			return;
		}

		trail = ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/WeaponTrail"))).GetComponent<WeaponTrail>();
		trail.transform.parent = point;
		trail.transform.localPosition = Vector3.zero;
		// The prefab is turned 90 degrees about X relative to the anchor. It starts inactive until
		// SetTrailActive(true).
		trail.transform.localRotation = Quaternion.Euler(90f, 0, 0);
		trail.transform.localScale = Vector3.one;

		trail.gameObject.SetActive(false);

		// Only Glove gets a second trail. The first trail is already built even if this branch
		// returns early.
		if (type == Refer.WeaponType.Glove)
		{
			if (model2 == null)
			{
				return;
			}

			//トレイルオブジェクトに付与する.
			Transform point2 = model2.transform.FindChild("wep_trail");

			if (point2 == null)
			{
				return;
			}

			trail2 = ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/WeaponTrail"))).GetComponent<WeaponTrail>();
			trail2.transform.parent = point2;
			trail2.transform.localPosition = Vector3.zero;
			trail2.transform.localRotation = Quaternion.Euler(90f, 0, 0);
			trail2.transform.localScale = Vector3.one;

			trail2.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 軌跡描画.
	/// </summary>
	public void UpdateTrail()
	{
		if (trail == null)
		{
			return;
		}

		// Advances in fixed substeps of animationIncrement until the accumulated time reaches t.
		// With t 0.033 and steps of 0.003 that is about eleven trail samples per call, however
		// long the frame was.
		while (tempT < t)
		{
			tempT += animationIncrement;
			// m is the fraction of the interval reached: tempT 0.012 gives m of about 0.36.
			m = tempT / t;

			//トレイルは残り表示時間があるときにIteterateをする.
			if (trail.time > 0)
			{
				// Samples are timestamped back across the last interval: at tempT 0.012 the time
				// is Time.time minus 0.021.
				trail.Itterate(Time.time - t + tempT);
			}
			else
			{
				// A trail with no display time left is cleared on every substep instead of
				// sampled.
				trail.ClearTrail();
			}
		}

		// Keeps only the overshoot past t, so the next call resumes from a small remainder rather
		// than from zero.
		tempT -= t;

		//トレイルは残り表示時間があるときにApdateTrailをする.
		if (trail.time > 0)
		{
			trail.UpdateTrail(Time.time, t);
		}

		if (type == Refer.WeaponType.Glove)
		{
			if (trail2 == null)
			{
				return;
			}

			// The second Glove trail repeats the same stepping with its own accumulator, tempT2,
			// so the two trails never share timing state.
			while (tempT2 < t)
			{
				tempT2 += animationIncrement;
				m2 = tempT2 / t;

				//トレイルは残り表示時間があるときにIteterateをする.
				if (trail2.time > 0)
				{
					trail2.Itterate(Time.time - t + tempT2);
				}
				else
				{
					trail2.ClearTrail();
				}
			}

			tempT2 -= t;

			//トレイルは残り表示時間があるときにApdateTrailをする.
			if (trail2.time > 0)
			{
				trail2.UpdateTrail(Time.time, t);
			}
		}
	}

	/// <summary>
	/// 軌跡表示.
	/// </summary>
	public void SetTrailActive(bool is_active)
	{
		// Each trail is toggled separately because trail2 exists only for Glove.
		if (trail != null)
		{
			trail.gameObject.SetActive(is_active);
		}
		if (trail2 != null)
		{
			trail2.gameObject.SetActive(is_active);
		}
	}

	/// <summary>
	/// クリーンアップ.
	/// </summary>
	public void CleanupModel()
	{
		// Trails are destroyed and nulled before the models. Nulling lets CreateTrail, SetActive
		// and UpdateTrail skip them afterwards, since Destroy takes effect only at the end of the
		// frame.
		if (trail != null)
		{
			GameObject.Destroy(trail.gameObject);
			trail = null;
		}

		if (trail2 != null)
		{
			GameObject.Destroy(trail2.gameObject);
			trail2 = null;
		}

		if (model != null)
		{
			GameObject.Destroy(model);
			model = null;
		}

		if (model2 != null)
		{
			GameObject.Destroy(model2);
			model2 = null;
		}
	}

	/// <summary>
	/// ターゲットが攻撃対象がどうか.
	/// </summary>
	/// <returns><c>true</c>, if target attack was ised, <c>false</c> otherwise.</returns>
	/// <param name="target">判定するChracter.</param>
	public bool IsTargetAttack(Character target)
	{
		//判定対象がEenmyかどうか.
		if (user.IsMatchedRerationShip(target, Relationship.Type.Enemy))
		{
			return true;
		}

		// Requires user, which only SetupWeapon(Character) assigns.
		return false;
	}

	/// <summary>
	/// ターゲットが回復対象がどうか.
	/// </summary>
	/// <returns><c>true</c>, if target heal was ised, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	public bool IsTargetHeal(Character target)
	{
		//判定対象がFriendでかつ、HPが最大じゃないかどうか.
		if (user.IsMatchedRerationShip(target, Relationship.Type.Friend) && target.Hp < target.MaxHp)
		{
			return true;
		}

		// A friend at full HP yields false, because the check requires Hp strictly below MaxHp.
		return false;
	}

	/// <summary>
	/// 外見の変更を行います.
	/// </summary>
	public void ChangeAppearance(WeaponAppearance.AppearanceIndex index)
	{
		m_weaponAppearance.ChangeAppearance(index);
	}

	/// <summary>
	/// 外見変更に置けるエフェクトを再生します。
	/// 武具の収集画面で着せ替えた際に利用されます。
	/// </summary>
	public void ReplayAppearanceEffect()
	{
		m_weaponAppearance.ReplayEffects();
	}

	public void SetSkillData(int skillId)
	{
		m_weaponAppearance.SetSkillData(skillId);
	}

	public bool HasChangeAppearance()
	{
		return m_weaponAppearance.HasChangeAppearance();
	}

	public bool IsChangeAppearanceActive()
	{
		return m_weaponAppearance.IsChangeAppearanceActive(user);
	}

	public bool IsLockSkill(int skillId)
	{
		return m_weaponAppearance.IsLockSkill(skillId);
	}

	public void OnEnable()
	{
		m_weaponAppearance.OnEnable();
	}

	public void OnDisable()
	{
		m_weaponAppearance.OnDisable();
	}

	public void SetActive(bool isActive)
	{
		if( null != model )
		{
			model.SetActive(isActive);
		}

		if( null != model2 )
		{
			model2.SetActive(isActive);
		}

		// Enabling resumes the loop effect if the changed look is active; disabling destroys the
		// loop effects.
		if( isActive )
		{
			OnEnable();
		}
		else
		{
			OnDisable();
		}
	}

	/// <summary>
	/// Changers専用サブウェポンタイプの変更.
	/// </summary>
	public void ChangeSubWeaponType(Refer.ChangerSubType subType)
	{
		m_weaponAppearance.ChangeSubWeaponType(subType, type);
	}

	/// <summary>
	/// モデルの表示状態が変わったときにエフェクトの再生状態を更新をする.
	/// </summary>
	public void UpdateEffectDisplay()
	{
		m_weaponAppearance.UpdateEffectDisplay();
	}
}

/// <summary>
/// 武器の見た目を変更します。
/// </summary>
public class WeaponAppearance
{
	/// <summary>
	/// Pairs the live loop effect with the transform it attaches to. Slot 0 belongs to model and
	/// slot 1 to model2.
	/// </summary>
	public class WeaponEffect
	{
		public EffectController effect;
		public Transform effectTransform;
	}

	/// <summary>
	/// DEFAULT (0) and CHANGE (1) double as indices into each renderer list, so each look is a
	/// separate renderer. NOT_INITIALIZED (-1) marks that no look has been applied yet.
	/// </summary>
	public enum AppearanceIndex
	{
		NOT_INITIALIZED = -1,
		DEFAULT,
		CHANGE
	}

	private ActionSkillTable.Data m_skillData;
	private AttackTable.Data m_attackData;

	private WeaponModel.Param m_weaponParam;

	/// <summary>
	/// Starting from NOT_INITIALIZED lets the first ChangeAppearance(DEFAULT) pass the equality
	/// check without playing an end effect.
	/// </summary>
	private AppearanceIndex m_currentAppearanceIndex = AppearanceIndex.NOT_INITIALIZED;

	/// <summary>
	/// Set when a start or end effect is requested while no model is visible; UpdateEffectDisplay
	/// consumes these flags.
	/// </summary>
	private bool m_waitStartEffect = false;
	private bool m_waitEndEffect = false;
	
	/// <summary>
	/// Fixed at two slots, matching model and model2.
	/// </summary>
	private WeaponEffect[] m_weaponEffects = new WeaponEffect[2];
	private List<Renderer>[] m_renderersList = new List<Renderer>[2];

	private bool IsAppearanceChanged()
	{ return m_currentAppearanceIndex == AppearanceIndex.CHANGE; }

	/// <summary>
	/// 現在の武器が外見変更可能な場合のみtrueを返す.
	/// </summary>
	public bool HasChangeAppearance()
	{
		return m_weaponParam != null && m_weaponParam.appearanceEffects.colorChange;
	}

	/// <summary>
	/// 対象キャラクターが外見変更スキルを使用中かどうか.
	/// </summary>
	public bool IsChangeAppearanceActive(Character character)
	{
		// The first check passes while the character's current state is an action using the stored
		// skill.
		if (m_skillData != null && Util.IsValid(character.StateContext))
		{
			CharacterStateAction characterState = character.StateContext.CurrentState as CharacterStateAction;
			if (characterState != null && characterState.SkillId == m_skillData.skillId)
			{
				return true;
			}
		}

		if (m_attackData != null)
		{
			// Otherwise the effect field of the first hit data is read as a status id, and that
			// status's lock flag is returned. A missing status gives false.
			CharacterStatus status = character.GetStatus((Refer.Status)m_attackData.hitDatas[0].effect);
			if (status != null)
			{
				return status.IsLock;
			}
		}

		return false;
	}

	/// <summary>
	/// 現在使用しているスキルが外見変更スキルであるかどうか.
	/// </summary>
	public bool IsLockSkill(int skillId)
	{
		// True only after SetSkillData found the skill, on a weapon that supports a color change,
		// when skillId matches.
		return m_skillData != null && HasChangeAppearance() && m_skillData.skillId == skillId;
	}

	public void Setup(Weapon weapon)
	{
		m_weaponParam = weapon.param;

		// Stores the list references, not copies, so later SetRenderer calls on the weapon's lists
		// are seen here.
		m_renderersList[0] = weapon.renderers;
		m_renderersList[1] = weapon.renderers2;

		for (int i = 0; i < Util.Size(m_weaponEffects); i++)
		{
			WeaponEffect weaponEffect = new WeaponEffect();

			if (i == 0)
			{
				// A null model2 leaves the transform of slot 1 null, which makes PlayEffect,
				// PlayLoopEffect and IsModelActive skip that slot.
				weaponEffect.effectTransform = GetEffectTransform(weapon.model);
			}
			else
			{
				weaponEffect.effectTransform = GetEffectTransform(weapon.model2);
			}

			m_weaponEffects[i] = weaponEffect;
		}
	}

	private Transform GetEffectTransform(GameObject model)
	{
		if (model == null)
		{
			return null;
		}

		// Effects are anchored at the child "effectPos" when the model has one, and at the model
		// root otherwise.
		Transform effectTransform = model.transform.FindChild("effectPos");
		if (effectTransform == null)
		{
			effectTransform = model.transform;
		}

		return effectTransform;
	}

	public void SetSkillData(int skillId)
	{
		// On a miss, TryGetValue sets m_skillData to null; m_attackData is assigned only on a hit,
		// from the skill's first attack id.
		if (ActionSkillTable.Datas.TryGetValue(skillId, out m_skillData))
		{
			m_attackData = AttackTable.Datas[m_skillData.attackIds[0]];
		}
	}

	/// <summary>
	/// 外見の変更を行います.
	/// </summary>
	public void ChangeAppearance(AppearanceIndex index)
	{
		// Repeating the current index, or calling before Setup, does nothing.
		if (m_currentAppearanceIndex == index || m_weaponParam == null)
		{
			return;
		}

		AppearanceIndex tempIndex = m_currentAppearanceIndex;
		// The new index is stored before the renderer swap and the effects, because IsModelActive
		// reads it to pick which renderer to test.
		m_currentAppearanceIndex = index;

		// Clears any effect still pending from an earlier transition, so only the latest one can
		// be deferred.
		m_waitStartEffect = false;
		m_waitEndEffect = false;
		ChangeRenderer((int)index);

		// DEFAULT to CHANGE plays the start and loop effects. CHANGE back to DEFAULT plays the end
		// effect and removes the loops. The first switch from NOT_INITIALIZED only swaps
		// renderers.
		if (IsAppearanceChanged())
		{
			PlayStartEffect();
			PlayLoopEffect();
		}
		else if (tempIndex != AppearanceIndex.NOT_INITIALIZED)
		{
			PlayEndEffect();
			DestroyLoopEffect();
		}
	}

	/// <summary>
	/// 外見変更時のエフェクトを再生します.
	/// ボタン連打対策を行っているので外部から呼び出してはならない.
	/// </summary>
	private void PlayStartEffect()
	{
		// When no model is visible, the effect waits for UpdateEffectDisplay instead of playing
		// unseen.
		if (!IsModelActive())
		{
			m_waitStartEffect = true;
			return;
		}

		PlayEffect(m_weaponParam.appearanceEffects.start);
		PlaySe(m_weaponParam.appearanceEffects.startSound);
	}

	/// <summary>
	/// 外見変更終了時のエフェクトを再生します.
	/// ボタン連打対策を行っているので外部から呼び出してはならない.
	/// </summary>
	private void PlayEndEffect()
	{
		// Deferred in the same way as the start effect.
		if (!IsModelActive())
		{
			m_waitEndEffect = true;
			return;
		}

		PlayEffect(m_weaponParam.appearanceEffects.end);
		PlaySe(m_weaponParam.appearanceEffects.endSound);
	}

	/// <summary>
	/// レンダラを入れ替えます.
	/// </summary>
	private void ChangeRenderer(int index)
	{
		for (int i = 0; i < Util.Size(m_renderersList); i++)
		{
			List<Renderer> renderers = m_renderersList[i];
			// A list with no renderer at this index is left untouched: with a single renderer,
			// switching to CHANGE (1) keeps it as it is.
			if (Util.Size(renderers) <= index)
			{
				continue;
			}

			for (int j = 0; j < Util.Size(renderers); j++)
			{
				Renderer curRenderer = renderers[j];
				// Exactly one renderer per list stays active: for CHANGE in a two-entry list,
				// entry 0 is turned off and entry 1 on.
				if (j == index)
				{
					curRenderer.gameObject.SetActive(true);
				}
				else
				{
					curRenderer.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// エフェクトを再生します.
	/// </summary>
	private void PlayEffect(int effectId)
	{
		// An id of 0 or less means there is no effect to play.
		if (effectId <= 0)
		{
			return;
		}

		// These one-shot instances are not stored, so DestroyLoopEffect never touches them.
		for (int i = 0; i < Util.Size(m_weaponEffects); i++)
		{
			WeaponEffect weaponEffect = m_weaponEffects[i];
			if (weaponEffect.effectTransform != null)
			{
				CreateEffect(effectId, weaponEffect.effectTransform);
			}
		}
	}

	/// <summary>
	/// SEを再生します.
	/// </summary>
	private void PlaySe(string seName)
	{
		// A null or empty name plays no sound.
		if (string.IsNullOrEmpty(seName))
		{
			return;
		}

		Singleton<SoundManager>.I.PlaySplitSE(seName, false, 0.0f, false, false, -1.0f);
	}

	/// <summary>
	/// 外見変更時のループ状態となるエフェクトを再生します.
	/// </summary>
	private void PlayLoopEffect()
	{
		if (!IsAppearanceChanged() || m_weaponParam == null) return;

		int effectId = m_weaponParam.appearanceEffects.loop;

		for (int i = 0; i < Util.Size(m_weaponEffects); i++)
		{
			// Slots whose model is hidden are skipped. UpdateEffectDisplay adds their loop later,
			// once they become visible.
			if (!IsModelActive(i))
			{
				continue;
			}

			WeaponEffect weaponEffect = m_weaponEffects[i];
			// Creates a loop when the slot has none; otherwise it checks whether the existing one
			// needs re-creating.
			if (CanPlayLoopEffect(weaponEffect))
			{
				weaponEffect.effect = CreateEffect(effectId, weaponEffect.effectTransform);
			}
			else
			{
				ReplayEffect(weaponEffect);
			}
		}
	}

	private EffectController CreateEffect(int effectId, Transform parent)
	{
		// The effect is created at the anchor's world pose, then reparented with zero local offset
		// so it follows the weapon. A null result is stored as-is, and CanPlayLoopEffect then
		// allows another attempt.
		EffectController controller = Singleton<EffectManager>.I.Create(effectId, parent.position, parent.rotation);
		if (controller != null)
		{
			controller.Parent = parent;
			controller.LocalPosition = Vector3.zero;
			controller.LocalScale = Vector3.one;
			controller.isApplyLossyScale = true;
		}

		return controller;
	}

	/// <summary>
	/// 外見変更時のエフェクトを再生します.
	/// </summary>
	public void ReplayEffects()
	{
		for (int i = 0; i < Util.Size(m_weaponEffects); i++)
		{
			WeaponEffect weaponEffect = m_weaponEffects[i];
			ReplayEffect(weaponEffect);
		}
	}

	private void ReplayEffect(WeaponEffect weaponEffect)
	{
		// コントローラーが破棄された状態（白くて非表示になったエフェクト）
		if (weaponEffect.effect != null && !weaponEffect.effect.gameObject.activeInHierarchy)
		{
			int effectId = weaponEffect.effect.Id;
			// A stored effect whose object is inactive in the hierarchy is destroyed and recreated
			// with the same id at the same anchor.
			Singleton<EffectManager>.I.Destroy(weaponEffect.effect, true);
			weaponEffect.effect = CreateEffect(effectId, weaponEffect.effectTransform);
		}
	}

	/// <summary>
	/// ループエフェクトを破棄します.
	/// </summary>
	private void DestroyLoopEffect()
	{
		// Only the stored loop effects are destroyed, and each slot is set back to null so it can
		// be recreated later.
		for (int i = 0; i < Util.Size(m_weaponEffects); i++)
		{
			WeaponEffect weaponEffect = m_weaponEffects[i];

			if (weaponEffect.effect != null)
			{
				Singleton<EffectManager>.I.Destroy(weaponEffect.effect, true);
				weaponEffect.effect = null;
			}
		}
	}

	public void OnEnable()
	{
		if (IsAppearanceChanged())
		{
			PlayLoopEffect();
		}
	}

	public void OnDisable()
	{
		DestroyLoopEffect();
	}

	/// <summary>
	/// Changers専用サブウェポンタイプの変更.
	/// </summary>
	public void ChangeSubWeaponType(Refer.ChangerSubType subType, Refer.WeaponType weaponType)
	{
		// Only an Orb reacts: the Magic subtype resumes the loop while the changed look is active,
		// and any other subtype removes it.
		if (weaponType == Refer.WeaponType.Orb)
		{
			if (subType == Refer.ChangerSubType.Magic)
			{
				if (IsAppearanceChanged())
				{
					PlayLoopEffect();
				}
			}
			else
			{
				DestroyLoopEffect();
			}
		}
	}

	/// <summary>
	/// モデルの表示状態が変わったときにエフェクトの再生状態を更新をする.
	/// </summary>
	public void UpdateEffectDisplay()
	{
		if (m_weaponParam == null)
		{
			return;
		}

		// Deferred effects are retried here; if the models are still hidden, they defer again.
		if (m_waitStartEffect)
		{
			m_waitStartEffect = false;
			PlayStartEffect();
		}

		if (m_waitEndEffect)
		{
			m_waitEndEffect = false;
			PlayEndEffect();
		}

		// Loop effects are managed only while the changed look is active.
		if (!IsAppearanceChanged())
		{
			return;
		}

		for (int i = 0; i < Util.Size(m_weaponEffects); i++)
		{
			WeaponEffect weaponEffect = m_weaponEffects[i];

			if (weaponEffect.effectTransform == null)
			{
				continue;
			}

			int effectId = m_weaponParam.appearanceEffects.loop;
			// Each slot is reconciled with its visibility: a visible slot gets or refreshes its
			// loop, and a hidden slot loses it.
			if (IsModelActive(i))
			{
				if (CanPlayLoopEffect(weaponEffect))
				{
					weaponEffect.effect = CreateEffect(effectId, weaponEffect.effectTransform);
				}
				else
				{
					ReplayEffect(weaponEffect);
				}
			}
			else
			{
				if (weaponEffect.effect != null)
				{
					Singleton<EffectManager>.I.Destroy(weaponEffect.effect, true);
					weaponEffect.effect = null;
				}
			}
		}

	}

	private bool CanPlayLoopEffect(WeaponEffect weaponEffect)
	{
		// A loop is allowed only when a loop id is configured, the slot has no effect yet, and the
		// slot has an anchor.
		int effectId = m_weaponParam.appearanceEffects.loop;
		if (effectId > 0 && weaponEffect.effect == null && weaponEffect.effectTransform != null)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// エフェクトを再生しても良いかのチェック.
	/// </summary>
	private bool IsModelActive()
	{
		// True when at least one slot passes the check below.
		for (int i = 0; i < Util.Size(m_renderersList); i++)
		{
			if (IsModelActive(i))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// エフェクトを再生しても良いかのチェック.
	/// </summary>
	private bool IsModelActive(int rendererIndex)
	{
		List<Renderer> renderers = m_renderersList[rendererIndex];
		WeaponEffect weaponEffect = m_weaponEffects[rendererIndex];

		// 対象のレンダラがアクティブ状態の場合のみ
		if (Util.Size(renderers) > (int)m_currentAppearanceIndex && weaponEffect.effectTransform != null)
		{
			// Tests the renderer for the current look: it must be enabled and active in the
			// hierarchy.
			Renderer curRenderer = renderers[(int)m_currentAppearanceIndex];
			// The anchor's world X scale magnitude must also exceed 0.1, so a weapon shrunk toward
			// zero counts as hidden, while the mirrored glove at -1 counts as visible.
			float localScaleX = Mathf.Abs(weaponEffect.effectTransform.lossyScale.x);
			return curRenderer.enabled && curRenderer.gameObject.activeInHierarchy && localScaleX > 0.1f;
		}

		return false;
	}
}
