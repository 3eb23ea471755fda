using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// UI_Gacha: drawing a gacha from the gacha-info answer (confirm, send, retry), the crystal/ticket cost check, and
// which tickets count (expired ones do not) and go to the ticket gacha request.
public class GachaScreenTests : IDisposable
{
	readonly OutGameFixture m_Game = new OutGameFixture();
	readonly UI_Gacha m_Gacha;
	readonly GachaInfoModel m_Info;

	public GachaScreenTests()
	{
		SetTicketDeadline(null);
		m_Game.Data.m_Player = JSONSerializer.Deserialize<PlayerModel.Param>("{\"status\":{\"crystal\":120},\"stockItems\":["
			+ "{\"iId\":900,\"num\":3,\"dateInfoList\":[{\"num\":2,\"timestamp\":\"2026-01-01T00:00:00+09:00\"},{\"num\":1,\"timestamp\":\"2026-02-01T00:00:00+09:00\"}]},"
			+ "{\"iId\":901,\"num\":1},{\"iId\":5,\"num\":9}]}");
		m_Info = JSONSerializer.Deserialize<GachaInfoModel>("{\"serverDate\":\"2026-01-05T12:00:00+09:00\",\"result\":{\"gachaMasterList\":["
			+ "{\"id\":101,\"name\":\"プレミアム\",\"crystalNum\":50,\"campaignGachaInfo\":{\"campaignId\":7,\"desc\":\"初回半額\"}},"
			+ "{\"id\":102,\"name\":\"チケット\",\"costItem\":{\"iIds\":[900,901],\"num\":3,\"name\":\"ガチャ券\"}},"
			+ "{\"id\":100,\"name\":\"はじめて\"}]}}");
		m_Info.Apply();	// the server time comes with the answer
		m_Gacha = m_Game.Screen<UI_Gacha>();
		OutGameFixture.Set(m_Gacha, "m_GachaInfo", m_Info.result);	// as the gacha-info answer leaves it
	}

	public void Dispose()
	{
		SetTicketDeadline(null);
		m_Game.Dispose();
	}

	static void SetTicketDeadline(DateTime? time)
	{
		typeof(UI_Gacha).GetField("s_ticketRejectionTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, time);
	}

	// what a gacha button of the page does
	string Draw(int gachaId, Action<bool, bool> onComplete)
	{
		GachaMaster master = m_Info.result.gachaMasterList.Find(g => g.id == gachaId);
		typeof(UI_Gacha).GetMethod("RequestCharaGacha", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(m_Gacha, new object[] { master, onComplete, -1, -1 });
		return m_Game.Shown.body;
	}

	[Fact]
	public void CrystalGachaAsksThenSendsAndOffersRetry()
	{
		m_Game.SetMessage(Message.Common_msg.GACHA_CONFIRM_2, "{0}個で{1}を回す（所持{2}）");
		bool? drawn = null;
		Assert.Equal("50個でプレミアムを回す（所持120）\n\n初回半額", Draw(101, (ok, reload) => drawn = ok));
		Assert.Equal(Dialog.Type.YesNo, m_Game.Shown.type);

		m_Game.Shown.onComplete(Dialog.Result.Yes);	// sent; no server answers
		EngineLoop.RunFrames(2);
		Assert.Equal(2, m_Game.Shown.count);
		Assert.StartsWith("ERR_COMUNICATION", m_Game.Shown.body);
		Assert.Null(drawn);
		Assert.Equal(120, m_Game.Data.m_Player.status.crystal);

		m_Game.Shown.onComplete(Dialog.Result.Yes);	// retry goes out again
		EngineLoop.RunFrames(2);
		Assert.Equal(3, m_Game.Shown.count);

		Draw(101, (ok, reload) => drawn = ok);
		m_Game.Shown.onComplete(Dialog.Result.No);	// changed one's mind
		Assert.False(drawn);

		Assert.StartsWith("ERR_COMUNICATION", Draw(100, null));	// the free tutorial gacha is sent without asking
		Assert.Equal(5, m_Game.Shown.count);
	}

	[Fact]
	public void ShortCrystalOrTicketsStopTheDraw()
	{
		m_Game.Data.m_Player.status.crystal = 49;
		bool? drawn = null;
		Assert.Equal("CMN_CRYSTAL_SHORTAGE_AND_BUY", Draw(101, (ok, reload) => drawn = ok));
		Assert.Equal(Dialog.Type.YesNo, m_Game.Shown.type);	// offers to buy crystal
		m_Game.Shown.onComplete(Dialog.Result.No);
		Assert.False(drawn);

		// two of the three tickets of 900 ran out on Jan 1: 1 + 1 of 901 left, 3 needed
		m_Game.SetMessage(Message.Common_msg.GACHA_TICKET_SHORTAGE, "{0}が足りません");
		Assert.Equal("ガチャ券が足りません", Draw(102, (ok, reload) => drawn = ok));
		Assert.Equal(Dialog.Type.OK, m_Game.Shown.type);	// tickets are not sold

		m_Info.result.gachaMasterList[1].costItem.num = 2;
		m_Game.SetMessage(Message.Common_msg.GACHA_TICKET_CONFIRM, "{0}を{1}枚使って{2}（所持{3}枚）");
		Assert.Equal("ガチャ券を2枚使ってチケット（所持2枚）", Draw(102, (ok, reload) => drawn = ok));
		Assert.Equal(Dialog.Type.YesNo, m_Game.Shown.type);
	}

	[Fact]
	public void TicketGachaSendsOnlyTheTicketsStillValid()
	{
		ItemModel.Param[] visible = UI_Gacha.GetVisibleTickets(new[] { 900, 901 }).ToArray();
		Assert.Equal(new[] { 900, 901 }, visible.Select(t => t.iId));
		Assert.Equal(1, visible[0].num);	// the part of 900 that lasts to February

		TicketGachaExeSendParam send = TicketGachaExeSendParam.Create(m_Info.result.gachaMasterList[1], visible);
		Assert.Equal(102, send.gId);
		Assert.Equal(2, send.nowTicketNum);
		Assert.Equal(new[] { 900, 901 }, send.itemIds);

		SetTicketDeadline(new DateTime(2025, 12, 31));	// an earlier answer: nothing had run out yet
		Assert.Equal(4, UI_Gacha.GetVisibleTickets(new[] { 900, 901 }).GetTotalCount());
	}
}
