using UnityEngine;
using Xunit;

// The common Yes/No dialog as the start builds it: its answer reaches the caller once the close tween ends (UI_Dialog.OnCloseComplete).
public class DialogTests
{
	[Fact]
	public void TitlesCacheClearQuestionClosesOnNoAndAnswersReachTheCaller()
	{
		UI_Common common = TitleScreenTests.OpenOutGame(OutGameManager.Scene.Title, () => Object.FindObjectOfType<UI_Title>() is UI_Title t && t.gameObject.activeInHierarchy);
		try
		{
			UI_Title title = Object.FindObjectOfType<UI_Title>();
			title.OnClick(Button(title, "Button Cache Clear"));
			Assert.True(common.IsOpenDialog());
			UI_Dialog dialog = common.CurrentDialog;
			dialog.OnButton(Button(dialog, "Button No"));
			Assert.True(common.IsOpenDialog());		// closing: the tween plays first
			EngineLoop.RunFrames(90);
			Assert.False(common.IsOpenDialog());
			Assert.Same(title, OutGameManager.I.CurrentGroup);	// No: the Title stays

			Dialog.Result answer = Dialog.Result.None;
			common.OpenDialog(Dialog.Type.YesNo, "", r => answer = r);
			Assert.True(common.IsOpenDialog());
			dialog.OnButton(Button(dialog, "Button Yes"));
			EngineLoop.RunFrames(90);
			Assert.Equal(Dialog.Result.Yes, answer);
			Assert.False(common.IsOpenDialog());
		}
		finally { TitleScreenTests.CloseOutGame(); }
	}

	[Fact]
	public void ItemsDialogOpensAndItsOKReachesTheCaller()
	{
		UI_Common common = TitleScreenTests.OpenOutGame(OutGameManager.Scene.Title, () => Object.FindObjectOfType<UI_Title>() is UI_Title t && t.gameObject.activeInHierarchy);
		try
		{
			Assert.False(common.IsOpenItemsDialog());
			Dialog.Result answer = Dialog.Result.None;
			common.OpenItemsDialog(Dialog.Type.OK, "Reward", "", new System.Collections.Generic.List<GlobalDataManager.Item>(), r => answer = r);
			Assert.True(common.IsOpenItemsDialog());
			common.ItemsDialog.OnButton(Button(common.ItemsDialog, "Button OK"));
			EngineLoop.RunFrames(90);
			Assert.Equal(Dialog.Result.Yes, answer);
			Assert.False(common.IsOpenItemsDialog());
		}
		finally { TitleScreenTests.CloseOutGame(); }
	}

	// the tapped object, named as the prefab's button is (the handlers switch on the name)
	static GameObject Button(Component under, string name)
	{
		GameObject button = new GameObject(name);
		button.transform.parent = under.transform;
		return button;
	}
}
