/*
 * Base class for the vote match-up views. Show and Hide are empty virtual hooks that the
 * subclasses override. Two serializable helpers hold labels and sprites set in the Inspector:
 * UnitInfo writes one character's name, sub label and formatted vote count, and VotesGuage turns
 * two vote counts into fill amounts for a pair of sprites.
 */
using System;
using UnityEngine;

public abstract class UI_VoteMatchUpViewBase : MonoBehaviour
{

	/// <summary>
	/// 表示開始
	/// </summary>
	public virtual void Show()
	{
	}

	/// <summary>
	/// メニュー消去
	/// </summary>
	public virtual void Hide()
	{
	}

	#region Inner class

	[Serializable]
	protected class UnitInfo
	{
		/// <summary>
		/// キャラ名ラベル
		/// </summary>
		[SerializeField]
		private UILabel		m_LabelName;

		/// <summary>
		/// キャラ名でもCV名でもない方のラベル
		/// </summary>
		[SerializeField]
		private UILabel		m_LabelSubName;

		/// <summary>
		/// 得票数ラベル
		/// </summary>
		[SerializeField]
		private UILabel		m_LabelVotes;

		public void SetLabels(string name, string subName)
		{
			m_LabelName.text = name;
			m_LabelSubName.text = subName;
		}

		public void SetVotesLabel(int votes)
		{
			// "#,0" groups thousands with the culture's separator, so 12345 becomes "12,345" under
			// an English culture before it goes into the message format.
			m_LabelVotes.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_LIST_ITEM_NUM), votes.ToString("#,0"));
		}
	}
	
	[Serializable]
	public class VotesGuage
	{
		/// <summary>
		/// 左投票ゲージ
		/// </summary>
		[SerializeField]
		private UISprite	m_SpriteLeft;

		/// <summary>
		/// 右投票ゲージ
		/// </summary>
		[SerializeField]
		private UISprite	m_SpriteRight;

		/// <summary>
		/// ゲージ表示
		/// </summary>
		/// <param name="left">左ゲージ投票数</param>
		/// <param name="right">右ゲージ投票数</param>
		public void Show(int left, int right)
		{
			// With no votes on either side, the division below would be by zero, so both sides are
			// shown at half instead.
			if(left + right <= 0)
			{
				// 投票数がない場合は半々で表示
				m_SpriteRight.fillAmount = m_SpriteLeft.fillAmount = 0.5f;
				return;
			}
			// Each side's share of the total, so the two fills always add up to 1; 30 and 10 votes
			// give 0.75 and 0.25.
			m_SpriteLeft.fillAmount = (float)left / (float)(left + right);
			m_SpriteRight.fillAmount = (float)right / (float)(left + right);
		}
	}

	#endregion Inner class
}
