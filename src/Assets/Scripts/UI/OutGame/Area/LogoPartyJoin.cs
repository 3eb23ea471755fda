/*
 * Plays the rank-up jingle and builds a joining character from the card, armed with the default
 * rod, then places it under charaRoot, turned 180 degrees and scaled to three quarters; once this
 * object's legacy animation stops, it calls onComplete and destroys itself.
 */
using UnityEngine;

public class LogoPartyJoin : MonoBehaviour
{
    public CardModel.Param card = null;
    public System.Action onComplete = null;
    public GameObject charaRoot = null;
    public int charaId;

    // Use this for initialization
    void Start()
    {
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup);

        CardModel.Param param = card;
        UnitModel.Param weaponParam = new UnitModel.Param();
        weaponParam.Card = param;
        weaponParam.Weapon = WeaponModel.GetDefaultWeapon(Refer.WeaponType.Rod);
        Player partyCharacter = Singleton<CharacterManager>.I.PopJoinCharacter(weaponParam, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer ("SystemGUI"));
        partyCharacter.transform.parent = charaRoot.transform;
        partyCharacter.transform.localPosition = new Vector3(0f, -0.1f, -0.5f);
        partyCharacter.TargetRotate = Quaternion.Euler(0f, 180f, 0f);
        partyCharacter.transform.localRotation = partyCharacter.TargetRotate;
        partyCharacter.transform.localScale = Vector3.one * .75f;

        partyCharacter.OnStart = () =>
        {
        };
    }

    // Update is called once per frame
    void Update()
    {
        // isPlaying is also false when no clip has started, so without a playing animation this
        // fires on the first Update.
        if (animation.isPlaying == false)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            Object.Destroy(gameObject);
        }
    }
}
