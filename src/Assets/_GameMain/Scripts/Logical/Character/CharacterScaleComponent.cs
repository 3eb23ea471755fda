/*
 * Tweens the local scale of a named child transform of a Character. Setup finds the node and
 * records its base scale, then Set starts a linear change from the current scale to a target over
 * a duration, driven by DeltaTime3D in Update. Init and OnDestroy restore the base scale.
 */
using UnityEngine;

public class CharacterScaleComponent : MonoBehaviour
{

    Character m_owner = null;
    [SerializeField]
    string m_nodeName = null;
    [SerializeField]
    Transform m_node = null;

    [SerializeField]
    float m_time;
    [SerializeField]
    float m_timer;

    [SerializeField]
    Vector3 m_baseScale;
    [SerializeField]
    Vector3 m_toScale;
    [SerializeField]
    Vector3 m_fromScale;

    //--------------------------- アクセサ ---------------------------

    public string NodeName
    {
        get { return m_nodeName; }
    }

    //--------------------------- メソッド ---------------------------

    public void Setup(Character owner, string nodeName)
    {
        m_owner = owner;
        m_nodeName = nodeName;

        // Setup must run before Set or Update, which use m_node without a null check.
        m_node = m_owner.SearchTransform(nodeName, false);

        m_baseScale = m_node.localScale;
    }

    public void Set(float time, Vector3 scale)
    {
        m_time = time;

        m_fromScale = m_node.localScale;
        m_toScale = scale;

        m_timer = 0.0f;

        // A time of zero or less disables the component and applies the target scale at once.
        enabled = (0.0f < m_time);

        if (!enabled)
        {
            m_node.localScale = m_toScale;
        }
    }

    void Update()
    {
        m_timer += Singleton<TimeManager>.I.DeltaTime3D;
        // Scale moves linearly. Once the timer passes the duration, the scale is set exactly to
        // the target and the tween stops.
        m_node.localScale = m_fromScale + (m_toScale - m_fromScale) * (m_timer / m_time);

        if (m_time < m_timer)
        {
            this.enabled = false;
            m_node.localScale = m_toScale;
        }
    }

    //初期化
    public void Init()
    {
        if (m_node != null)
        {
            m_node.localScale = m_baseScale;
        }
    }

    //Destroy
    void OnDestroy()
    {
        Init();
    }
}
