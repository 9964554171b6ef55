using UnityEngine;

namespace jalriNor.Unity
{
	/// <summary>
	/// The player's items, each kept in PlayerPrefs under its item id.
	/// </summary>
	public class GameData
	{
		private static GameData mInstance;
		public static GameData Instance
		{
			get
			{
				if (mInstance == null)
					mInstance = new GameData();
				return mInstance;
			}
		}

		public void UpdateItemInfo(string itemId, int count, bool save)
		{
			PlayerPrefs.SetInt(itemId, PlayerPrefs.GetInt(itemId, 0) + count);
			Debug.Log("+++ UpdateItemInfo: " + itemId + " " + count);
			if (save)
				PlayerPrefs.Save();
		}
	}
}
