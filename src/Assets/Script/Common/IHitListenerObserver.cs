/// <summary>
/// HitListener の当たりを受け取るもの
/// </summary>
public interface IHitListenerObserver
{
	void OnHitListenerTriggerEnter(UnityEngine.Collider collider);
}
