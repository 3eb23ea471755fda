/*
 * Defines the commands of a share-house message sequence, each configured from a string array.
 * ParseParam reads fields from args, where args[1] is an optional Before/After tag, and returns
 * the next unread index so that subclasses continue from it. Instantiate builds a right-side item
 * for Send commands and a left-side item for Recv commands. Enter stores the owning list, Update
 * advances timers, IsEnd reports when the command may finish and Skip forces that state. Exit on
 * the Send and Recv commands moves the owner to the next item.
 */
using UnityEngine;

public class UI_ShareHouseMissionMsgCommand {
	public enum Type {
		Before,
		After,
	}

	public class CommandBase {
		public Type type;

		protected UI_ShareHouseMissionMsgList m_Owner = null;

		/// <summary>
		/// Whenever args has two or more entries, args[1] is consumed even if it is neither tag,
		/// which leaves type at its default Before. For example, {"x","After","1.5"} sets After and
		/// returns 2.
		/// </summary>
		public virtual int ParseParam(string[] args) {
			int index = 1;
			if(args.Length >= 2) {
				switch(args[index]) {
				case "Before":
					type = Type.Before;
					break;
				case "After":
					type = Type.After;
					break;
				}
				index++;
			}
			return index;
		}

		public virtual UI_ShareHouseMissionMsgItem Instantiate(UI_ShareHouseMissionMsgList owner) {
			return null;
		}

		public virtual bool Skip() {
			return true;
		}

		public virtual void Enter(UI_ShareHouseMissionMsgList owner) {
			m_Owner = owner;
		}

		public virtual void Update(float deltaTime) {
		}

		public virtual bool IsEnd() {
			return true;
		}

		public virtual void Exit() {
		}
	}

	public class Wait : CommandBase {
		private float waitTime = 0f;
		public override int ParseParam(string[] args) {
			int index = base.ParseParam(args);

			// An unparsable value leaves waitTime at 0. IsEnd needs a strictly negative time, so
			// even 0 lasts until one Update with a positive deltaTime. args must hold an element
			// at index, or this throws.
			float.TryParse(args[index], out waitTime);
			index++;

			return index;
		}

		public override void Update(float deltaTime) {
			waitTime -= deltaTime;
		}

		/// <summary>
		/// Setting the timer below zero makes IsEnd true at once.
		/// </summary>
		public override bool Skip() {
			waitTime = -1f;
			return true;
		}

		public override bool IsEnd() {
			if(waitTime < 0f) {
				return true;
			}
			return false;
		}
	}

	public class SendStamp : CommandBase {
		string m_CharaTex = null;
		string m_StampName = string.Empty;
		float m_ReadTime = 0f;
		bool isSend = false;

		public override int ParseParam(string[] args) {
			int index = base.ParseParam(args);

			m_CharaTex = args[index];
			index++;

			m_StampName = args[index];
			index++;

			// The length test counts the tag slot, so a read time is taken only when args has a
			// fifth element, which is args[4] when the tag is present.
			if(args.Length >= 5) {
				float.TryParse(args[index], out m_ReadTime);
				index++;
			}
			return index;
		}

		public override UI_ShareHouseMissionMsgItem Instantiate(UI_ShareHouseMissionMsgList owner) {
			var obj = GameObject.Instantiate(owner.OriginRightItem) as GameObject;
			var item = obj.GetComponent<UI_ShareHouseMissionMsgItem>();
			item.gameObject.SetActive(true);
			item.Setup(UI_ShareHouseUtil.CreateCharacterIconPath(m_CharaTex), UI_ShareHouseMissionMsgItem.Type.Send);
			item.SetupStamp(UI_ShareHouseUtil.CreateStampPath(m_StampName));
			return item;
		}

		public override void Enter(UI_ShareHouseMissionMsgList owner) {
			base.Enter(owner);
			owner.EnableDuringInput();
		}

