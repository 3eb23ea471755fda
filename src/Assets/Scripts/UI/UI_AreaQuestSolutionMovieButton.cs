using UnityEngine;

/// <summary>
/// ソリューションムービー呼び出しボタン.
/// </summary>
public class UI_AreaQuestSolutionMovieButton : MonoBehaviour
{
	/// <summary>
	/// URL.
	/// </summary>
	public string SolutionURL = string.Empty;

	/// <summary>
	/// Ons the button.
	/// </summary>
	/// <param name="buttonObj">F button object.</param>
	public void OnButton(GameObject buttonObj)
	{
		// An empty URL makes the button do nothing.
		if (string.IsNullOrEmpty(SolutionURL))
			return;
		var url = SolutionURL;
		// A value without a scheme is treated as a file under the image host's solution folder.
		// Full URLs are used as given.
		if (!url.Contains("://"))
			url = NetworkManager.IMG_HOST + "img/solution/a/" + SolutionURL;
		// ダイアログを出す.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OPEN_SOLUTION_MOVIE), (Dialog.Result sel) =>
		{
			if (sel == Dialog.Result.Yes)
			{
				Application.OpenURL(url);
			}
		}, false);
	}
}
