/*
 * Starts the ship, background, camera and town Animations together on their default clips; all
 * four references must be assigned or Play throws.
 */
using UnityEngine;

public class ExploreDeparture : MonoBehaviour
{
    [SerializeField]
    Animation m_CameraAnimation;
    [SerializeField]
    Animation m_BGAnimation;
    [SerializeField]
    Animation m_TownAnimation;
    public Animation m_ShipAnimation;

    public void Play()
    {
        m_ShipAnimation.Play();
        m_BGAnimation.Play();
        m_CameraAnimation.Play();
        m_TownAnimation.Play();
    }
}
