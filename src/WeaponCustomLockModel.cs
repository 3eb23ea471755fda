/*
 * Builds and receives the request that toggles the lock on one custom skill slot of a weapon.
 * PostData.Create reads the lock status of every slot, flips the chosen one and sends the 1-based
 * numbers of all slots that end up Locked, so the server gets the full lock set rather than only
 * the change. The response returns the updated weapon.
 */
using System.Collections.Generic;

/// <summary>
/// 武器のパッシブスキルを錠開閉した時のコマンド
/// </summary>
public class WeaponCustomLockModel : BaseModel
{
	public static readonly string URL = "ajax/deck/combine-skill-lock";

	public Param result;

	public class Param
	{
		/// <summary>
		/// 武器パラメータ
		/// </summary>
		public WeaponModel.Param weapon;
	}

	/// <summary>
	/// ポストデータに変換するためのクラス
	/// </summary>
	public class PostData
	{
		/// <summary>
		/// 武器ID
		/// </summary>
		public string uwId;

		/// <summary>
		/// 錠が掛けられているスロットの情報
		/// </summary>
		public List<int> lockNo = new List<int>();

		/// <summary>
		/// Private, so instances can only come from Create.
		/// </summary>
		private PostData()
		{
		}

		/// <summary>
		/// 錠状態の退避変数
		/// </summary>
		private static WeaponModel.CustomSkillLockStatus[] s_lockStatus = new WeaponModel.CustomSkillLockStatus[WeaponModel.Combine.SLOT_COUNT];

		/// <summary>
		/// POSTデータを生成する
		/// </summary>
		public static PostData Create(WeaponModel.Param weapon, int slotIndex)
		{
			// Copies the current status of every slot into the static buffer. The buffer is shared
			// by all calls and overwritten on each one.
			for( int cnt=0, size=s_lockStatus.Length ; cnt<size ; ++cnt )
			{
				s_lockStatus[cnt] = weapon.Combine.GetLockStatus( cnt );
			}

			// 対象のスキル枠のロック状態を変更する
			s_lockStatus[slotIndex] = ( ( s_lockStatus[slotIndex] == WeaponModel.CustomSkillLockStatus.Locked ) ? WeaponModel.CustomSkillLockStatus.Lockable : WeaponModel.CustomSkillLockStatus.Locked );

			// ロックが掛かっているスキル枠だけPostDataに登録する
			PostData postData = new PostData();
			// The weapon passed in is only read; its own lock state is left as it was.
			postData.uwId = weapon.uwId;
			{
				for( int cnt=0, size=s_lockStatus.Length ; cnt<size ; ++cnt )
				{
					if( s_lockStatus[cnt] == WeaponModel.CustomSkillLockStatus.Locked )
					{
						// Slot numbers are 1-based, matching lockNo elsewhere. For example, if
						// slot 0 is Locked, slot 1 is Lockable and the others are not Locked,
						// slotIndex 1 gives lockNo [1, 2].
						postData.lockNo.Add( cnt+1 );
					}
				}
			}

			return postData;
		}
	}
}
