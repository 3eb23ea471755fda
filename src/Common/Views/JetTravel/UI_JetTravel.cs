using UnityEngine;
using System;

/// <summary>
/// ルーンの記憶(ジェットトラベル) 画面.
/// イベント選択 → ロケーション選択 → ロケーション詳細 の順にビューを切り替える.
/// </summary>
public class UI_JetTravel : UIController
{
	private enum ViewType
	{
		None = -1,
		EventSelect,
		LocationSelect,
		LocationDetail,
	}

	// ビューのプレハブ
	private static readonly string[] VIEW_PREFAB_PATHS =
	{
		"UI/Prefabs/JetTravel/UI_JetTravelEventSelectView",
		"UI/Prefabs/JetTravel/UI_JetTravelLocationSelectView",
		"UI/Prefabs/JetTravel/UI_JetTravelLocationDetailView",
	};

	// ビューの親
	[SerializeField]
	private Transform m_ViewRoot;

	private JetTravelTopModel.Param m_TopData = null;
	private UI_JetTravelViewBase m_CurrentView = null;
	private ViewType m_CurrentViewType = ViewType.None;
	private bool m_IsClosingView = false;

	// 選択中のイベント
	public JetTravelTopModel.JetTravelEventInfo SelectedEvent { get; private set; }

	// 選択中のロケーション
	public JetTravelTopModel.JetTravelLocationInfo SelectedLocation { get; private set; }

	public override void Open(Action<bool> onComplete)
	{
		RequestTop(() =>
		{
			ChangeView(ViewType.EventSelect);
			if (onComplete != null)
			{
				onComplete(true);
			}
		});
	}

	public override void Close()
	{
		DestroyView();
	}

	/// <summary>
	/// TOP情報リクエスト
	/// </summary>
	private void RequestTop(Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<JetTravelTopModel>(JetTravelTopModel.URL, (ret) =>
		{
			if (this == null)
			{
				return;
			}

			if (ret.Error == App.Network.Error.None)
			{
				m_TopData = ret.result;
				Singleton<GlobalDataManager>.I.hasNewRuneMemory = UI_JetTravelViewBase.HasNewItemLocation(m_TopData);
				onComplete();
			}
			else
			{
				NetworkErrorHandling(ret.Error, () => RequestTop(onComplete));
			}
		});
	}

	/// <summary>
	/// 通信エラー時: リトライするか、しないならFatalへ
	/// </summary>
	public void NetworkErrorHandling(App.Network.Error error, Action retry)
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, error, (sel) =>
		{
			if (sel == Dialog.Result.Yes)
			{
				if (retry != null)
				{
					retry();
				}
			}
			else
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});
	}

	/// <summary>
	/// イベント選択時
	/// </summary>
	public void OnButtonEventSelect(JetTravelTopModel.JetTravelEventInfo info)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
		SelectedEvent = info;
		ChangeView(ViewType.LocationSelect);
	}

	/// <summary>
	/// ロケーション選択時
	/// </summary>
	public void OnButtoneLocationSelect(JetTravelTopModel.JetTravelLocationInfo info)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
		SelectedLocation = info;
		ChangeView(ViewType.LocationDetail);
	}

	/// <summary>
	/// ボタン
	/// </summary>
	public void OnButton(GameObject button)
	{
		switch (button.name)
		{
		case "Back Button":
			Singleton<SoundManager>.I.Play(SoundManager.SE.cancel);
			Back();
			break;
		}
	}

	// ひとつ前のビューへ戻る。イベント選択からはクエストTOPへ
	private void Back()
	{
		switch (m_CurrentViewType)
		{
		case ViewType.LocationDetail:
			ChangeView(ViewType.LocationSelect);
			break;
		case ViewType.LocationSelect:
			ChangeView(ViewType.EventSelect);
			break;
		default:
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
			break;
		}
	}

	private void ChangeView(ViewType type)
	{
		if (m_IsClosingView)
		{
			return;
		}
		UI_JetTravelViewBase prev = m_CurrentView;
		m_CurrentView = null;
		m_CurrentViewType = type;

		Action open = () =>
		{
			GameObject obj = Instantiate(Resources.Load(VIEW_PREFAB_PATHS[(int)type])) as GameObject;
			obj.transform.parent = m_ViewRoot;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_CurrentView = obj.GetComponent<UI_JetTravelViewBase>();
			m_CurrentView.Open(this, m_TopData);
		};

		if (prev == null)
		{
			open();
			return;
		}
		m_IsClosingView = true;
		prev.Close(() =>
		{
			m_IsClosingView = false;
			Destroy(prev.gameObject);
			open();
		});
	}

	private void DestroyView()
	{
		if (m_CurrentView != null)
		{
			Destroy(m_CurrentView.gameObject);
			m_CurrentView = null;
		}
		m_CurrentViewType = ViewType.None;
	}
}
