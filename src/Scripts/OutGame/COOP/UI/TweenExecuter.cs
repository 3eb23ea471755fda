/*
 * Runs position tweens configured in the inspector through iTween, and lets a coroutine wait until
 * every tween under a GameObject has finished. Execute sets IsRunning and the iTween completion
 * callback clears it.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

namespace CoopPortal
{
	public class TweenExecuter : MonoBehaviour
	{
		public enum Type
		{
			MoveTo,
		}

		[SerializeField]
		private Type m_TweenType;

		[SerializeField]
		private Vector3 m_StartPosition = Vector3.zero;

		[SerializeField]
		private Vector3 m_EndPosition = Vector3.zero;

		[SerializeField]
		private float m_MoveTime;

		[SerializeField]
		private iTween.EaseType m_EaseType;

		public bool IsRunning
		{
			get;
			private set;
		}

		public static IEnumerator ExecuteAll(GameObject obj)
		{
			var executerList = obj.GetComponentsInChildren<TweenExecuter>();
			for (int i = 0; i < executerList.Length; ++i)
			{
				executerList[i].Execute();
			}

			var isFinished = false;
			while (!isFinished)
			{
				// Polls once per frame, so at least one frame passes even when no tween is
				// running.
				isFinished = !executerList.Select(t => t.IsRunning).Where(b => b).Any();
				yield return null;
			}
		}

		public void Execute()
		{
			ResetPosition();
			this.IsRunning = true;
			var hash = this.CreateHash();
			switch (this.m_TweenType)
			{
				case Type.MoveTo:
					iTween.MoveTo(this.gameObject, hash);
					break;
				default:
					// A type with no tween is marked finished at once, so ExecuteAll does not wait
					// on it.
					this.IsRunning = false;
					break;
			}
		}

		private void ResetPosition()
		{
			this.transform.localPosition = this.m_StartPosition;
		}

		private Hashtable CreateHash()
		{
			var ht = new Hashtable();
			ht.Add("islocal", true);
			ht.Add("time", this.m_MoveTime);
			ht.Add("easetype", this.m_EaseType);
			ht.Add("oncompletetarget", this.gameObject);
			// iTween calls this method by name on oncompletetarget when the move ends; after a
			// MoveTo, it is the only place IsRunning becomes false.
			ht.Add("oncomplete", "OnCompleteTween");

			ht.Add("x", this.m_EndPosition.x);
			ht.Add("y", this.m_EndPosition.y);
			ht.Add("z", this.m_EndPosition.z);

			return ht;
		}

		/// <summary>
		/// アニメ終了
		/// </summary>
		private void OnCompleteTween()
		{
			this.IsRunning = false;
		}
	}
}
