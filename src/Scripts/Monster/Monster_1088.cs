/*
 * Swaps faces by toggling child objects. Start first collects transforms named face00, face01 and
 * so on until a number is missing, then shows face 0, and only then runs base.Start. ChangeFace
 * deactivates every collected face and activates the requested one; it is also exposed as a forced
 * action name, so animation events can call it.
 */
using System.Collections.Generic;

public class Monster_1088 : MiddleMonster
{
	// 切り替えパーツ名はface00, face01～ 上記のfaceXの連番で指定する
	// faceXはアクティブ表示を利用するので構成はすきにして良い
	// 該当のオブジェクト以下の子がface00から見つからなくなったら終了するよ！

	private List<UnityEngine.Transform> faceList = new List<UnityEngine.Transform>();
	/// <summary>
	/// Starts at -1 so that the first ChangeFace(0) is not skipped by the same-id check.
	/// </summary>
	int currentFaceId = -1;

	readonly string FacePrefix = "face";

	readonly string[] ForceActionNames = new string[]
	{
		"ChangeFace",
	};

	#region override
	public override string[] ForceExecActionObjectName()
	{
		return ForceActionNames;
	}

	protected override void Start()
	{
		faceList = GetFaces();

		ChangeFace(0);
		base.Start();
	}
	#endregion

	#region Private
	List<UnityEngine.Transform> GetFaces()
	{
		List< UnityEngine.Transform > list = new List< UnityEngine.Transform >();

		var childCnt = myTransform.childCount;

		for( int idx = 0; idx < childCnt; idx++ )
		{
			// n -> "face" + n.ToString("d02")
			string sName = FacePrefix + idx.ToString().PadLeft( 2, '0' );
			UnityEngine.Transform suchTrans = SearchTransform( sName, false );
			if( suchTrans == null )
			{
				// With face00, face01 and face03 present, only the first two are collected.
				break; // 終了、連番が切れてる
			}
			list.Add( suchTrans );
		}

		return list;
	}
	#endregion

	#region Public
	public void ChangeFace(int faceId)
	{
		if( ! Util.Within(faceList, faceId) )
		{
			return;
		}

		// Asking for the face already shown does nothing.
		if( faceId == currentFaceId )
		{
			return;
		}

		int cnt = Util.Size( faceList );
		for( int i = 0; i < cnt; i++ )
		{
			faceList[i].gameObject.SetActive( false );
		}

		faceList[faceId].gameObject.SetActive( true );

		currentFaceId = faceId;
	}
	#endregion
}
