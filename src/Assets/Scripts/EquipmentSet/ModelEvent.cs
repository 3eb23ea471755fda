using System.Collections.Generic;

namespace EquipmentSet
{
	/// <summary>
	/// モデルのイベント
	/// </summary>
	public class ModelEvent
	{
		/// <summary>
		/// One event class serves every type. Each type fills only the fields its handlers read.
		/// For example, FINISH_EDIT_NAME and SAVE_COMPLETE carry targetSet.
		/// </summary>
		public enum EventType
		{
			END_FLOW,
			START_SAVE,
			START_LOAD,
			FINISH_EDIT_NAME,
			LOAD_CONFIRM,
			LOAD_COMPLETE,
			SAVE_CONFIRM,
			SAVE_COMPLETE,
			NOTIFY_EX_BOARD_SLOT_RELEASED,
		}

		public EventType eventType;

		/// <summary>
		/// セットリスト
		/// データの反映、セット変更等の設定に使用する。
		/// </summary>
		public List<SetDataModel> setDataList;

		/// <summary>
		/// 装備中のセット情報。
		/// </summary>
		public SetDataModel currentSet;

		/// <summary>
		/// 現在選択中のセット情報。
		/// 適用済みかどうかに関わらず、すべての表示用データはこれで判定する。
		/// </summary>
		public SetDataModel targetSet;

		/// <summary>
		/// 下部メニュー表示状態
		/// </summary>
		public bool isVisibleBottomMenu;

		/// <summary>
		/// 上部メニュー表示状態
		/// </summary>
		public bool isVisibleTopMenu;

		/// <summary>
		/// 現在装備している装備とターゲットの装備に、武器の差分があるかどうか
		/// </summary>
		public bool hasWeaponDifference;

		public int exBoardSlot;
	}
}
