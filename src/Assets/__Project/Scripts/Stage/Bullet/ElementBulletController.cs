/*
 * Recolours an element bullet when it starts. Start picks an index and takes the material at that
 * index from the "element" child's renderer. It applies that material to the "target" child's
 * renderer and swaps the attack collision's hit data to the same index of the attack's hit datas.
 * The change is made outside co-op, or in co-op when the shooter has a UserController; other
 * shooters' bullets in co-op keep their look.
 */
using System;
using UnityEngine;


public class ElementBulletController : MagicBulletController
{
    #region ### Unity Events ###

    protected override void Awake()
    {
        base.Awake();
        gameObject.AddComponent<MaterialDisposer>();
    }

    protected override void Start()
    {
        base.Start();

        if (IsChangeBullet())
        {
            ChangeBullet();
        }
    }
    #endregion // #### Unity Events ###

    #region ### Util ###

    /// <summary>
    /// Returns true when no CoopManager exists, when the game is not in co-op, or when the shooter
    /// has a UserController.
    /// </summary>
    bool IsChangeBullet()
    {
        if (!Singleton<CoopManager>.IsValid()) { return true; }
        if (!Singleton<CoopManager>.I.IsCoop) { return true; }

        var user = shooter.GetComponent<UserController>();
        if (user != null) { return true; }

        return false;
    }

    void ChangeBullet()
    {
        var element = FindRecursive(gameObject.transform, "element");
        if (element == null) { return; }

        var material = element.gameObject.GetComponent<MeshRenderer>();
        if (material == null) { return; }

        var materials = material.materials;
        if (materials == null) { return; }
        // At least two materials are needed to choose from.
        if (materials.Length <= 1) { return; }

        var target = FindRecursive(gameObject.transform, "target");
        if (target == null) { return; }

        var mesh = target.GetComponent<MeshRenderer>();
        if (mesh == null) { return; }

        int index = 0;

        var char_shooter = shooter as Character;
        CharacterStatusElementUp status;
        // The index comes first from an active ElementUp status, then from a weapon element other
        // than None, and otherwise from a random pick in 0 to materials.Length minus one. The
        // first two sources cast enum values straight to indices.
        if (char_shooter != null
            && null != (status = char_shooter.GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp))
        {
            index = (int)status.GetElement();
        }
        else if (char_shooter != null
            && char_shooter.EquipWeapon != null
            && char_shooter.EquipWeapon.Element != Refer.ElementType.None)
        {
            index = (int)char_shooter.EquipWeapon.Element;
        }
        else
        {
            index = UnityEngine.Random.Range(0, materials.Length);
        }

        // An index with no matching material stops the change, leaving visuals and hit data as
        // they were.
        if (materials.Length <= index) { return; }

        //属性に合わせて添付されているAttckTableのでータ情報のHitDataの入れ替えをおこなう
        if (attackCollision != null)
        {
            var attackData = AttackTable.Datas[AttackId];

            // The hit data is swapped only when the attack has an entry at that index.
            if(index < attackData.hitDatas.Count)
            {
                var hitData = attackData.hitDatas[index];
                attackCollision.hit = hitData;
            }
        }

        mesh.material = materials[index];
    }

    static Transform FindRecursive(Transform transform, string name)
    {
        // Searches depth-first, testing each child before descending into it, and never tests the
        // starting transform itself. Returns the first match, or null if there is none.
        foreach (Transform t in transform)
        {
            if (t.name == name)
            {
                return t;
            }
            Transform find = FindRecursive(t, name);
            if (find != null)
            {
                return find;
            }
        }

        return null;
    }
    #endregion // #### Util ###
}
