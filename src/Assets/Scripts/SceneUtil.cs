/// <summary>
/// 画面遷移の近道（開き方を指定してガチャ画面を開くなど）
/// </summary>
public static class SceneUtil
{
	/// <summary>武器ガチャを開く</summary>
	public static void GotoWeaponGacha()
	{
		UI_Gacha.Option option = new UI_Gacha.Option();
		// Only the sub type is set; every other option keeps its default.
		option.subGachaType = GachaRevivalGachaModel.GachaType.Weapon;
		GotoGacha(option);
	}

	/// <summary>チケットで引くガチャを開く</summary>
	public static void GotoTicketGacha(GachaRevivalGachaModel.GachaType gachaType, int gachaId)
	{
		UI_Gacha.Option option = new UI_Gacha.Option();
		// Ticket main type with the given sub type and gacha ID.
		option.mainGachaType = UI_Gacha.MainGachaType.Ticket;
		option.subGachaType = gachaType;
		option.gachaId = gachaId;
		GotoGacha(option);
	}

	/// <summary>ガチャを開いてチケット一覧を出す</summary>
	public static void GotoTicketList()
	{
		UI_Gacha.Option option = new UI_Gacha.Option();
		option.autoOpenTicketList = true;
		GotoGacha(option);
	}

	/// <summary>ガチャを開いて復刻一覧を出す</summary>
	public static void GotoRevivalList()
	{
		UI_Gacha.Option option = new UI_Gacha.Option();
		option.autoOpenRevivalList = true;
		GotoGacha(option);
	}

	/// <summary>ガチャを開いて宝玉購入を出す</summary>
	public static void GotoGachaAndOpenPurchase()
	{
		UI_Gacha.Option option = new UI_Gacha.Option();
		option.autoOpenPurchaseCrystal = true;
		GotoGacha(option);
	}

	/// <summary>ガチャを開いてアイテムショップを出す</summary>
	public static void GotoGachaAndOpenItem()
	{
		UI_Gacha.Option option = new UI_Gacha.Option();
		option.autoOpenPurchaseItem = true;
		GotoGacha(option);
	}

	// ガチャ画面は開くときに環境情報のオプションを読んで、使い終わったら戻す
	private static void GotoGacha(UI_Gacha.Option option)
	{
		// The option is stored in the global environment before switching, so the gacha screen
		// finds it whether OutGameManager is live or the OutGame scene must load first.
		Singleton<GlobalDataManager>.I.m_Environment.gachaOption = option;
		SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
	}
}
