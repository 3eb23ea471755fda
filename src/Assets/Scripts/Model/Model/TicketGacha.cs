/*
 * Builds the ticket gacha execution request from either a gacha master or a weapon gacha info
 * entry. It takes the gacha id, and takes the ticket count and ticket ids from the same ticket
 * sequence.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// チケットガチャを実行APIに送信するパラメータ.
/// </summary>
public class TicketGachaExeSendParam
{
	public int gId;
	public int nowTicketNum;
	public int[] itemIds;

	/// <summary>
	/// Private so instances come only from the Create methods.
	/// </summary>
	private TicketGachaExeSendParam() { }

	/// <summary>
	/// 実行のパラメータを生成する.
	/// </summary>
	/// <param name="gachaMaster">ガチャのマスター</param>
	/// <param name="useTickets">使用するチケット</param>
	/// <returns>パラメータ</returns>
	public static TicketGachaExeSendParam Create(GachaMaster gachaMaster, IEnumerable<ItemModel.Param> useTickets)
	{
		var ret = new TicketGachaExeSendParam();
		ret.gId = gachaMaster.id;
		ret.nowTicketNum = useTickets.GetTotalCount();
		// Keeps the sequence's order and any repeated ids; the sequence is enumerated again after
		// GetTotalCount.
		ret.itemIds = useTickets.Select(ticket => ticket.iId).ToArray();
		return ret;
	}

	/// <summary>
	/// 実行のパラメータを生成する.
	/// </summary>
	/// <param name="gachaInfo">ガチャの情報</param>
	/// <param name="useTickets">使用するチケット</param>
	/// <returns>パラメータ</returns>
	public static TicketGachaExeSendParam Create(GachaWeaponInfoModel.Param.Info gachaInfo, IEnumerable<ItemModel.Param> useTickets)
	{
		var ret = new TicketGachaExeSendParam();
		ret.gId = gachaInfo.id;
		ret.nowTicketNum = useTickets.GetTotalCount();
		ret.itemIds = useTickets.Select(ticket => ticket.iId).ToArray();
		return ret;
	}
}
