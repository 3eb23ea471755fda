/*
 * Opens the device mailer with an invitation whose subject and body depend on invitationMode, and
 * passes the message alongside. The package name is empty, so IsInstallPackage is true and this
 * target is always enabled.
 */
using System;
using UnityEngine;

namespace SNS
{
	public class SNSPostMail : SNSPostBase
	{
		protected override string GetTrackPagePath()
		{
			return "/sns/mail";
		}

		protected override string GetPackageName()
		{
			return string.Empty; 
		}

		protected override string GetFailureText()
		{
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP);
		}

		protected override void PostImpl( string message, Action onPosted, Action<string> onFailed )
		{
			string subject = string.Empty;
			string body = string.Empty;
			string mailbody = string.Empty;
			// COOP uses its description unchanged. NORMAL fills the description's {0} with the
			// game title message. Any other mode leaves subject and body empty.
			switch (invitationMode)
			{
			case INVITATION_MODE.COOP:
				subject = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COOP_INVITATION_MAIL_TITLE );
				mailbody = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COOP_INVITATION_MAIL_DESCRIPTION );
				break;

			case INVITATION_MODE.NORMAL:
				subject = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.INVITATION_MAIL_TITLE );
				body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.INVITATION_MAIL_DESCRIPTION );
				mailbody = string.Format( body, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_TITLE ) );
				break;
			}
			Native.LaunchMailerInvitation( subject, mailbody, message );
			
			// 送れたと仮定。
			if( onPosted != null ){ onPosted(); }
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
