/*
 * Groups a character's skinned mesh renderers into numbered model variants, each holding a head,
 * body and rider mesh, and switches which variant is shown. Setup files renderers into list slots
 * by the prefix and numeric suffix of their names. InsertMesh attaches a combined mesh to slot 0.
 * ChangeModel and ChangeModelExclusively enable a target slot, hide the current one and move the
 * current index. The getters, SetActive and IsExist read the same list, so they find nothing until
 * Setup has run.
 */
using UnityEngine;
using System.Collections.Generic;

// 選民と騎兵のモデルを切り替えるクラス
public class ModelRendererUnit
{
	public ModelRendererUnit()
	{
	}

	// 引数のレンダーの中から選民と騎兵のモデルを作る
	public void Setup( SkinnedMeshRenderer[] meshes )
	{
		// The rider prefix "body_d" itself starts with "body", so Rider is tested before Body
		// below. With Body first, "body_d2" would leave "_d2", fail the numeric parse and be
		// skipped.
		var hashParam = new { Head = "head", Body = "body", Rider = "body_d" };
		var indexParam = new { Head = 0, Body = 1, Rider = 2 };

		// 女神候補対応
		{
			// Slot 0 is created before any renderer is read, so after Setup slot 0 holds an
			// instance even when no mesh has an empty suffix.
			PlayerModelRenderer addGodModelRenderer = new PlayerModelRenderer();
			m_ModelRendererList.Add( addGodModelRenderer );
		}


		foreach( SkinnedMeshRenderer smr in meshes )
		{
			string targetName = smr.name;

			// When no prefix matches, the whole name goes to the numeric parse below, so such
			// renderers are normally skipped there.
			int modelType = -1;	// head:0 , body:1 , rider:2

			// モデルのタイプを検索する
			if( targetName.StartsWith( hashParam.Head ) )
			{
				targetName = targetName.Replace( hashParam.Head , string.Empty );
				modelType = indexParam.Head;
			}
			else if( targetName.StartsWith( hashParam.Rider ) )
			{
				targetName = targetName.Replace( hashParam.Rider , string.Empty );
				modelType = indexParam.Rider;
			}
			else if( targetName.StartsWith( hashParam.Body ) )
			{
				targetName = targetName.Replace( hashParam.Body , string.Empty );
				modelType = indexParam.Body;
			}


			// モデルのタイプ部分を取り除いた部分は女神候補と無印と女神騎兵の数を表している
			// リダイレクト用の数字を取得する
			int index;
			// Example: "head" leaves an empty remainder and maps to slot 0, "head2" to slot 1 and
			// "head3" to slot 2. "head1", "head0" or "headA" are skipped.
			if( string.IsNullOrEmpty( targetName ) )
			{
				index = 0;
			}
			else
			{
				if( int.TryParse( targetName , out index ) && 2 <= index )
				{
					// キーは1以降なので調整する
					--index;
				}
				else
				{
					// 数値化に失敗、数値が2未満の場合は不正なので検索しない
					continue;
				}
			}



			// リストが無ければ拡張する
			if( m_ModelRendererList.Count <= index )
			{
				// Pads with nulls up to the target slot. Example: Count 1 and index 2 give
				// restCount 2, so slots 1 and 2 are appended.
				int restCount = index - m_ModelRendererList.Count + 1;
				for( int i = 0 ; i < restCount ; ++i )
				{
					m_ModelRendererList.Add( null );
				}
			}

			// インスタンスが無ければ作る
			PlayerModelRenderer playerModelRenderer;
			if( m_ModelRendererList[index] == null )
			{
				playerModelRenderer = new PlayerModelRenderer();
				m_ModelRendererList[index] = playerModelRenderer;
			}
			else
			{
				// A later renderer with the same suffix fills another field of this instance; a
				// second renderer of the same type overwrites the first.
				playerModelRenderer = m_ModelRendererList[index] as PlayerModelRenderer;
			}


			if( modelType == indexParam.Head )
			{
				playerModelRenderer.head = smr;
			}
			else if( modelType == indexParam.Rider )
			{
				playerModelRenderer.rider = smr;
			}
			else if( modelType == indexParam.Body )
			{
				playerModelRenderer.body = smr;
			}
		}
	}

	// 追加部分
	public void InsertMesh( SkinnedMeshRenderer smr )
	{
		// 女神用
		if( IsExist( 0 ) )
		{
			if( smr != null )
			{
				// 女神は名前で判断する
				if( smr.name == "CombinedSkinnedMesh" )
				{
					// Only slot 0 can receive the combined mesh, and only a renderer with exactly
					// this name is taken.
					PlayerModelRenderer addGodModelRenderer = m_ModelRendererList[0] as PlayerModelRenderer;
					addGodModelRenderer.combinedSkinnedMesh = smr;
				}
			}
		}
	}


	public int CurrentIndex
	{
		get
		{
			return m_CurrentIndex;
		}
	}

	public void SetActive( bool isActive )
	{
		if( IsExist( m_CurrentIndex ) )
		{
			m_ModelRendererList[m_CurrentIndex].SetActive( isActive );
		}
	}

	public void ChangeModel( int index )
	{
		// Targets that are already current, past the end or never filled are ignored; the new
		// model is shown before the old one is hidden.
		if( m_CurrentIndex == index )
		{
			return;
		}

		if( m_ModelRendererList.Count <= index )
		{
			return;
		}

		if( m_ModelRendererList[index] == null )
		{
			return;
		}

		// 切替
		m_ModelRendererList[index].SetActive( true );
		m_ModelRendererList[m_CurrentIndex].SetActive( false );

		m_CurrentIndex = index;
	}

	/// <summary>
	/// Same guards as ChangeModel, but the target receives the current model through
	/// SetActiveExclusively instead of two separate toggles.
	/// </summary>
	public void ChangeModelExclusively( int index )
	{
		if( m_CurrentIndex == index )
		{
			return;
		}

		if( m_ModelRendererList.Count <= index )
		{
			return;
		}

		if( m_ModelRendererList[index] == null )
		{
			return;
		}


		// 切替
		m_ModelRendererList[index].SetActiveExclusively( m_ModelRendererList[m_CurrentIndex] );

		m_CurrentIndex = index;

	}


	// 指定したモデルのレンダー
	public SkinnedMeshRenderer[] GetTargetMeshRenderers( int index )
	{

		// Returns null for slots past the end or never filled, rather than an empty array.
		if( m_ModelRendererList.Count <= index || m_ModelRendererList[index] == null )
		{
			return null;
		}
		return m_ModelRendererList[index].GetMeshRenderers();
	}

	// 現在選択しているモデルのレンダー
	public SkinnedMeshRenderer[] GetCurrentMeshRenderers()
	{
		return GetTargetMeshRenderers( m_CurrentIndex );
	}

	// 存在するか
	public bool IsExist( int index )
	{
		if( m_ModelRendererList.Count <= index || m_ModelRendererList[index] == null )
		{
			return false;
		}
		return true;
	}


	/// <summary>
	/// Starts at 0, the slot Setup creates first, so SetActive and GetCurrentMeshRenderers refer to
	/// slot 0 before any ChangeModel.
	/// </summary>
	private int m_CurrentIndex;
	private List<IModelRenderer> m_ModelRendererList = new List<IModelRenderer>( 3 );
}
