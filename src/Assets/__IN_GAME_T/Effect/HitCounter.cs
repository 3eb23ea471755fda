/*
 * Hit count display attached to an AggregateDamageFont. SetHost stores the host and places the
 * counter, SetNumber passes the count to the CounterImageNumber, and Release clears the host.
 */
using UnityEngine;

/// <summary>
/// まとめダメージフォント(AggregateDamageFont)に添える「○HIT」の数. 親の数字の上について動く.
/// </summary>
public class HitCounter : CachedObject
{
    [SerializeField]
    private CounterImageNumber counter;

    [SerializeField]
    private Vector3 offset = new Vector3(0f, 30f, 0f);

    private AggregateDamageFont host;

    public void SetHost(AggregateDamageFont host)
    {
        this.host = host;
        UpdateTransform();
    }

    public void SetNumber(int count)
    {
        // The counter is optional; without one, the count is ignored.
        if (counter != null) {
            counter.Setup(count);
        }
    }

    /// <summary>親の位置・大きさに合わせる</summary>
    public void UpdateTransform()
    {
        if (host == null) {
            return;
        }
        // Always the fixed offset at unit scale; the host only decides whether it is applied.
        transform.localPosition = offset;
        transform.localScale = Vector3.one;
    }

    public override void Release()
    {
        host = null;
        base.Release();
    }
}
