/*
 * Lets the player pick one of seven secret questions and enter an answer, then sends a
 * change-question request. Open fills the popup with the seven question messages and Close empties
 * it again, so repeated opens don't stack duplicate items. The question is sent as its 1-based
 * position in the popup. The response handler shows an OK dialog for the listed input errors,
 * offers retry-or-fatal for other errors, and on success closes after a confirmation dialog.
 */
using UnityEngine;

public class UI_AccountChangeQuestion : MonoBehaviour
{
	[SerializeField] private UIPopupList popupListSecretQuestion;

	[SerializeField] private UIInput inputSecretAnswer;

	/// <summary>
	/// Run by every Close, on success and on cancel alike.
	/// </summary>
	private System.Action callbackComplete;

	public void Open(System.Action onComplete)
	{
		// Item order fixes the number sent: SECRET_Q_1 is added first, so choosing it sends 1.
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_1));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_2));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_3));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_4));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_5));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_6));
		popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_7));
		inputSecretAnswer.value = string.Empty;
		callbackComplete = onComplete;
		base.gameObject.SetActive(true);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
		if (callbackComplete != null)
		{
			callbackComplete();
		}
		// Clearing after the callback leaves the popup empty for the next Open, which appends the
		// seven items again.
		popupListSecretQuestion.items.Clear();
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "ButtonChenge":
			// IndexOf gives the selected item's 0-based position, or -1 when the value isn't in
			// the list, so the type ranges from 0 to 7: the second item gives 2 and no match gives
			// 0.
			RequestChangeQuestion(popupListSecretQuestion.items.IndexOf(popupListSecretQuestion.value) + 1, inputSecretAnswer.value);
			break;
		case "ButtonClose":
			Close();
			break;
		}
	}

	private void RequestChangeQuestion(int type, string answer)
	{
		// Type 0 means nothing valid was picked; after that, a null or empty answer is rejected.
		if (type <= 0)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_QUESTION_TYPE_INVALID), null, false);
		}
		else if (string.IsNullOrEmpty(answer))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_QUESTION_INVALID), null, false);
		}
		else
		{
			RegisterChangeQuestionModel.RequestChangeQuestion requestChangeQuestion = new RegisterChangeQuestionModel.RequestChangeQuestion();
			requestChangeQuestion.secretQuestionType = type;
			requestChangeQuestion.secretQuestionAnswer = answer;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request(RegisterChangeQuestionModel.RequestChangeQuestion.URL, requestChangeQuestion, delegate(RegisterChangeQuestionModel ret)
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				switch (ret.Error)
				{
				default:
					// Yes retries with the captured type and answer; No leaves for the fatal
					// out-game scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestChangeQuestion(type, answer);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER:
				case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_SELECTED:
				case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_TOO_LONG:
					// Input errors reported by the server only show their message, and the view
					// stays open for another try.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					break;
				case App.Network.Error.NONE:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_COMPLETE_QUESTION), delegate
					{
						Close();
					}, false);
					break;
				}
			}, string.Empty);
		}
	}
}
