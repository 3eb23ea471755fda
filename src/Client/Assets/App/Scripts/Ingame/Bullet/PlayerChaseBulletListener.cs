/*
 * Pins a bullet object to a moving source each frame and removes itself once the bullet, the
 * source, or a dead Player source is gone. The source is either a raw Transform or a StageObject's
 * target cursor. Setup must be called before the first Update, and each overload clears the other
 * kind of source. Removing this component also destroys the bullet's GameObject in OnDestroy,
 * whether the removal comes from self-destruction or from disabling.
 */
using UnityEngine;

public class PlayerChaseBulletListener : MonoBehaviour
{
	//	-----------------------------------------
	//	private fields
	//	-----------------------------------------
	private StageObject stageObject;
	private Transform shooterTransform;

	//	-----------------------------------------
	//	public fields
	//	-----------------------------------------
	public BulletController bullet;

	//	-----------------------------------------
	//	public functions
	//	-----------------------------------------
	public void Setup(StageObject shooter, BulletController bullet)
	{
		this.stageObject	= shooter;
		this.shooterTransform = null;
		this.bullet			= bullet;
	}
	public void Setup(Transform trans, BulletController bullet)
	{
		this.stageObject	= null;
		this.shooterTransform = trans;
		this.bullet			= bullet;
	}

	//	-----------------------------------------
	//	unity functions
	//	-----------------------------------------
	void Awake()
	{
	}
	void Start()
	{
	}
	void OnEnable()
	{
	}
	void OnDisable()
	{
		// Disabling destroys this component, and OnDestroy then destroys the bullet as well.
		Destroy();
	}
	void OnDestroy()
	{
		// 破棄される時にターゲット追跡弾を削除する
		if(bullet!=null)
		{
			GameObject.Destroy(bullet.gameObject);
		}
	}
	void Update()
	{
		// 破棄チェック
		if(DestroyCheck()==true)
		{
			// 破棄
			Destroy();

			return;
		}

		// 追従対象に追従する
		if(shooterTransform!=null)
		{
			bullet.gameObject.transform.position	= shooterTransform.position;
		}
		else
		{
			bullet.gameObject.transform.position	= stageObject.GetTargetCursorTransform().position;
		}
	}

	//	-----------------------------------------
	//	private functions
	//	-----------------------------------------
	bool DestroyCheck()
	{
		// 弾が無くなったら破棄する
		if(bullet==null)
		{
			return true;
		}

		// 対象が無くなったら
		if(shooterTransform==null && stageObject==null)
		{
			return true;
		}

		// 対象が死んでいたら破棄する
		if(stageObject!=null)
		{
			if(stageObject as Player)
			{
				Player player = stageObject as Player;
				if(player!=null && player.IsDead()==true)
				{
					return true;
				}
			}
		}

		return false;
	}
	void Destroy()
	{
		GameObject.Destroy(this);
	}
}
