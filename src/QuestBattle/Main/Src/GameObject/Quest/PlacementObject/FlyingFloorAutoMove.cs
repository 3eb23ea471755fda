/*
 * Runs a floating platform that carries characters entering its trigger. It tracks them in charas
 * with gravity turned off, and brings along each rider's first summoned friend. Each LateUpdate
 * during play checks whether a living, user-controlled player is aboard. If so, the floor moves
 * forward at speed and turns toward the nearest enemy. If not, it waits stay_time seconds and then
 * drifts back to its start position. Velocity is smoothed by velo_rate, and each frame's
 * displacement is added to every rider and clamped to the SphereCollider radius. Tuning values can
 * be overridden from generateData.variable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FlyingFloorAutoMove : PlacementObject
{
    //  移動速度
    protected float speed = 45;
    //  移動速度反映率
    protected float velo_rate = 2.5f;
    protected Vector3 velo = new Vector3(0, 0, 0);

    //  初期位置
    protected Vector3 posFirst = Vector3.zero;
    //  タイマー
    protected float stay_timer = 0.0f;

    //  フレンドの乗る高さ
    protected Vector3 posFriend = new Vector3(0, 0.01f, 0);

    //  プレイヤー方向補正
    protected float look_rate = 4;
    //  方位
    protected Vector3 look_offset = new Vector3(0.5f, 0, 2);
    //  サーチ補正
    protected Vector3 look_offset_target_bias = new Vector3(1, 0, 1);

    //  探知オフセット
    protected Vector3 search_offset = new Vector3(0, 0, 1);
    //  留まる時間
    protected float stay_time = 10f;

    //  探知時間
    protected float target_search_time = 0.25f;
    /// <summary>
    /// Time since the last enemy search; GetNearTarget returns its cached result until this reaches
    /// target_search_time.
    /// </summary>
    protected float target_search_timer = 0.0f;
    /// <summary>
    /// Radius of the last chosen enemy, used to widen the steering offsets through
    /// look_offset_target_bias.
    /// </summary>
    protected float target_search_last_radius = 0.0f;
    protected Vector3 target_search_last = new Vector3(0, 0, 0);

    /// <summary>
    /// Current riders; every entry had IsGravity turned off when added, and has it restored when
    /// removed.
    /// </summary>
    private List<Character> charas = new List<Character>();

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        setParam();
    }

    #region cache

    /// <summary>
    /// Maps parameter keys to switch cases; it is static, so it is built on first use and shared by
    /// all floors.
    /// </summary>
    private static Dictionary<string, int> fti;
    #endregion

    /// <summary>
    /// variableフィールドから挙動パラメータをセット
    /// </summary>
    private void setParam()
    {
        var placeData = this.baseData as InGameManager.PlacementObject;
        if (placeData == null) { return; }
        if (placeData.generateData == null) { return; }

        string strVariable = placeData.generateData.variable;
        if (string.IsNullOrEmpty(strVariable)) { return; }

        // Format is "key:int|key:int". For example "spd:60|v_rate:3000" sets speed to 60 and
        // velo_rate to 3.0, because every key except spd is scaled by 0.001.
        string[] parameters = strVariable.Split('|');

        foreach (var parameter in parameters)
        {
            if (string.IsNullOrEmpty(parameter)) { continue; }

            string[] nameAndValue = parameter.Split(':');
            // Entries without exactly one colon, values that do not parse as int, and unknown keys
            // are skipped, and the defaults stay.
            if (nameAndValue.Count() == 2)
            {
                int vInt = 0;
                bool ptp = int.TryParse(nameAndValue[1], out vInt);
                if (ptp)
                {
                    string key = nameAndValue[0];
                    var fi = FlyingFloorAutoMove.fti
                        ?? (FlyingFloorAutoMove.fti = new Dictionary<string, int>(11)
                            {
                                  { "spd", 0 }
                                , { "v_rate", 1 }
                                , { "l_rate", 2 }
                                , { "ofsX", 3 }
                                , { "ofsZ", 4 }

                                , { "ofsBx", 5 }
                                , { "ofsBz", 6 }
                                , { "srchZ", 7 }
                                , { "sty", 8 }
                                , { "frndPy", 9 }

                                , { "trgSrchTm", 10 }
                            })
                    ;

                    int casted = 0;
                    bool pasret = fti.TryGetValue(key, out casted);

                    if (pasret)
                    {
                        switch (casted)
                        {
                            case 0:
                                this.speed = vInt;
                                break;
                            case 1:
                                this.velo_rate = vInt * 0.001f;
                                break;
                            case 2:
                                this.look_rate = vInt * 0.001f;
                                break;
                            case 3:
                                this.look_offset.x = vInt * 0.001f;
                                break;
                            case 4:
                                this.look_offset.z = vInt * 0.001f;
                                break;
                            case 5:
                                this.look_offset_target_bias.x = vInt * 0.001f;
                                break;
                            case 6:
                                look_offset_target_bias.z = vInt * 0.001f;
                                break;
                            case 7:
                                search_offset.z = vInt * 0.001f;
                                break;
                            case 8:
                                stay_time = vInt * 0.001f;
                                break;
                            case 9:
                                posFriend.y = vInt * 0.001f;
                                break;
                            case 10:
                                target_search_time = vInt * 0.001f;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        posFirst = transform.position;
    }

    protected Vector3 GetNearTarget()
    {
        // A target_search_time of 0 or less makes every call search afresh.
        if (target_search_time > 0.0f && target_search_time > target_search_timer)
        {
            target_search_timer += Singleton<TimeManager>.I.DeltaTime3D;
            return target_search_last;
        }
        target_search_timer = 0.0f;

        List<StageObject> enemies = new List<StageObject>();
        var allEnemies = Singleton<CharacterManager>
            .I.GetEnemies();

        using (var e = allEnemies.GetEnumerator())
        {
            while (e.MoveNext())
            {
                Character character = e.Current;
                if (character == null)
                {
                    continue;
                }
                if (character.IsDead())
                {
                    continue;
                }
                if (character.IsStealth())
                {
                    continue;
                }
                if (character.Hp <= 0)
                {
                    continue;
                }
                enemies.Add(character);
            }
        }


        if (enemies.Count == 0)
        {
            // With no live, visible enemy, the floor steers toward its start position with no
            // radius bias.
            target_search_last = posFirst;
            target_search_last_radius = 0.0f;
            return target_search_last;
        }
        if (enemies.Count == 1)
        {
            target_search_last = enemies[0].transform.position;
            target_search_last_radius = enemies[0].GetRadius();
            return target_search_last;
        }
		// Sorts by horizontal squared distance from a point search_offset.z ahead of the floor, so
		// enemies in front win ties with those behind at equal range.
		enemies.Sort((a, b) =>
	    {
	        var ta = a.myTransform.position
	            - (myTransform.position + myTransform.forward * search_offset.z);
	        ta.y = 0;
	        var tb = b.myTransform.position
	            - (myTransform.position + myTransform.forward * search_offset.z);
	        tb.y = 0;
	        var adis = ta.sqrMagnitude;
	        var bdis = tb.sqrMagnitude;

	        if (adis < bdis)
	        {
	            return -1;
	        }
	        if (adis > bdis)
	        {
	            return 1;
	        }
	        return 0;
	    });

        target_search_last = enemies[0].transform.position;
        target_search_last_radius = enemies[0].GetRadius();
        return target_search_last;
    }

    protected override void LateUpdate()
    {
        // The stage must be in StageManagerStatePlaying; otherwise neither the floor nor its
        // riders are moved this frame.
        base.Update();

        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return;
        }

        //  稼働時のみ
        bool active = false;
        using (var e = charas.GetEnumerator())
        {
            while (e.MoveNext())
            {
                var chara = e.Current;
                if (chara == null)
                {
                    continue;
                }
                if (!chara.gameObject.activeInHierarchy)
                {
                    continue;
                }
                var player = chara as Player;
                if (player == null)
                {
                    continue;
                }
                // Mirror and puppet players never count as drivers. Appearing or returning players
                // also reset stay_timer, so the return countdown restarts.
                if (player.IsAppearing
                    || player.IsReturning
                    || player.IsMirror
                    || player.IsPuppet
                    )
                {
                    // 復帰降下中にタイマーを沈める
                    if (player.IsAppearing ||
                        player.IsReturning)
                    {
                        stay_timer = 0;
                    }
                    continue;
                }
                if (player.controller == null || !player.controller.enabled)
                {
                    continue;
                }
                // Only a player under a UserController makes the floor move.
                var c = player.controller as UserController;
                if (null == c)
                {
                    // ユーザー操作時のみ
                    continue;
                }
                if (true == player.IsDead())
                {
                    // 死んでるなら動かさない
                    if (player.IsDead())
                    {
                        stay_timer = 0;
                    }
                    continue;
                }
                // One qualifying driver is enough, so the scan stops.
                active = true;
                break;
            }
        }

        //  移動補正
        bool move_non = false;
        Vector3 move_veledCom = Vector3.zero;

        if ((0 < charas.Count) && (false != active))
        {
            //  動かす
            move_veledCom += transform.forward * speed;
            stay_timer = 0;
        }
        else
        {
            //  戻る
            if (stay_timer >= stay_time)
            {
                // The pull toward home grows with distance: 10 units away at speed 45 gives a
                // target velocity of 225 before smoothing.
                move_veledCom += (posFirst - transform.position) * speed * 0.5f;
            }
            else
            {
                stay_timer += Singleton<TimeManager>.I.DeltaTime3D;
                // Until stay_time passes, the floor stays put and move_veledCom stays zero, so
                // riders are not shifted either.
                move_non = true;
            }
        }

        if (false == move_non)
        {
            if (0 < charas.Count)
            {
                //  動かす方向
                var sp_move = GetNearTarget();
                var sp_pos = transform.position;
                sp_move.y = sp_pos.y;
                // The steering point is offset along the floor's own right and forward axes, by
                // look_offset plus the bias scaled by the target's radius.
                sp_move += transform.right * (look_offset.x + look_offset_target_bias.x * target_search_last_radius);
                sp_move += transform.forward * (look_offset.z + look_offset_target_bias.z * target_search_last_radius);

                var look = sp_move - transform.position;
                look.y = 0;

                float angle = Vector3.Angle(transform.forward, look.normalized);

                var cross = Vector3.Cross(transform.forward, look.normalized);
                // Vector3.Angle is unsigned; the sign of the cross product's y picks left or
                // right, and the turn rate is angle * look_rate degrees per second.
                var dir = angle * ((cross.y > 0.0f) ? (1) : (-1));
                transform.Rotate(0, dir * Singleton<TimeManager>.I.DeltaTime3D * look_rate, 0);
            }

            // First-order smoothing: velocity moves toward move_veledCom / velo_rate. After this,
            // move_veledCom is reused as this frame's displacement.
            velo += (move_veledCom - velo * velo_rate) * Singleton<TimeManager>.I.DeltaTime3D;
            move_veledCom = velo * Singleton<TimeManager>.I.DeltaTime3D;
            transform.position += move_veledCom;
        }

        List<Character> new_charas = new List<Character>();
        List<Character> exit_charas = new List<Character>();

        using (var e = charas.GetEnumerator())
        {
            while (e.MoveNext())
            {
                var chara = e.Current;
                if (chara == null)
                {
                    continue;
                }
                if (!chara.gameObject.activeInHierarchy)
                {
                    // Inactive, dead, appearing or returning characters are queued and removed
                    // after the loop, so charas is not changed while it is being enumerated.
                    exit_charas.Add(chara);
                    continue;
                }
                if (chara.IsDead())
                {
                    exit_charas.Add(chara);
                    continue;
                }

                var player = chara as Player;
                if (player != null)
                {
                    // 復帰降下中はスルー
                    if (player.IsAppearing ||
                        player.IsReturning)
                    {
                        exit_charas.Add(chara);
                        continue;
                    }
                }

                // Riders get the same displacement as the floor, so they ride along.
                chara.transform.localPosition += move_veledCom;

                var sp_col = GetComponent<SphereCollider>();

                if (null != sp_col)
                {
                    //  当たり補正
                    var tt = chara.transform.localPosition;
                    var tp = transform.position + Vector3.up;
                    tt.y = tp.y;
                    var po = (tt - tp);
                    po.y = 0;
                    var no = po.normalized;
                    // Allowed horizontal distance is the collider radius minus half the rider's
                    // radius. With radius 3 and rider radius 1 the limit is 2.5, so a rider at 3.1
                    // gets szs 0.6 and is pulled back to 2.5.
                    var szs = po.magnitude - (sp_col.radius - (chara.GetRadius() * 0.5f));

                    if (szs > 0)
                    {
                        chara.transform.localPosition -= szs * no;
                    }
                }

                // すでに飛行テクで乗っている味方に乗せない
                var friends = Singleton<CharacterManager>.I.GetFriends();
                using (var ef = friends.GetEnumerator())
                {
                    while (ef.MoveNext())
                    {
                        var friend = ef.Current;
                        // Only the first friend found per rider is checked; it is collected if not
                        // already aboard.
                        if (friend.SummonsOwner == chara)
                        {
                            if (!charas.Contains(friend))
                            {
                                new_charas.Add(friend);
                            }
                            break;
                        }
                    }
                }
            }
        }

        using (var er = new_charas.GetEnumerator())
        {
            while (er.MoveNext())
            {
                var chara = er.Current;

                if (charas.Contains(chara))
                {
                    continue;
                }

                chara.IsGravity = false;
                // Added summons are placed at the floor position plus posFriend rather than where
                // they stood.
                chara.myTransform.position = myTransform.position + posFriend;
                charas.Add(chara);
            }
        }

        using (var ee = exit_charas.GetEnumerator())
        {
            while (ee.MoveNext())
            {
                var chara = ee.Current;
                if (!charas.Contains(chara))
                {
                    continue;
                }

                chara.IsGravity = true;
                charas.Remove(chara);

                //  味方が降りていたら、おなじく
                var friends = Singleton<CharacterManager>.I.GetFriends();
                using (var er = friends.GetEnumerator())
                {
                    while (er.MoveNext())
                    {
                        var friend = er.Current;
                        if (friend.SummonsOwner == chara)
                        {
                            if (charas.Contains(friend))
                            {
                                friend.IsGravity = true;
                                // When a rider leaves, its first summoned friend found also
                                // regains gravity and leaves.
                                charas.Remove(friend);
                            }
                            break;
                        }
                    }
                }
            }
        }
    }


    protected override void OnTriggerEnter(Collider collider)
    {
        AddCharaFromCollider(collider);
    }
    protected void OnTriggerStay(Collider collider)
    {
        // Stay repeats the add each frame, so a character skipped earlier, for example while
        // appearing, can board once that clears; duplicates are rejected in AddCharaFromCollider.
        AddCharaFromCollider(collider);
    }
    protected void OnTriggerExit(Collider collider)
    {
        RemoveCharaFromCollider(collider);
    }
    private void AddCharaFromCollider(Collider collider)
    {
        GameObject gameObject = collider.gameObject;
        int layer = gameObject.layer;
        // Only colliders on the CharacterPusher layer count; the character is taken from their
        // CharacterPushListener.
        if (layer == LayerMask.NameToLayer("CharacterPusher"))
        {
            CharacterPushListener characterPushListener = gameObject.GetComponent<CharacterPushListener>();
            Character chara = characterPushListener.parentChara;
            if (chara == null)
            {
                return;
            }
            if (charas.Contains(chara))
            {
                return;
            }
            // Characters with stage enemy data are never carried.
            if (chara.stageEnemyData != null)
            {
                return;
            }
            if (chara.IsDead())
            {
                return;
            }
			var player = chara as Player;
			if (player != null)
			{
				if (player.IsAppearing ||
					player.IsReturning)
				{
					return;
				}
			}
            // Gravity is turned off so the floor alone carries the rider.
            chara.IsGravity = false;
            charas.Add(chara);

            //  味方が乗ったら、味方も
            var friends = Singleton<CharacterManager>.I.GetFriends();
            using (var er = friends.GetEnumerator())
            {
                while (er.MoveNext())
                {
                    var friend = er.Current;
                    if (friend.SummonsOwner == chara)
                    {
                        if (!charas.Contains(friend))
                        {
                            charas.Add(friend);
                            friend.IsGravity = false;
                            friend.myTransform.position = myTransform.position + posFriend;
                        }
                        break;
                    }
                }
            }
        }
    }
    private void RemoveCharaFromCollider(Collider collider)
    {
        GameObject gameObject = collider.gameObject;
        int layer = gameObject.layer;
        if (layer == LayerMask.NameToLayer("CharacterPusher"))
        {
            CharacterPushListener characterPushListener = gameObject.GetComponent<CharacterPushListener>();
            Character chara = characterPushListener.parentChara;
            if (chara == null)
            {
                return;
            }
            if (!charas.Contains(chara))
            {
                // Characters not aboard are ignored, so a repeated exit does nothing.
                return;
            }
            chara.IsGravity = true;
            charas.Remove(chara);

            //  味方が降りていたら、おなじく
            var friends = Singleton<CharacterManager>.I.GetFriends();
            using (var er = friends.GetEnumerator())
            {
                while (er.MoveNext())
                {
                    var friend = er.Current;
                    if (friend.SummonsOwner == chara)
                    {
                        if (charas.Contains(friend))
                        {
                            friend.IsGravity = true;
                            charas.Remove(friend);
                        }
                        break;
                    }
                }
            }

        }
    }

    public override bool IsDispInMiniMap()
    {
        // The floor is not shown on the minimap.
        return false;
    }
    public override bool IsDisableFlying()
    {
        // Returns true for this floor, unlike the base hook it overrides.
        return true;
    }
}
