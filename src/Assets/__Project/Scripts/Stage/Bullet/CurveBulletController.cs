/*
 * Flies a bullet along a randomly bent four-point iTween path to a given end point, then bursts
 * there. SetupEndPosition builds the path from the bullet's current transform, so the bullet must
 * already be placed and oriented. Update turns the bullet to face its frame-to-frame movement, and
 * OnComplete snaps it to the end and calls OnHit(null).
 */
using UnityEngine;


public class CurveBulletController : BulletController
{
    // Field
    Vector3 endPosition = Vector3.zero;
    protected Vector3 oldPosition = Vector3.zero;

    // Unity Events

    protected override void Awake()
    {
        base.Awake();
    }


    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);
    }

    // Util
    /// <summary>
    /// p2妥が1.0,p3妥が0.25の場合に大体頂点がエディタ通りになる
    /// </summary>
    public void SetupEndPosition(Vector3 pos, iTween.EaseType easeType, float p2scale=1.0f, float p3scale=1.0f)
    {
        oldPosition = pos;
        endPosition = pos;
        var direction = endPosition - this.transform.position;

        // Example with both scales at 1 and the end 10 units straight ahead: p2 is 2 units forward
        // and p3 is the midpoint, 6 units forward. The bend is 8 × 0.25 = 2 units long, tilted up
        // to 90 degrees either side of transform.up around the flight direction.
        var p2 = this.transform.position + this.transform.forward * 2 * p2scale;
        var p3 = p2 + (endPosition - p2) * 0.5f;

        var path = new Vector3[4]{
            this.transform.position,
            p2,
            p3 + (Quaternion.AngleAxis(Random.Range(-90.0f, 90.0f), direction.normalized) * this.transform.up) * (p2 - endPosition).magnitude * 0.25f * p3scale,
            endPosition
         };

        // The move lasts weaponData.lifeTime seconds, and iTween calls OnComplete by name when it
        // ends.
        iTween.MoveTo(this.gameObject, iTween.Hash("path", path, "islocal", false, "movetopath", false, "time", weaponData.lifeTime, "easetype", easeType, "oncomplete", "OnComplete"));
    }

    void OnComplete()
    {
        this.transform.position = endPosition;
        this.transform.rotation = Quaternion.identity;
        OnHit(null);
    }

    protected override void Update()
    {
        // Skipping the rotation when the bullet has not moved avoids calling LookRotation with a
        // zero vector.
        if (this.transform.position != oldPosition)
        {
            this.transform.rotation = Quaternion.LookRotation(this.transform.position - oldPosition);
        }

        oldPosition = this.transform.position;
    }
}
