/*
 * Plain pair of ints sent together: a user building ID and the model number to switch it to.
 */
using UnityEngine;

public class TownChangeSendParam {
	/** ユーザ建築物ID */
	public int ubId;
	/** 変更先の建築物ID */
	public int modelChangeNo;
}
