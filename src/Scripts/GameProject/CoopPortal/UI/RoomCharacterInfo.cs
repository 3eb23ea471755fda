/*
 * Shows a floating badge of name, level, rarity stars, weapon, element, grade wing and grade
 * effect above one room character, and keeps it over that character by projecting the character's
 * 3D position into the 2D UI camera. Preload must finish first, because it loads the non-zero
 * grade effects that Setup may create. Setup fills the widgets and leaves the badge hidden, and
 * SetTarget shows it once a player exists. LateUpdate, or RequestUpdate, then moves it at most
 * once per frame. After UpdateClassEffect(isInit: true), LateUpdate also puts the grade effect's
 * render queue back whenever the panel's queue has moved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// ポータル部屋キャラクター情報
	/// </summary>
	public class RoomCharacterInfo : MonoBehaviour
	{
		/// <summary>
		/// The view loads the prefab from this Resources path.
		/// </summary>
		public const string AssetPath = "UI/Prefabs/Coop/RoomCharacterInfo";
		//----------------------------------------------------------------
		[SerializeField] UISprite[] m_StarList = new UISprite[0];
		[SerializeField] UISprite m_WeaponSprite;
		[SerializeField] UISprite m_PresentIcon;	// プレゼントユニットアイコン
		[SerializeField] UISprite m_ElemSprite;
		[SerializeField] UISprite m_Wing;
		[SerializeField] UILabel m_UserName;
		[SerializeField] UILabel m_Level;
		[SerializeField] UIGridCustom m_StarGrid = null;
		[SerializeField] UIPanel m_Panel = null;
		[SerializeField] UIWidget m_EffectParent;
		[SerializeField] UI_WeaponIconAdjuster m_WeaponIconAdjuster = new UI_WeaponIconAdjuster();
		/// <summary>
		/// While this is null, LateUpdate does nothing.
		/// </summary>
		Player m_Target = null;
		/// <summary>
		/// Frame of the last positioning, so RequestUpdate and LateUpdate in the same frame move
		/// the badge only once.
		/// </summary>
		int m_LastUpdateFrame = 0;
		EffectController m_ClassEffect = null;
		/// <summary>
		/// Render queue last returned by SetupOverlapNGUI, compared against the panel's queue in
		/// LateUpdate.
		/// </summary>
		int m_ClassEffectRenderQueue;
		/// <summary>
		/// Set only by UpdateClassEffect(isInit: true); until then LateUpdate never re-applies the
		/// render queue.
		/// </summary>
		bool m_IsInitClassEffectRenderQueue = false;

		//----------------------------------------------------------------
		private static readonly string[] ClassGradeWingNameList =
		{
			string.Empty,		// なし
			string.Empty,		// なし
			string.Empty,		// なし
			"ring_deco03",		// トップ
			"ring_deco04"		// インフィニティ
		};

		/// <summary>
		/// Both tables are indexed by (int)UserGrade from BpLevelToUserGrade, so grades must stay
		/// within 0..4. An id of 0 means no effect and is skipped by both LoadRoomEffect and
		/// SetupWeapon.
		/// </summary>
		private static readonly int[] ClassGradeEffectIdList =
		{
			0,      // なし
			0,      // なし
			10562,  // ランカー
			10561,  // トップ
			10560   // インフィニティ
		};

		/// <summary>
		/// Preload している間は true を返す
		/// </summary>
		public static System.Collections.IEnumerator Preload(Object owner)
		{
			// The callback flips this flag and the coroutine yields a frame at a time until it
			// does. If the player declines a retry, the flag stays false.
			bool isFinished = false;
			LoadRoomEffect(owner, () => isFinished = true);
			while (!isFinished)
			{
				yield return null;
			}
		}

		static void LoadRoomEffect(Object owner, System.Action onComplete)
		{
			// One asset path per non-zero id, so the three non-zero entries give three load
			// requests.
			List<string> loadList = new List<string>();

			// 必要なエフェクトリストアップ.
			loadList.AddRange(ClassGradeEffectIdList
				.Where(id => id != 0)
				.Select(id => AssetModel.Effect.GetAssetPath(id))
				.ToArray());

			Singleton<ResourceManager>.I.LoadAsyncRequest(loadList, owner, (AssetsModel assets) =>
			{
				// On a load error, Yes starts the whole request again with the same onComplete,
				// and any other answer switches to the Fatal scene without calling onComplete.
				if (assets.Error != 0)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							LoadRoomEffect(owner, onComplete);
						}
						else
						{
							Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}
				Util.SafeInvoke(onComplete);
			}, true, false, true);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Setup(global::UnitModel.Param unit, string userName, int bpLevel, int slotIndex)
		{
			m_UserName.text = userName;
			m_Level.text = "Lv." + unit.Level;

			// Step order does not matter except that SetupWeapon destroys any old grade effect
			// before it creates a new one.
			SetupReality(unit);
			SetupWeapon(unit, bpLevel);
			SetupElement(unit);
			SetupWing(bpLevel);
			SetupPresent(unit);

			// Offsets the depth by slot, so with a base depth of 5, slot 2 draws at 7, above slots
			// 0 and 1. The view instantiates a fresh badge for every Setup, so the offset is added
			// once.
			m_Panel.depth += slotIndex;

			gameObject.SetActive(false);
		}

		void SetupReality(global::UnitModel.Param unit)
		{
			int rarity = unit.Card.rarity;
			// With rarity 3 and five stars, stars 0 to 2 are shown. Every star gets the same
			// sprite, and the grid is then repositioned to fit the visible ones.
			for (int i = 0; i < m_StarList.Length; ++i)
			{
				m_StarList[i].gameObject.SetActive(i < rarity);
				m_StarList[i].spriteName = unit.Card.GetRaritySpriteName();
			}

			m_StarGrid.Reposition();
		}

		void SetupWeapon(global::UnitModel.Param unit, int bpLevel)
		{
			m_WeaponSprite.spriteName = unit.Card.GetWeaponIconSpriteName();

			// 特殊武器用
			m_WeaponIconAdjuster.Apply(unit.Card, m_WeaponSprite);

			// Clears any previous effect so that calling Setup again cannot stack two of them.
			DestroyClassEffect();
			UserGrade grade = RoomSlotModel.BpLevelToUserGrade(bpLevel);
			int effectId = ClassGradeEffectIdList[(int)grade];
			if (effectId != 0)
			{
				CreateClassEffect(effectId);
			}
		}

		void SetupPresent(global::UnitModel.Param unit)
		{
			if (!unit.isPresentUnit())
			{
				m_PresentIcon.gameObject.SetActive(false);
				return;
			}

			m_PresentIcon.gameObject.SetActive(true);
			m_PresentIcon.spriteName = UI_UnitListItem.GetPresentIconSpriteName(unit.Card.IsAdvancedJob);
			// Sized to the adjuster's width and height for the weapon sprite, so it matches the
			// weapon icon.
			m_PresentIcon.width = m_WeaponIconAdjuster.GetWidth(unit.Card, m_WeaponSprite);
			m_PresentIcon.height = m_WeaponIconAdjuster.GetHeight(unit.Card, m_WeaponSprite);
		}

		void CreateClassEffect(int effectId)
		{
			m_ClassEffect = Singleton<EffectManager>.I.Create(effectId, m_EffectParent.transform);

			m_ClassEffect.Parent = m_EffectParent.transform;
			m_ClassEffect.LocalPosition = Vector3.zero;
			m_ClassEffect.LocalScale = Vector3.one;
			m_ClassEffect.isDependRotation = false;
			m_ClassEffect.IsIgnoreDisableDestroy = true;
		}

		public void UpdateClassEffect(bool isInit = false)
		{
			if (m_ClassEffect != null)
			{
				// Asks for one queue above the panel's starting queue and keeps the result only
				// when a value comes back.
				int? renderQueue = m_ClassEffect.SetupOverlapNGUI(m_EffectParent, m_Panel.startingRenderQueue + 1, true, true); // 親が「TownMainContents」の配下なので順序を一番最後に
				if (renderQueue.HasValue)
				{
					m_ClassEffectRenderQueue = renderQueue.Value;
				}
				if (isInit)
				{
					m_IsInitClassEffectRenderQueue = true;
				}
			}
		}

		void DestroyClassEffect()
		{
			if (m_ClassEffect == null)
			{
				return;
			}

			// シーンアウト時にMonoが既に破棄されているケースがあるのでこのチェックが必須.
			if (!Singleton<EffectManager>.IsValid())
			{
				return;
			}

			Singleton<EffectManager>.I.Destroy(m_ClassEffect);
			m_ClassEffect = null;
		}

		void SetupElement(global::UnitModel.Param unit)
		{
			int elementType = unit.Card.elementType;
			// Zero or negative element types hide the icon.
			if (elementType <= 0)
			{
				m_ElemSprite.gameObject.SetActive(false);
				return;
			}

			m_ElemSprite.gameObject.SetActive(true);
			m_ElemSprite.spriteName = CardModel.GetAttributeSpriteName(elementType);
		}

		void SetupWing(int bpLevel)
		{
			UserGrade grade = RoomSlotModel.BpLevelToUserGrade(bpLevel);
			string wingName = ClassGradeWingNameList[(int)grade];
			// Grades 0 to 2 map to empty names and hide the wing. Grades 3 and 4 set the wing
			// sprite.
			if (string.IsNullOrEmpty(wingName))
			{
				m_Wing.gameObject.SetActive(false);
				return;
			}
			m_Wing.SetSprite(wingName);
		}

		/// <summary>
		/// ターゲットの UnitRoot にアタッチされます
		/// </summary>
		public void SetTarget(Player target)
		{
			m_Target = target;
			// Clearing the target hides the badge.
			gameObject.SetActive(m_Target != null);
		}

		//----------------------------------------------------------------
		// Unity基底
		//----------------------------------------------------------------
		void OnDestroy()
		{
			DestroyClassEffect();
		}

		void OnEnable()
		{
			// エフェクトが先に生成されていることがあるので、Animationのみ有効にする
			if (m_ClassEffect != null)
			{
				m_ClassEffect.PlayDefault();
			}
		}

		public void RequestUpdate()
		{
			// Lets a caller place the badge immediately, and the frame check stops LateUpdate from
			// repeating the work that frame.
			LateUpdate();
		}

		void LateUpdate()
		{
			if (m_Target == null)
			{
				return;
			}
			if (!Singleton<CameraManager>.IsValid())
			{
				return;
			}

			int frame = Time.frameCount;
			if (m_LastUpdateFrame == frame)
			{
				return;
			}
			m_LastUpdateFrame = frame;

			float offset = 0f;
			// Characters with IsLargeWapon weapons get an extra 0.2 world units of clearance.
			if (IsLargeWapon(m_Target.unit.Card.WeaponType))
			{
				offset += 0.2f;
			}

			Vector3 worldPos = m_Target.transform.position;
			// For a target at y=1 with Height 1.5 holding a RiderLance, the point is y=2.7. That
			// point is projected to the viewport and raised by 5% of the view height. It is then
			// mapped into 2D-camera world space, and z is flattened to 0.
			worldPos.y += m_Target.Height + offset;  // 矩形の高さの分上を開ける
			Vector3 viewport = Singleton<CameraManager>.I.root3D.WorldToViewportPoint(worldPos);
			viewport.y += 0.05f;
			worldPos = Singleton<CameraManager>.I.root2D.ViewportToWorldPoint(viewport);
			worldPos.z = 0.0f;
			transform.position = worldPos;

			// 更新掛けてもスロット切り替え後RenderQueueが変わらないため、適用のタイミングを決めて適用してます
			if (m_IsInitClassEffectRenderQueue && m_ClassEffect != null && m_Panel != null && m_ClassEffectRenderQueue != (m_Panel.startingRenderQueue + 1))
			{
				UpdateClassEffect();
			}
		}

		bool IsLargeWapon(Refer.WeaponType weaponType)
		{
			return weaponType == Refer.WeaponType.RiderLance;
		}

		public int GetPanelDepth()
		{
			return m_Panel.depth;
		}
	}
}