		/// <summary>
		/// The first press of mouse button 0 shows the item, plays the receive sound and marks the
		/// item sent. The countdown starts in that same frame. With read time 0 the command ends
		/// right after the press; with 1.0 at 0.016 s per frame it ends about 63 frames later.
		/// </summary>
		public override void Update(float deltaTime) {
			if(Input.GetMouseButtonDown(0) && !isSend) {
				m_Owner.EnableView();
				Singleton<SoundManager>.I.PlaySplitSE(UI_ShareHouseMissionMsgList.RecvSeName);
				isSend = true;
			}

			if(!isSend) {
				return;
			}

			m_ReadTime -= deltaTime;
		}

		/// <summary>
		/// m_Owner is set only in Enter, so Skip and Exit here need Enter to have run first.
		/// </summary>
		public override bool Skip() {
			m_Owner.EnableView();
			isSend = true;
			m_ReadTime = -1f;
			return true;
		}

		public override bool IsEnd() {
			bool isEnd = isSend;
			isEnd &= (m_ReadTime < 0f);
			return isEnd;
		}

		/// <summary>
		/// EbableRead is called before NextItem here, while the Recv commands call EnableView
		/// instead.
		/// </summary>
		public override void Exit() {
			m_Owner.EbableRead();
			m_Owner.NextItem();
			base.Exit();
		}
	}
	/// <summary>
	/// Repeats SendStamp step for step but sets up an emotion instead of a stamp.
	/// </summary>
	public class SendEmotion : CommandBase {
		protected string m_CharaTex = null;
		string m_EmotionName = string.Empty;
		float m_ReadTime = 0f;
		bool isSend = false;

		public override int ParseParam(string[] args) {
			int index = base.ParseParam(args);

			m_CharaTex = args[index];
			index++;

			m_EmotionName = args[index];
			index++;

			if(args.Length >= 5) {
				float.TryParse(args[index], out m_ReadTime);
				index++;
			}
			return index;
		}

		public override UI_ShareHouseMissionMsgItem Instantiate(UI_ShareHouseMissionMsgList owner) {
			var obj = GameObject.Instantiate(owner.OriginRightItem) as GameObject;
			var item = obj.GetComponent<UI_ShareHouseMissionMsgItem>();
			item.gameObject.SetActive(true);
			item.Setup(UI_ShareHouseUtil.CreateCharacterIconPath(m_CharaTex), UI_ShareHouseMissionMsgItem.Type.Send);
			item.SetupEmotion(UI_ShareHouseUtil.CreateEmotionName(m_EmotionName));
			return item;
		}

		public override void Enter(UI_ShareHouseMissionMsgList owner) {
			base.Enter(owner);
			owner.EnableDuringInput();
		}

		public override void Update(float deltaTime) {
			if(Input.GetMouseButtonDown(0) && !isSend) {
				m_Owner.EnableView();
				Singleton<SoundManager>.I.PlaySplitSE(UI_ShareHouseMissionMsgList.RecvSeName);
				isSend = true;
			}

			if(!isSend) {
				return;
			}

			m_ReadTime -= deltaTime;
		}

		public override bool Skip() {
			m_Owner.EnableView();
			isSend = true;
			m_ReadTime = -1f;
			return true;
		}

		public override bool IsEnd() {
			bool isEnd = isSend;
			isEnd &= (m_ReadTime < 0f);
			return isEnd;
		}

		public override void Exit() {
			m_Owner.EbableRead();
			m_Owner.NextItem();
			base.Exit();
		}
	}

	public class RecvMessage : CommandBase {
		string m_CharaTex = null;
		string m_Message = string.Empty;
		float m_DuringInputTime = 0;
		public override int ParseParam(string[] args) {
			int index = base.ParseParam(args);

			m_CharaTex = args[index];
			index++;

			m_Message = args[index];
			index++;

			if(args.Length >= 5) {
				float.TryParse(args[index], out m_DuringInputTime);
				index++;
			}
			return index;
		}

