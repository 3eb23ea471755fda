/*
 * Shares through a tweet URL: the app scheme when the install check passes, and the web intent
 * otherwise. This target is always enabled and keeps the base hashtag.
 */
using System;
using UnityEngine;

namespace SNS
{
	public class SNSPostTwitter : SNSPostBase
	{
		private const string format_url = "https://twitter.com/intent/tweet?text={0}";
		private const string format_app = "twitter://post?message={0}";

		protected override string GetTrackPagePath()
		{
			return "/sns/twitter";
		}

		protected override string GetPackageName()
		{
			// Returns the app URL with an empty message, so the install check receives a URL
			// scheme rather than a package name.
			return string.Format( format_app, string.Empty );
		}

		protected override string GetFailureText()
		{
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP);
		}

		protected override void PostImpl( string message, Action onPosted, Action<string> onFailed )
		{
			//	クライアントインストールしていたらアプリに飛ばして、していないならwebに飛ばす
			string escapedMessage = WWW.EscapeURL( message );
			string url = IsInstallPackage()
							? string.Format( format_app, escapedMessage )
							: string.Format( format_url, escapedMessage );
			Native.OpenURL( url );
			if( onPosted != null )
			{
				onPosted();
			}
		}

		public override bool IsEnabled()
		{
			return true; 
		}

		public override string GetHashTag()
		{
			return base.GetHashTag();
		}
	}
}
