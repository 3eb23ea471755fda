/*
 * Shows the best-record effect on a result screen. Play starts a coroutine that builds the logo
 * from m_EffectObject. When m_EffectID is set, a loaded effect is attached under the logo, moved
 * to the SystemGUI layer and given a late render queue, and the sound named by m_SeName plays. The
 * logo is then placed under m_EffectRoot at m_Scale, its animation plays, and it is destroyed once
 * the animation stops.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ベストレコード表示管理クラス
/// </summary>
public class ResultBestrecordChecker : Singleton<ResultBestrecordChecker>
{
	[SerializeField]
	private Transform m_EffectRoot = null;

	public Object m_EffectObject = null;
	public int m_EffectID = 0;
	/// <summary>
	/// Applied uniformly to all three axes of the logo.
	/// </summary>
	public float m_Scale = 7;
	public string m_SeName = string.Empty;
	
	/// <summary>
	/// エフェクト再生
	/// </summary>
	public void Play()
	{
		StartCoroutine(	PlayImpl() );
	}
	
	/// <summary>
	/// 再生処理
	/// </summary>
	private IEnumerator PlayImpl()
	{
		GameObject logoObject = PopLogoBestRecord();
		if( null != logoObject )
		{
			logoObject.transform.parent = m_EffectRoot;
			logoObject.transform.localEulerAngles = Vector3.zero;
			logoObject.transform.localPosition = Vector3.zero;
			logoObject.transform.localScale = new Vector3( m_Scale, m_Scale, m_Scale );

			// Takes the first Animation found in the logo's hierarchy; the logo prefab is expected
			// to have one.
			Animation animation = logoObject.transform.GetComponentInChildren<Animation>();
			animation.Play();
			// Checks again at the end of each frame until the clip finishes.
			while (animation.isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
			// Destroying the logo also removes the effect parented under it.
			Destroy( logoObject );
		}
	}
	
	
	private GameObject PopLogoBestRecord()
	{
		GameObject obj = Object.Instantiate( m_EffectObject ) as GameObject;

		// An ID of 0 means no extra effect is attached.
		if( m_EffectID != 0 )
		{
			GameObject logoEffect = Object.Instantiate(
				Singleton<ResourceManager>.I.Load(AssetModel.Effect.GetAssetPath(m_EffectID))
			) as GameObject;
			logoEffect.transform.parent = obj.transform;
			logoEffect.transform.localScale = Vector3.one;
			logoEffect.transform.localEulerAngles = Vector3.zero;
			logoEffect.transform.localPosition = Vector3.zero;
			
			// エフェクトレイヤー指定処理
			Util.SetLayerInChildren(logoEffect.transform, LayerMask.NameToLayer("SystemGUI") );
			
			// 描画順指定
			ParticleSystem[] particleSystems = logoEffect.GetComponentsInChildren<ParticleSystem>(true);
			foreach( ParticleSystem particle in particleSystems )
			{
				foreach( Material material in particle.renderer.sharedMaterials )
				{
					// 4000 is Unity's Overlay queue, so the particles draw after regular geometry;
					// sharedMaterials changes the shared material assets themselves.
					material.renderQueue = 4000;
				}
			}
		}

		if (!string.IsNullOrEmpty (m_SeName)) {
			Singleton<SoundManager>.I.PlaySplitSE (m_SeName);
		}

		return obj;
	}
}