		public override UI_ShareHouseMissionMsgItem Instantiate(UI_ShareHouseMissionMsgList owner) {
			var obj = GameObject.Instantiate(owner.OriginLeftItem) as GameObject;
			var item = obj.GetComponent<UI_ShareHouseMissionMsgItem>();
			item.gameObject.SetActive(true);
			item.Setup(UI_ShareHouseUtil.CreateCharacterIconPath(m_CharaTex), UI_ShareHouseMissionMsgItem.Type.Recv);

			item.SetupMessage(m_Message);
			return item;
		}

		public override void Enter(UI_ShareHouseMissionMsgList owner) {
			base.Enter(owner);
			// With no fifth element the time stays 0. No indicator is enabled, and the message
			// ends after the first Update with a positive deltaTime.
			if(m_DuringInputTime > 0.0f) {
				owner.EnableDuringInput();
			}
		}

		public override void Update(float deltaTime) {
			m_DuringInputTime -= deltaTime;
		}

		public override bool Skip() {
			m_DuringInputTime = -1f;
			return true;
		}

		public override bool IsEnd() {
			return (m_DuringInputTime < 0f);
		}

		/// <summary>
		/// Shows the item, advances the owner and plays the receive sound on leaving, so the sound
		/// follows the end of the wait.
		/// </summary>
		public override void Exit() {
			m_Owner.EnableView();
			m_Owner.NextItem();
			Singleton<SoundManager>.I.PlaySplitSE(UI_ShareHouseMissionMsgList.RecvSeName);
			base.Exit();
		}
	}

	/// <summary>
	/// There are no Update or IsEnd overrides, so IsEnd returns true at once and RecvStamp and
	/// RecvEmotion finish as soon as they start. Their Exit matches RecvMessage's.
	/// </summary>
	public class RecvStamp : CommandBase {
		protected string m_CharaTex = null;
		string m_StampName = string.Empty;

		public override int ParseParam(string[] args) {
			int index = base.ParseParam(args);

			m_CharaTex = args[index];
			index++;

			m_StampName = args[index];
			index++;
			return index;
		}

		public override UI_ShareHouseMissionMsgItem Instantiate(UI_ShareHouseMissionMsgList owner) {
			var obj = GameObject.Instantiate(owner.OriginLeftItem) as GameObject;
			var item = obj.GetComponent<UI_ShareHouseMissionMsgItem>();
			item.gameObject.SetActive(true);
			item.Setup(UI_ShareHouseUtil.CreateCharacterIconPath(m_CharaTex), UI_ShareHouseMissionMsgItem.Type.Recv);
			item.SetupStamp(UI_ShareHouseUtil.CreateStampPath(m_StampName));
			return item;
		}

		public override void Exit() {
			m_Owner.EnableView();
			m_Owner.NextItem();
			Singleton<SoundManager>.I.PlaySplitSE(UI_ShareHouseMissionMsgList.RecvSeName);
			base.Exit();
		}
	}
	public class RecvEmotion : CommandBase {
		protected string m_CharaTex = null;
		string m_EmotionName = string.Empty;

		public override int ParseParam(string[] args) {
			int index = base.ParseParam(args);

			m_CharaTex = args[index];
			index++;

			m_EmotionName = args[index];
			index++;
			return index;
		}

		public override UI_ShareHouseMissionMsgItem Instantiate(UI_ShareHouseMissionMsgList owner) {
			var obj = GameObject.Instantiate(owner.OriginLeftItem) as GameObject;
			var item = obj.GetComponent<UI_ShareHouseMissionMsgItem>();
			item.gameObject.SetActive(true);
			item.Setup(UI_ShareHouseUtil.CreateCharacterIconPath(m_CharaTex), UI_ShareHouseMissionMsgItem.Type.Recv);
			item.SetupEmotion(UI_ShareHouseUtil.CreateEmotionName(m_EmotionName));
			return item;
		}

		public override void Exit() {
			m_Owner.EnableView();
			m_Owner.NextItem();
			Singleton<SoundManager>.I.PlaySplitSE(UI_ShareHouseMissionMsgList.RecvSeName);
			base.Exit();
		}
	}

}
