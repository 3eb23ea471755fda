/*
 * Moves the owner onto the attacker's team for the status's lifetime and puts it back afterwards.
 * The first Setup records the original team id and party leader. A user-controlled owner has its
 * UserController replaced by a FriendAIController that follows the attacker. OnDestroy rebuilds
 * the user or AI controller, then restores the saved leader and team id.
 */
using UnityEngine;

public class CharacterStatusConversion : CharacterStatus
{
//変数
	//生成者のパーティー（Original）
	private Character defaultLeader;
	//UserAndAI だったか
	private bool isUser;
	//第一回目のセットアップだったか
	private bool isFirstSetup = true;
	//初期TeamID
	private int defaultTeamID = -1;


//メソッド
	//セットアップ
	public void Setup( Character owner, AttackTable.HitData hit, Character attacker )
	{
		//ステータス設定
		base.Setup( owner, hit, 28 );

		statusId = (int)Refer.Status.CNV;

		// 初セットアップ時にCharacterの情報保持
		if( isFirstSetup == true ) {
			// 初期チームIPの保持
			defaultTeamID = owner.TeamID;

			// 生成者のパーティー保持
			defaultLeader = owner.controller.GetLeaderCharacter();

			// Without this flag, a repeated conversion would overwrite the saved originals with
			// the team and leader that are already converted.
			isFirstSetup = false;
		}

		//チームIP変更
		owner.TeamID = attacker.TeamID;

		owner.Idle( false );


		//ユーザー操の場合はAIに変更
		UserController user = owner.controller as UserController;
		if( user != null )
		{
			// isUser is only ever set to true in this class, so OnDestroy later rebuilds a
			// user-side controller.
			isUser = true;

			//コントローラ変更
			Destroy( owner.controller );
			FriendAIController ac = owner.gameObject.AddComponent<FriendAIController>();
			ac.SetLeaderCharacter( attacker );
			owner.controller = ac;
		}
	}


	//破棄
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// 本来のコンバート解除時に対象オブジェクトが空である場合、処理不要とする。
		if( owner.gameObject == null ) {
			return;
		}

		// プレイヤー時にはコントローラの変更を行う
		if( isUser == true ) {
			Destroy( owner.controller );
			// The local player's own character gets a UserController with the virtual stick wired
			// back in; any other character gets friend AI that follows the local player.
			if( CharacterManager.I.myChara == owner ) {
				UserController uc = owner.gameObject.AddComponent<UserController>();
				uc.virtualStick = InGameManager.I.virtualStick;	// VirtualStickの再セット
				owner.controller = uc;
			} else {
				FriendAIController ac = owner.gameObject.AddComponent<FriendAIController>();
				ac.SetLeaderCharacter( CharacterManager.I.myChara );
				owner.controller = ac;
			}
		}

		// 保持していた情報の設定
		owner.controller.SetLeaderCharacter( defaultLeader );
		// The leader is restored on whichever controller is now attached, and this runs for AI
		// owners as well as user owners.
		owner.TeamID = defaultTeamID;
	}
}
