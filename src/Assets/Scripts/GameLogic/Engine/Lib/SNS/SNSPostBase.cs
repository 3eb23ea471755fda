/*
 * Base class for share targets. Post checks IsEnabled: if it fails, Post passes the subclass's
 * failure text to onFailed and stops; otherwise it delegates to PostImpl. IsInstallPackage treats
 * a null or empty package name as installed.
 */
using System;
using UnityEngine;

namespace SNS
{
	public abstract class SNSPostBase : MonoBehaviour
	{
		public INVITATION_MODE invitationMode = INVITATION_MODE.NORMAL;

		protected abstract string GetTrackPagePath();
		protected abstract string GetPackageName();
		protected abstract string GetFailureText();
		protected abstract void PostImpl( string message,
											System.Action onPosted,
											System.Action<string> onFailed );

		public abstract bool IsEnabled();

		public void Post( string message,
							Action onPosted = null,
							Action<string> onFailed = null )
		{
			if( IsEnabled() == false )
			{
				if( onFailed != null )
				{
					onFailed( GetFailureText() );
				}
				return;
			}

			PostImpl( message, onPosted, onFailed );
		}

		public virtual string GetHashTag()
		{
			return Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SNS_INVITE_HASHTAG );
		}

		public bool IsInstallPackage()
		{
			if( string.IsNullOrEmpty( GetPackageName() ) )
			{
				return true;
			}
			return Native.CheckInstallPackage( GetPackageName() );
		}
	}
}
