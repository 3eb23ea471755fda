/*
 * Shares through a messaging app. It is enabled only when the native check finds its package
 * installed; otherwise Post reports the not-open-app message through onFailed. Its hashtag is
 * always empty.
 */
using System;
using UnityEngine;

namespace SNS
{
	public class SNSPostLine : SNSPostBase
	{
		protected override string GetTrackPagePath()
		{
			return "/sns/line";
		}

		protected override string GetPackageName()
		{
			return "jp.naver.line.android"; 
		}

		protected override string GetFailureText()
		{
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP);
		}

		protected override void PostImpl( string message, Action onPosted, Action<string> onFailed )
		{
			Native.PostLine( message, onPosted );
		}

		public override bool IsEnabled()
		{
			return IsInstallPackage(); 
		}

		public override string GetHashTag()
		{
			return string.Empty; 
		}
	}
}
