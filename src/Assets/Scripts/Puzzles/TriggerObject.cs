/*
 * Forwards this object's trigger enter, stay and exit events to other stage objects that implement
 * ITriggerReceiver, chosen by object id. The ids come from a "recvId" entry in the quest data's
 * variable string, or else from the serialized array. Receivers are looked up in the
 * StageManager's stage objects on the first trigger event and cached for later events.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Schema;

////////////////////////////////////////
public class TriggerObject : PlacementObject {

	////////////////////////////////////////
	private ITriggerReceiver[] m_receivers;

	[ SerializeField ]
	private int[] m_receiverIds = new int[0];

	////////////////////////////////////////
	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

		if (data.generateData == null)
			return;

		ParseVariable(data.generateData.variable);
	}

	private void ParseVariable(string variable) {
		if (string.IsNullOrEmpty(variable))
			return;

		var map = variable.Split('|');

		foreach (var param in map) {
			var kv = param.Split(':');

			var key = kv[0];
			switch (key ?? "") {
			case "recvId":
				// For "recvId:3:7" the ids become [3, 7]. Every value after the key must be an
				// integer, or int.Parse throws. Other keys are ignored.
				m_receiverIds = kv.Skip(1).Select(s => int.Parse(s)).ToArray();
				break;
			}
		}
	}

	private ITriggerReceiver[] ResolveReceivers() {
		// Returning null leaves m_receivers unset, so the lookup is retried on the next trigger
		// event.
		if (m_receiverIds == null || !Singleton<StageManager>.IsValid())
			return null;

		return Singleton<StageManager>.I.stageObjects
			.Select(so => so as ITriggerReceiver)
			.Where(recv => (recv is PlacementObject) && m_receiverIds.Contains((recv as PlacementObject).objectId))
			.ToArray();
	}

	private void AcquireReceiver() {
		// get on first
		if (m_receivers != null)
			return;
	
		// Once a non-null array is cached it is never refreshed, even if it is empty.
		m_receivers = ResolveReceivers();
	}

	protected override void OnTriggerEnter(Collider collider) {
		AcquireReceiver();

		if (m_receivers != null) {
			for (int i = 0, max = m_receivers.Length; i < max; ++i) {
				var receiver = m_receivers[ i ];
				if (!ExistsReceiver(receiver))
					continue;
				
				receiver.TriggerEnter(this, collider);
			}
		}
	}

	private void OnTriggerStay(Collider collider) {
		AcquireReceiver();

		if (m_receivers != null) {
			for (int i = 0, max = m_receivers.Length; i < max; ++i) {
				var receiver = m_receivers[ i ];
				if (!ExistsReceiver(receiver))
					continue;

				receiver.TriggerStay(this, collider);
			}
		}
	}

	private void OnTriggerExit(Collider collider) {
		AcquireReceiver();

		if (m_receivers != null) {
			for (int i = 0, max = m_receivers.Length; i < max; ++i) {
				var receiver = m_receivers[ i ];
				if (!ExistsReceiver(receiver))
					continue;


				receiver.TriggerExit(this, collider);
			}
		}
	}

	private bool ExistsReceiver(ITriggerReceiver receiver) {
		// Destroyed Unity objects are not C# null but compare equal to null through
		// UnityEngine.Object's overloaded ==, so the cast lets the check catch them. Plain C#
		// receivers fall back to an ordinary null check.
		var unityObj = receiver as UnityEngine.Object;
		if (!object.ReferenceEquals(unityObj, null))
			return unityObj != null;

		return !(receiver == null);
	}
}
