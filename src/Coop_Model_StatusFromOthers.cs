using System.Collections.Generic;

/// <summary>
/// 他のキャラクターの状態(バフ)を上書きでかける同期.
/// 攻撃データ(attackId, orderNo)と対象キャラのIDを送る.
/// </summary>
public class Coop_Model_StatusFromOthers : Coop_Model_Base
{
	/// <summary>
	/// Packet built up by calls. SetInfo, SetUpRate and the limit setters fill single values, while
	/// AddStatusData and AddTargetData append to lists that start empty.
	/// </summary>
	public int			attackerId;
	public float		buffTime;
	public float		upRate;
	public int			enhanceUpperLimit;
	public int			healUpperLimit;
	public List<int>	attackIdList	= new List<int>();
	public List<int>	orderNoList		= new List<int>();
	public List<int>	targetIdList	= new List<int>();

	public Coop_Model_StatusFromOthers()
	{
		packet_type = PACKET_TYPE.STATUS_FROM_OTHERS;
	}

	public void SetInfo(int attackerId, float buffTime)
	{
		this.attackerId = attackerId;
		this.buffTime = buffTime;
	}

	public void SetUpRate(float upRate)
	{
		this.upRate = upRate;
	}

	public void SetEnhanceLimit(int limit)
	{
		enhanceUpperLimit = limit;
	}

	public void SetHealLimit(int limit)
	{
		healUpperLimit = limit;
	}

	/// <summary>
	/// Both lists grow together, so one index pairs an attack with its order number. For example,
	/// AddStatusData(10,2) then AddStatusData(11,0) gives [10,11] and [2,0].
	/// </summary>
	public void AddStatusData(int attackId, int orderNo)
	{
		attackIdList.Add(attackId);
		orderNoList.Add(orderNo);
	}

	public void AddTargetData(int targetId)
	{
		targetIdList.Add(targetId);
	}
}
