/// <summary>
/// Boat variant of MountableFloatRing: Awake sets the boat type and its sound-effect names.
/// Mounting hides the rider's child model, matched by card id, so the rider appears merged into the
/// boat. The jump motion is loaded from the rider's card data.
/// </summary>
public class MountableBoat : MountableFloatRing
{
	// SEセット名
	private const string SE_SET_NAME = "boat";

	// 事前読み込みするSEのパス
	public static System.Collections.Generic.List<string> GetPreLoadBoatSEPaths()
	{
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();

		// Sound読み込み
		list.Add(AssetModel.Sound.GetAssetPath("dl_car_acc_on_boat"));
		list.Add(AssetModel.Sound.GetAssetPath("dl_car_acc_hi_boat"));
		list.Add(AssetModel.Sound.GetAssetPath("dl_car_slide_on_boat"));
		list.Add(AssetModel.Sound.GetAssetPath("dl_car_jump_boat"));

		return list;
	}

	protected override void Awake()
	{
		base.Awake();
		// カートのタイプ設定
		carType = MountableCar.MountableObjectType.Boat;
		// SE設定
		carSeSetName = SE_SET_NAME;
		carSeNameAccOn = SE_NAME_ACC_ON;
		carSeNameAccHi = SE_NAME_ACC_HI;
		carSeNameSlide = SE_NAME_SLIDE;
		carSeNameJump = SE_NAME_JUMP;
	}

	/// <summary>
	/// プレイヤの乗車開始
	/// </summary>
	public override void mountPlayer(Player player, bool isSetState = true)
	{
		// プレイヤのステートを乗車に指定
		base.mountPlayer(player, isSetState);
		// プレイヤ側のキャラ表示を消す(カートとして溶け込む)
		int cardId = player.unit.Card.cardId / 10;
		// The card id is divided by 10 and zero-padded to seven digits. Example: 12345670 becomes
		// "ply_1234567".
		foreach (UnityEngine.Transform tr in myTransform)
		{
			if (tr.gameObject.name.Contains("ply_" + cardId.ToString("D7")))
			{
				tr.gameObject.SetActive(false);
			}
		}
	}

	// プレイヤのモーションを読み込む
	public override UnityEngine.AnimationClip LoadJumpMotion(Player player)
	{
		return Singleton<CharacterManager>.I.LoadCharacterAnimation
		(
			player.unit.Card.GetMountableBoatJumpMotion(player.unit.Card.WeaponSubType, player.jobStyleScene)
		);
	}
}
