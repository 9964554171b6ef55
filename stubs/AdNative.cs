// Stand-in for the game's native Android ad class (first name in StreamingAssets/0.dat). It shows
// no real ads: each call prints what it would show and adds it to shown; a video always plays to
// its end.
using System.Collections.Generic;
using com.unity3d.player;
using UnityEngine;

namespace standin
{
	public static class AdNative
	{
		public static AndroidJavaObject activity;
		public static string handleName;
		public static string icon;
		public static readonly List<string> shown = new List<string>();
		static int iconX, iconY, iconW, iconH;

		static void Show(string what)
		{
			shown.Add(what);
			Debug.Log("[ad class] " + what);
		}

		internal static void Clear()
		{
			activity = null;
			handleName = icon = null;
			shown.Clear();
		}

		public static void init(AndroidJavaObject currentActivity)
		{
			activity = currentActivity;
			Show("init " + currentActivity);
		}

		public static void setHandleName(AndroidJavaObject currentActivity, string name)
		{
			handleName = name;
			Show("setHandleName " + name);
		}

		public static void showFullAd(AndroidJavaObject currentActivity, string type) { Show("showFullAd " + type); }

		public static void showVideo(AndroidJavaObject currentActivity, string type)
		{
			Show("showVideo " + type);
			UnityPlayer.UnitySendMessage(handleName, "handleResult", "1");
		}

		public static void showVideoIcon(string imgName, string position, int x, int y, int w, int h, bool animation)
		{
			icon = imgName;
			iconX = x; iconY = y; iconW = w; iconH = h;
			Show("showVideoIcon " + imgName + " at " + x + "," + y + " " + w + "x" + h);
		}

		public static void hiddenVideoIcon()
		{
			icon = null;
			Show("hiddenVideoIcon");
		}

		public static bool checkVideoIconClick(float x, float y)
		{
			return icon != null && x >= iconX && x <= iconX + iconW && y >= iconY && y <= iconY + iconH;
		}

		public static void showExitDialog(AndroidJavaObject currentActivity, string msg) { Show("showExitDialog " + msg); }

		public static void showAlertDialog(string msg) { Show("showAlertDialog " + msg); }
	}
}
