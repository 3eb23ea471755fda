/*
 * Builds a menu of face icons, one for each summonable player, and reports the chosen player's UI
 * slot number through onComplete, or -1 when nothing is chosen. Start creates and wires the items.
 * An item's onClick removes the other items, and its onComplete passes on the slot and destroys
 * the menu. UpdateCoroutine cancels the menu when the owner's skill stops playing or no candidate
 * is left. When TimeLimit runs out, it picks the first remaining candidate automatically.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UI_InGameCharismaSkillMenu : MonoBehaviour
{
    [SerializeField]
    private Transform menu;
    [HideInInspector]
    public System.Action<int> onComplete;

    public Player Owner;

    public float TimeLimit = 10f;
    public float DecideWaitTime = 0.8f;

    private float timer = 0f;

    private List<Player> players;
    private List<UI_InGameCharismaSkillMenuItem> items = new List<UI_InGameCharismaSkillMenuItem>();

    private void Start()
    {
        players = Singleton<CharacterManager>.I.GetEnableSummonPlayers();

        // With fewer than two candidates there is nothing to choose, so the menu reports -1 and
        // removes itself.
        if (players.Count < 2)
        {
            if (onComplete != null)
                onComplete(-1);

            Destroy(gameObject);
            return;
        }

        float interval;
        float offset;

        // Spacing keeps small rows centered: three items at 250 sit at -250, 0 and 250, and two at
        // 300 sit at -150 and 150.
        if (3 <= players.Count)
        {
            interval = 250f;
            offset = -interval;
        }
        else
        {
            interval = 300f;
            offset = -interval / 2;
        }

        for (var i = 0; i < players.Count; ++i)
        {
            var item = ((GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_InGameCharismaSkillMenuItem"))).GetComponent<UI_InGameCharismaSkillMenuItem>();
            item.gameObject.transform.parent = menu;
            item.gameObject.transform.localPosition = new Vector3(offset + interval * i, 0, 0);
            const float scaleRate = 1.8f;
            item.gameObject.transform.localScale = new Vector3(scaleRate, scaleRate, 1f);

            var player = players[i];
            var playerSlotNo = player.PlayerSlotNo;

            // The face textures come from the HUD entry at the player's UI slot, and that slot
            // number is what onComplete receives.
            var slotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(playerSlotNo);
            var ui_ingameplayer = Singleton<InGameManager>.I.InGameUI.playerInfos[slotNo];

            item.Index = i;
            item.Owner = player;
            item.FaceIcon.Setup(ui_ingameplayer.icon.charaTex, ui_ingameplayer.icon.maskTex, player.unit.Card.cId, player.unit.Card.elementType);
            item.FaceIcon.SetBG(player.EquipWeapon.type);
            item.FaceIcon.SetEvol((int)player.unit.Card.evolveStep);
            item.FaceIcon.SetRare(player.unit.Card.rarity);
            item.FaceIcon.SetFrameAttributeColor(player.unit.Card.elementType);
            item.SetupWeaponIcon(player.EquipWeapon.type);
            item.DecideWaitTime = DecideWaitTime;
            items.Add(item);

            item.onClick = (idx) =>
            {
                foreach (UI_InGameCharismaSkillMenuItem iter in items)
                {
                    if (iter.Index == idx)
                        continue;

                    iter.Disapper();
                }
            };
            item.onComplete = () =>
            {
                var no = slotNo;

                if (onComplete != null)
                    onComplete(no);

                Destroy(gameObject);
            };
        }

        StartCoroutine(UpdateCoroutine());
    }

    IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            if (Owner != null && !Owner.IsSkillPlaying)
            {
                if (onComplete != null)
                    onComplete(-1);

                Destroy(gameObject);
                yield break;
            }

            // A candidate counts as remaining when neither IsDead nor IsPredation is true.
            var all_death = true;
            foreach (var p in players)
            {
                if (p.IsDead())
                    continue;
                if (p.IsPredation())
                    continue;

                all_death = false;
                break;
            }

            if (all_death && !Owner.IsSkillPlaying)
            {
                if (onComplete != null)
                    onComplete(-1);

                Destroy(gameObject);
                yield break;
            }

            timer += Time.deltaTime;

            // On timeout the first remaining item is clicked, which hands completion to that
            // item's animation; if none remains, the menu cancels with -1.
            if (TimeLimit <= timer)
            {
                foreach (var item in items)
                {
                    if (item.Owner.IsDead() || item.Owner.IsPredation())
                        continue;

                    item.OnClick();
                    yield break;
                }

                if (onComplete != null)
                    onComplete(-1);

                Destroy(gameObject);
                yield break;
            }

            yield return null;
        }
    }

    private void Update()
    {
    }
}
