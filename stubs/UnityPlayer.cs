// Stand-in for Unity's Android player class: the running Activity, and UnitySendMessage, which
// native code uses to call a method on the named GameObject's components.
using UnityEngine;

namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		public static AndroidJavaObject currentActivity = new AndroidJavaObject("android.app.Activity", null);

		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			Engine.SendMessage(objectName, methodName, message);
		}
	}
}
