/*
 * Holds a helper monster's info and an atlas, both set by the constructor, as friend-list item
 * setup data.
 */
using UnityEngine;

public class HelperMonsterItemSetupInfo : IFriendListItemSetupInfo
{
    public HelperMonsterInfo MonsterInfo;
    public UIAtlas Atlas;
    public HelperMonsterItemSetupInfo( HelperMonsterInfo monsterInfo, UIAtlas atlas )
    {
        MonsterInfo = monsterInfo;
        Atlas = atlas;
    }
}
