/*
 * Shows the action-point gauge for the weapon enhance location. It displays one icon per point
 * held, a regain effect on the slot of the next point to recover, and a recovery effect on points
 * gained since Setup. Start loads three effect assets and places an instance under every anchor.
 * Update then recomputes the current points each frame from server time and toggles the anchors.
 * Setup fixes the starting value used for the recovery effects; UpdateActionPoint refreshes the
 * recovery base without moving that start.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class UI_WeaponEnhanceLocationBg : MonoBehaviour
{
    private const int RecoverEffectId = 17070;
    private const int RegainEffectId = 17071;
    private const int NormalEffectId = 17072;

    [SerializeField]
    private Transform[] m_iconObj;

    [SerializeField]
    private Transform[] m_effectObj;

    [SerializeField]
    private Transform[] m_addEeffectObj;

    /// <summary>
    /// Added to the panel's starting render queue for every particle material under m_panel,
    /// drawing those materials above the panel.
    /// </summary>
    [SerializeField]
    private int m_addDepth = 35;
    [SerializeField]
    private UISprite m_panel;

    private int m_stamina;
    private DateTime m_lastTime;
    private int m_interval;

    private int m_startStamina;
    private int m_lastStamina;

    private int renderQueue;
    private Material[] m_effectMats;

    public void Start()
    {
        StartCoroutine(SetupEffects());
    }

    public IEnumerator SetupEffects()
    {
        //エフェクトのセットアップ
        var path = new [] {
            AssetModel.Effect.GetAssetPath(RecoverEffectId),
            AssetModel.Effect.GetAssetPath(RegainEffectId),
            AssetModel.Effect.GetAssetPath(NormalEffectId),
        }.ToList();
        AssetsModel assets = null;
        yield return StartCoroutine(ResourceManager.I.LoadAsync(path, this, (ret) => assets = ret));
        // If loading fails, the anchors get no effects and m_effectMats stays null, which the
        // render-queue step in Update checks.
        if (assets == null || assets.Error != App.Network.Error.None || assets.results == null)
        {
            yield break;
        }
        var recoverEffect = assets.results[AssetModel.Effect.GetAssetPath(RecoverEffectId)].asset;
        var regainEffect = assets.results[AssetModel.Effect.GetAssetPath(RegainEffectId)].asset;
        var normalEffect = assets.results[AssetModel.Effect.GetAssetPath(NormalEffectId)].asset;
        foreach (var t in m_iconObj)
        {
            var ef = (GameObject)GameObject.Instantiate(normalEffect, t.position, Quaternion.identity);
            ef.transform.parent = t;
            ef.transform.localScale = Vector3.one;
            ef.transform.localPosition = Vector3.zero;
        }
        foreach (var t in m_effectObj)
        {
            var ef = (GameObject)GameObject.Instantiate(regainEffect, t.position, Quaternion.identity);
            ef.transform.parent = t;
            ef.transform.localScale = Vector3.one;
            ef.transform.localPosition = Vector3.zero;
        }

        foreach (var t in m_addEeffectObj)
        {
            var ef = (GameObject)GameObject.Instantiate(recoverEffect, t.position, Quaternion.identity);
            ef.transform.parent = t;
            ef.transform.localScale = Vector3.one;
            ef.transform.localPosition = Vector3.zero;
        }

        // Renderers can share materials, so each distinct material is collected once. Changing its
        // renderQueue later affects every renderer that uses it.
        var mats = new List<Material>();
        var parts = m_panel.transform.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var part in parts)
        {
            var render = part.GetComponent<Renderer>();
            var mat = render.sharedMaterial;
            if (!mats.Contains(mat))
            {
                mats.Add(mat);
            }
        }
        m_effectMats = mats.ToArray();
    }

    public void Setup(LocationModel.ActionPointParam p)
    {
        m_stamina = p.actionPoint;
        m_interval = p.recoveryTime;
        m_lastTime = Util.DateAtomToDateTime(p.refreshedActionAt.date);

        // Both start at the current point value. m_startStamina marks where recovery effects
        // begin, and m_lastStamina is the last value that played a sound.
        m_lastStamina = m_startStamina = p.NowActionPoint;
    }

    public void UpdateActionPoint(LocationModel.ActionPointParam p)
    {
        m_stamina = p.actionPoint;
        m_interval = p.recoveryTime;
        m_lastTime = Util.DateAtomToDateTime(p.refreshedActionAt.date);
    }


    protected void Update()
    {
        var now = Singleton<GlobalDataManager>.I.GetServerTime();
        var diff = now - m_lastTime;
        // One point is regained per full interval since the last refresh, counted by integer
        // division. For example, 2 points, an interval of 300 and 700 seconds elapsed give offset
        // 2, so 4 points.
        var offset = (int)(diff.TotalSeconds / m_interval);
        var currentStamina = m_stamina + offset;
        int i;
        // m_effectObj and m_addEeffectObj are indexed alongside m_iconObj, so each needs at least
        // as many entries. With 4 points and a start of 2, icons 0 to 3 show, the regain effect
        // sits on slot 4, and recovery effects show on slots 2 and 3.
        for (i = 0; i < m_iconObj.Length; i++)
        {
            m_iconObj[i].gameObject.SetActive(currentStamina > i);
            m_effectObj[i].gameObject.SetActive(currentStamina == i);
            m_addEeffectObj[i].gameObject.SetActive(m_startStamina <= i && i < currentStamina);
        }

        // Reapplies the queue only when the panel's starting queue changes, and only once the
        // materials have been collected.
        if (renderQueue != m_panel.panel.startingRenderQueue && m_effectMats != null)
        {
            renderQueue = m_panel.panel.startingRenderQueue;
            foreach (var mat in m_effectMats)
            {
                mat.renderQueue = renderQueue + m_addDepth;
            }
        }


        // The sound plays when the count changes while the last recorded value is below the slot
        // count. Once the recorded value reaches the slot count, it stops updating.
        if (m_lastStamina < m_iconObj.Length && m_lastStamina != currentStamina)
        {
            SoundManager.I.PlaySE("calendar_change");
            m_lastStamina = currentStamina;
        }

    }
}
