using UnityEngine;

// Plays Unity's part: loads the ad and payment bridge, then runs frames for six seconds of game time.
public static class Program
{
	public static void Main()
	{
		Adunion4Unity.Instance.Load();
		Engine.Run(6f);
	}
}
