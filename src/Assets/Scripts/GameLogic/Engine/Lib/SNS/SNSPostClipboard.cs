/*
 * Copies the message to the clipboard. This target is always enabled, has no hashtag, and passes
 * only onPosted to the native call.
 */
using System;
using UnityEngine;

namespace SNS
{
	public class SNSPostClipboard : SNSPostBase
	{
		
		protected override string GetTrackPagePath()
		{
			return string.Empty;
		}

		protected override string GetPackageName()
		{
			return string.Empty; 
		}

		protected override string GetFailureText()
		{
			return string.Empty; 
		}

		protected override void PostImpl( string message, Action onPosted, Action<string> onFailed )
		{
			Native.PostClipboard( message, onPosted );
		}

		public override bool IsEnabled()
		{
			return true; 
		}

		public override string GetHashTag()
		{
			return string.Empty; 
		}
	}
}
