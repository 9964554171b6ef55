/*
 * Takes payment results from the native side as a comma-separated string, records the remove-ads
 * purchase in PlayerPrefs and passes the third field to a one-shot callback. Awake publishes the
 * instance and keeps it across scenes, and SetCallback must run before a result arrives.
 */
using UnityEngine;

public class AdPayCallback : MonoBehaviour
{
	private System.Action<string> callback_Str;
	
	private static AdPayCallback mInstance;
	public static AdPayCallback Instance
	{
		get
		{
			return mInstance;
		}
	}

	void Awake()  
	{
		Debug.Log("+++AdPayCallback Awake: ");
		mInstance = this;
		DontDestroyOnLoad (gameObject);
	}
	
	//结果返回
	public void handleResult(string result)
	{
		Debug.Log("+++AdPayCallback handleResult: " + result);
		
		if (!string.IsNullOrEmpty(result)) {
			
			string[] results = result.Split(',');
			
			
			// Only a first field of "1" counts as success; e.g. "1,1,x" sets NoAds and hands "x"
			// to the callback, which is then cleared so it fires once.
			if (results [0].Equals ("1")) {
				Debug.Log ("+++AdPayCallback payid : " + results [1]);
				Debug.Log ("+++AdPayCallback payStr : " + results [2]);

				CheckADFree (int.Parse (results [1]));
			
				if(this.callback_Str != null)
				{
					this.callback_Str(results[2]);
					this.callback_Str = null;
				}
			}
		}
	}
	
	public void SetCallback(System.Action<string> action)
	{
		this.callback_Str = action;
	}
	
	// The pay id of the remove-ads item.
	public const int NoAdsPayID = 1;

	// Buying the remove-ads item stops banners and full-screen ads for good.
	public void CheckADFree(int payID){
		if (payID == NoAdsPayID) {
			Debug.Log("+++AdPayCallback NoAds");
			PlayerPrefs.SetInt("NoAds", 1);
			PlayerPrefs.Save();
		}
	}

}
