/*
 * Loads relay direction assets through a chain of callbacks: first the effect bundles used by the
 * relay actions, then their sound effects, then the emotion animations for the current deck's hand
 * units. Each completion starts the next load. The last one sets m_NextState, which Update returns
 * in place of this state. Subclasses can replace the sound list and the final step.
 */
using System.Collections.Generic;
using System.Linq;

public class TowerRelayStateResourceLoad : StateBaseWithoutOwner
{
	protected IState m_NextState;

	public TowerRelayStateResourceLoad()
	{
	}

	// ステートID取得
	public override int GetID()
	{
		return (int)TowerRelayEventObserver.StateId.ResourceLoad;
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
		LoadEffect();
	}

	public override IState Update()
	{
		if (m_NextState != null)
		{
			return m_NextState;
		}

		return this;
	}

	// エフェクトを読み込む
	private void LoadEffect()
	{
		List<int> effectIds = new List<int>();
		// Without the character manager, the in-game manager or generate data, the effect list
		// stays empty, and the empty id array is still converted and passed on.
		if (Singleton<CharacterManager>.IsValid() && Singleton<InGameManager>.IsValid() &&
			Singleton<InGameManager>.I.generate != null)
		{
			List<string> actionNameList = Singleton<InGameManager>.I.generate.GetAllRelayActionNameList();
			for (int i = 0; i < actionNameList.Count; i++)
			{
				string actionName = actionNameList[i];
				ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(actionName) as ActionObjectTable;
				if (null != table)
				{
					effectIds.AddRange(table.GetEffectIds());
				}
			}
		}

		// Actions that share effects would otherwise add the same id, and so the same bundle, more
		// than once.
		int[] ids = effectIds.Distinct().ToArray();
		string[] bundles = EffectManager.EffectIdsToBundles(ids);

		Singleton<EffectManager>.I.LoadSplitBundleAsyncFromPathList(bundles, OnCompleteLoadEffect);
	}

	private void OnCompleteLoadEffect()
	{
		// SEをロードする
		LoadSe();
	}

	private void LoadSe()
	{
		List<string> seNameList = GetLoadSePathList();

		Singleton<SoundManager>.I.AdditiveLoadQuestSeBundle(seNameList.ToArray(), seNameList.ToArray(), OnCompleteLoadSe);
	}

	protected virtual List<string> GetLoadSePathList()
	{
		List<string> seNameList = new List<string>();

		List<string> actionNameList = Singleton<InGameManager>.I.generate.GetAllRelayActionNameList();
		for (int i = 0; i < actionNameList.Count; i++)
		{
			string actionName = actionNameList[i];
			ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(actionName) as ActionObjectTable;
			if (null != table)
			{
				table.GetSeNameList(seNameList);
			}
		}

		// 除外EAフィルタを通す
		List<string> filterResult = new List<string>();
		int seNameCount = seNameList.Count;
		for (int i = 0; i < seNameCount; ++i)
		{
			if (Singleton<SoundManager>.I.IsMatchExclusionRegex(seNameList[i]))
			{
				string assetPath = AssetModel.Sound.GetAssetPath(seNameList[i]);
				filterResult.Add(assetPath);
			}
		}

		return filterResult;
	}

	private void OnCompleteLoadSe()
	{
		LoadMotion();
	}

	// 情熱時のアニメ読み込み
	private void LoadMotion()
	{
		HashSet<string> emotionPathSet = Singleton<CharacterManager>.I.GetRelayEmotionAnimPathList(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits);
		Singleton<ResourceManager>.I.LoadAsyncRequest(emotionPathSet.ToList(), Singleton<CharacterManager>.I, OnCompleteLoadMotion);
	}

	protected virtual void OnCompleteLoadMotion(AssetsModel assets)
	{
		OnComplete();
	}

	protected virtual void OnComplete()
	{
		m_NextState = new TowerRelayStateSetup();
	}
}
