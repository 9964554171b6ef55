// Stand-in for the game's native Android payment class (second name in StreamingAssets/0.dat).
// As a billing stand-in it takes no money and answers unpaid; only a test's own call may set
// answerPaid.
using com.unity3d.player;
using UnityEngine;

namespace standin
{
	public static class PayNative
	{
		public static AndroidJavaObject activity;
		public static string handleName;
		public static bool answerPaid;

		internal static void Clear()
		{
			activity = null;
			handleName = null;
			answerPaid = false;
		}

		public static void onCreate(AndroidJavaObject currentActivity)
		{
			activity = currentActivity;
			Debug.Log("[pay class] onCreate " + currentActivity);
		}

		public static void setHandleName(string name)
		{
			handleName = name;
			Debug.Log("[pay class] setHandleName " + name);
		}

		public static void doCharge(int payId, string payStr)
		{
			string answer = (answerPaid ? "1," : "0,") + payId + "," + payStr;
			Debug.Log("[pay class] doCharge " + payId + " answers " + answer);
			UnityPlayer.UnitySendMessage(handleName, "handleResult", answer);
		}
	}
}
