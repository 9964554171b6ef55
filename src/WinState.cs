using UnityEngine;

namespace jalriNor.Unity
{
	/// <summary>
	/// The win screen: the level's reward and its double-reward offer.
	/// </summary>
	public class WinState
	{
		public int totalReward;
		public bool isShowDoubleReward = true;

		public void HideDoubleReward()
		{
			Debug.Log("+++ HideDoubleReward");
			isShowDoubleReward = false;
		}
	}
}
