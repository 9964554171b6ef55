/*
 * Turns rewarded-video results into in-game rewards, and keeps gun-unlock and daily-bonus progress
 * in PlayerPrefs. ShowDelayIcon shows an ad icon through Adunion4Unity and registers one reward
 * method with SetCallback. When the ad reports back, handleResult runs that method with selectGun
 * as its argument. Only one callback is held, so each new icon replaces the reward of the one
 * before it. Full-screen ads and icons are delayed by coroutines started by name, so the matching
 * Stop methods can cancel them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using jalriNor.Achievements;
using jalriNor.Unity;

public class AdVedioCallBack: MonoBehaviour
{	
	/// <summary>
	/// True while a popup-style icon is up; while it is true, LateUpdate hides the icon on any
	/// touch outside the icon area.
	/// </summary>
	public bool isShowingPop = false;
	/// <summary>
	/// Holds the single reward method that handleResult runs; SetCallback overwrites it.
	/// </summary>
	Action<string> callback_Str;
	/// <summary>
	/// Passed as the argument to every callback. Only Video_GetGun reads it, both to pick the gun
	/// and as the item id to grant.
	/// </summary>
	public string selectGun = string.Empty;
	private static AdVedioCallBack mInstance;
	public static AdVedioCallBack Instance
	{
		get
		{
			return mInstance;
		}
	}
	/// <summary>
	/// The instance that runs Awake last becomes the static instance. It survives scene loads.
	/// InitState runs here, so Adunion4Unity.Instance must already exist.
	/// </summary>
	void Awake()
	{
		Debug.Log("+++AdVedioCallBack Awake: ");
		mInstance = this;
		DontDestroyOnLoad(gameObject);
		InitState();
	}

	/// <summary>
	/// Only a result that parses to 1 grants the reward. Null or empty is ignored, and any other
	/// number does nothing. A non-numeric string makes int.Parse throw.
	/// </summary>
	public void handleResult(string result)
	{
		Debug.Log("+++AdVedioCallBack handleResult: "+result);
		if(!string.IsNullOrEmpty(result)){
			if(int.Parse(result) == 1){				
				Debug.Log("+++AdVedioCallBack");
				if(callback_Str != null){
					callback_Str(selectGun);
				}			
			}
		}
	}

	public void SetCallback(Action<string> action)
	{
		callback_Str = action;
	}

	/// <summary>
	/// Waits in real time, so a paused or slowed Time.timeScale does not stretch the delay. Ad "11"
	/// waits 5 s and every other ad waits 0.3 s.
	/// </summary>
	IEnumerator IEShowDelay(string adNumber)
	{
		Debug.Log("+++ IEnumerator IEShowDelay()");
		float seconds = 0f;
		if(adNumber == "11"){
			seconds = 5f;
		}else{
			seconds = 0.3f;
		}
		float realTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < realTime)
		{
			yield return 0;
		}
		Adunion4Unity.Instance.ShowFullScreenAd(adNumber);
		Debug.Log("+++ Show Delay Ad after " + seconds + " seconds");
	}

	/// <summary>
	/// Stopping first means at most one delayed full-screen ad is pending after this call.
	/// </summary>
	public void ShowDelayFullScreen(string adNumber)
	{
		CancelPauseAd();
		Debug.Log("+++ void ShowDelayFullScreen(string adNumber)");
		StartCoroutine("IEShowDelay",adNumber);
	}

	public void CancelPauseAd()
	{
		Debug.Log("+++ void CancelPauseAd()");
		// Stopping by name ends every IEShowDelay coroutine started on this behaviour, so no
		// queued full-screen ad is shown.
		StopCoroutine("IEShowDelay");
	}

	public void LateUpdate()
	{
		// Checked every frame. A touch inside the icon area starts video "14", and only otherwise
		// can a touch close a showing popup.
		if(Adunion4Unity.Instance.CheckInVideoIconArea()){
			Adunion4Unity.Instance.ShowVideoAd("14");
		}else if(isShowingPop && Input.touchCount > 0){
			Debug.Log("+++ Hide Pop");
			isShowingPop = false;
			Adunion4Unity.Instance.HiddenVideoIcon();
		}
	}

	#region 穿透视频
	public void Video_Infinite(string id)
	{
		GameData.Instance.UpdateItemInfo("item05", 2, true);
		Adunion4Unity.Instance.Toast("Congratulations! Get Infinite x2 !!!");
	}

	public void Video_Explode(string id)
	{
		GameData.Instance.UpdateItemInfo("item04", 2, true);
		Adunion4Unity.Instance.Toast("Congratulations! Get Explode x2 !!!");
	}

	public void Video_Thermal(string id)
	{
		GameData.Instance.UpdateItemInfo("item06", 2, true);
		Adunion4Unity.Instance.Toast("Congratulations! Get Thermal x2 !!!");
	}
	#endregion

	#region 小面板
	public void Video_Silver(string id)
	{
		GameData.Instance.UpdateItemInfo("item01", 1000, true);
		Adunion4Unity.Instance.Toast("Congratulations! Get Buck x1000 !!!");
	}
	public void Video_Silver_Big(string id)
	{
		GameData.Instance.UpdateItemInfo("item01", 5000, true);
		Adunion4Unity.Instance.Toast("Congratulations! Get Buck x5000 !!!");
	}

	public void Video_Gold(string id)
	{
		GameData.Instance.UpdateItemInfo("item02", 10, true);
		Adunion4Unity.Instance.Toast("Congratulations! Get Gold x10 !!!");
	}
	public void Video_Gold_Big(string id)
	{
		GameData.Instance.UpdateItemInfo("item02", 30, true);
		Adunion4Unity.Instance.Toast("Congratulations! Get Gold x30 !!!");
	}
	/// <summary>
	/// The int overload of Random.Range excludes its upper bound, so this yields 4, 5 or 6, giving
	/// "item04" to "item06".
	/// </summary>
	public void Video_RandomItem(string id)
	{
		string item = "item0" + UnityEngine.Random.Range(4,7);
		Debug.Log("+++ Video_RandomItem: " + item);
		switch(item)
		{
		case "item04":
			GameData.Instance.UpdateItemInfo("item04",2, true);
			Adunion4Unity.Instance.Toast("Congratulations! Get Explode x2 !!!");
			break;
		case "item05":
			GameData.Instance.UpdateItemInfo("item05",2, true);
			Adunion4Unity.Instance.Toast("Congratulations! Get Infinite x2 !!!");
			break;
		case "item06":
			GameData.Instance.UpdateItemInfo("item06",2, true);
			Adunion4Unity.Instance.Toast("Congratulations! Get Thermal x2 !!!");
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Each progress counter is loaded only while its gun is still unowned, so an owned gun keeps
	/// the counter's in-memory value.
	/// </summary>
	public void InitState()
	{
		Adunion4Unity.Instance.hasPistol = PlayerPrefs.GetInt("HASPISTOL",0) == 1;
		Adunion4Unity.Instance.hasSniper1 = PlayerPrefs.GetInt("HASSNIPER1",0) == 1;
		Adunion4Unity.Instance.hasSniper2 = PlayerPrefs.GetInt("HASSNIPER2",0) == 1;
		if(!Adunion4Unity.Instance.hasSniper1){
			Adunion4Unity.Instance.Sniper1Process = PlayerPrefs.GetInt("SNIPER1PROCESS",0);
		}
		if(!Adunion4Unity.Instance.hasSniper2){
			Adunion4Unity.Instance.Sniper2Process = PlayerPrefs.GetInt("SNIPER2PROCESS",0);
		}
		StartCoroutine("InitItem");
	}

	/// <summary>
	/// The pistol is granted on the first video. Sniper 1 needs 3 videos and sniper 2 needs 5. Each
	/// video is saved at once, so progress survives a restart.
	/// </summary>
	public void Video_GetGun(string id)
	{
		switch(selectGun)
		{
		case "WeaponInfo_19":
			Adunion4Unity.Instance.hasPistol = true;
			PlayerPrefs.SetInt("HASPISTOL",1);
			GameData.Instance.UpdateItemInfo(id, 1, true);
			Adunion4Unity.Instance.Toast("Congratulations!You get this Gun.Enjoy it!!!");
			PlayerPrefs.Save();
			Adunion4Unity.Instance.HiddenVideoIcon();
			break;
		case "WeaponInfo_02":
			// For example, a count of 1 becomes 2, which is below 3, so the progress icon is shown
			// again and the gun stays locked.
			Adunion4Unity.Instance.Sniper1Process +=1;
			PlayerPrefs.SetInt("SNIPER1PROCESS",Adunion4Unity.Instance.Sniper1Process);
			if(Adunion4Unity.Instance.Sniper1Process >= 3){
				Adunion4Unity.Instance.hasSniper1 = true;
				PlayerPrefs.SetInt("HASSNIPER1",1);
				GameData.Instance.UpdateItemInfo(id, 1, true);
				Adunion4Unity.Instance.Toast("Congratulations!You get this Gun.Enjoy it!!!");
				PlayerPrefs.Save();
				Adunion4Unity.Instance.HiddenVideoIcon();
			}else{
				Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.sniper1Process_icon);
			}
			break;
		case "WeaponInfo_20":
			Adunion4Unity.Instance.Sniper2Process +=1;
			PlayerPrefs.SetInt("SNIPER2PROCESS",Adunion4Unity.Instance.Sniper2Process);
			if(Adunion4Unity.Instance.Sniper2Process >= 5){
				Adunion4Unity.Instance.hasSniper2 = true;
				PlayerPrefs.SetInt("HASSNIPER2",1);
				GameData.Instance.UpdateItemInfo(id, 1, true);
				Adunion4Unity.Instance.Toast("Congratulations!You get this Gun.Enjoy it!!!");
				PlayerPrefs.Save();
				Adunion4Unity.Instance.HiddenVideoIcon();
			}else{
				Adunion4Unity.Instance.ShowVideoIcon(Adunion4Unity.IconType.sniper2Process_icon);
			}
			break;
		default:
			break;
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Hides the popup and adds nine times the WinState total to item01. For example, a totalReward
	/// of 100 adds 900 while the toast shows "Buck x1000".
	/// </summary>
	public void VideoCallBackTrible(string id)
	{
		isShowingPop = false;
		Adunion4Unity.Instance.HiddenVideoIcon();
		NGUIManager.Instance.GetState<WinState>().HideDoubleReward();
		int totalreward = NGUIManager.Instance.GetState<WinState>().totalReward;

		GameData.Instance.UpdateItemInfo("item01",totalreward*9, true);
		Adunion4Unity.Instance.Toast("Congratulations! Get Buck x" + totalreward*10 + "!!!");
	}
	#endregion

	/// <summary>
	/// Waits 5 s in scaled time, then runs once per install: ISFIRST is set before the three item
	/// counts are lowered by 4 each.
	/// </summary>
	IEnumerator InitItem()
	{
		yield return new WaitForSeconds(5);
		if(PlayerPrefs.GetInt("ISFIRST",0) == 0){
			PlayerPrefs.SetInt("ISFIRST",1);
			GameData.Instance.UpdateItemInfo("item04",-4,true);
			GameData.Instance.UpdateItemInfo("item05",-4,true);
			GameData.Instance.UpdateItemInfo("item06",-4,true);
		}
		
	}
	/// <summary>
	/// The bonus day is the index into dailyStates, and it only reaches 0 to 6 here, so the list
	/// needs at least as many entries as the current day plus one.
	/// </summary>
	public void SetDailyReward(List<AbsDaily.DailyState> dailyStates)
	{
		if(!IsCanShowDailyBonus()) return;
		dailyStates[GetDailyBonusDay()] = AbsDaily.DailyState.CanReceive;
	}

	/// <summary>
	/// Returns false once Bonusday passes 6, that is, after seven claims. It returns true when no
	/// claim date is stored. Otherwise it returns true only on a calendar date different from the
	/// last claim.
	/// </summary>
	public bool IsCanShowDailyBonus()
	{
		Debug.Log("+++  Enter IsCanShowDailyBonus");
		int day = PlayerPrefs.GetInt("Bonusday",0);
		if(day > 6) return false;
		DateTime nowTime = DateTime.Now;
		string lastTime = PlayerPrefs.GetString("datetime", "");
		if(lastTime == "")
		{
			return true;
		}
		else
		{
			// DateTime.Parse reads the string written by DateTime.ToString in
			// SetDailyBonusDayAndTime. Both use the invariant culture, so the string stays readable
			// after the device language changes.
			DateTime dateTime = DateTime.Parse(lastTime, CultureInfo.InvariantCulture);
			Debug.Log("+++ NowTime:"+nowTime.ToString()+"   LastTime:"+dateTime.ToString());
			Debug.Log("+++ NowTime.Month:"+nowTime.Month+"   LastTime.Month:"+dateTime.Month);
			Debug.Log("+++ NowTime.Day:"+nowTime.Day+"   LastTime.Day:"+dateTime.Day);
			// The whole calendar date is compared, so a claim on 3 May blocks only that 3 May.
			if(nowTime.Date == dateTime.Date)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}

	public int GetDailyBonusDay()
	{
		Debug.Log("+++  Enter GetDailyBonusDay");
		return PlayerPrefs.GetInt("Bonusday",0);
	}

	/// <summary>
	/// Call this after a claim. It stores the current time and advances Bonusday, which both blocks
	/// further claims that day and moves the next reward to the following slot.
	/// </summary>
	public void SetDailyBonusDayAndTime()
	{
		Debug.Log("+++  Enter SetDailyBonusDayAndTime");
		DateTime nowTime = DateTime.Now;
		PlayerPrefs.SetString("datetime", nowTime.ToString(CultureInfo.InvariantCulture));
		int day = PlayerPrefs.GetInt("Bonusday",0);
		day +=1;
		PlayerPrefs.SetInt("Bonusday",day);
	}

	/// <summary>
	/// Cleared when the big main-screen popup is shown. BeginFreeze sets it again 120 s later, so
	/// that popup appears at most once per 120 s.
	/// </summary>
	public bool canShowMainPop = true;
	public void StartIconIE(Adunion4Unity.IconType type)
	{
		StartCoroutine("ShowDelayIcon",type);
	}
	
	public void StopIconIE()
	{
		// Cancels an icon still waiting on its delay, so it never appears. BeginFreeze runs under
		// its own name and still resets canShowMainPop.
		StopCoroutine("ShowDelayIcon");
	}
	/// <summary>
	/// Every icon uses video "14". Some types first wait 1 s or 5 s of scaled time. The callback is
	/// set right after the icon appears, so the reward always matches the last icon shown.
	/// </summary>
	IEnumerator ShowDelayIcon(Adunion4Unity.IconType type)
	{
		Debug.Log("+++ IEnumerator ShowDelayIcon("+ type.ToString() + ") ");
		switch(type)
		{
		case Adunion4Unity.IconType.infinite_icon:
			Adunion4Unity.Instance.ShowVideoIcon("infinite_icon", "14", 50, 105, 226, 165,false);
			SetCallback(Video_Infinite);
			break;
		case Adunion4Unity.IconType.explode_icon:
			Adunion4Unity.Instance.ShowVideoIcon("explode_icon", "14", 50, 105, 226, 165,false);
			SetCallback(Video_Explode);
			break;
		case Adunion4Unity.IconType.thermal_icon:
			Adunion4Unity.Instance.ShowVideoIcon("thermal_icon", "14", 50, 105, 226, 165,false);
			SetCallback(Video_Thermal);
			break;

		case Adunion4Unity.IconType.silver_icon:
			yield return new WaitForSeconds(1f);
			Adunion4Unity.Instance.ShowVideoIcon("silver_icon", "14", 85, 13, 226, 165,false);
			SetCallback(Video_Silver);
			break;
		case Adunion4Unity.IconType.getGun_icon:
			Adunion4Unity.Instance.ShowVideoIcon("getGun_icon", "14", 70, 84, 226, 165,false);
			SetCallback(Video_GetGun);
			break;
		case Adunion4Unity.IconType.silver_icon2:
			yield return new WaitForSeconds(1f);
			Adunion4Unity.Instance.ShowVideoIcon("silver_icon2", "14", 67, 80, 180,180,true);
			SetCallback(Video_Silver);
			break;
		case Adunion4Unity.IconType.gold_icon:
			yield return new WaitForSeconds(1f);
			Adunion4Unity.Instance.ShowVideoIcon("gold_icon", "14", 85, 13, 226, 165,false);
			SetCallback(Video_Gold);
			break;
		case Adunion4Unity.IconType.randomItem_icon:
			yield return new WaitForSeconds(5f);
			Adunion4Unity.Instance.ShowVideoIcon("randomItem_icon", "14", 69, 98,118,118, false);
			SetCallback(Video_RandomItem);
			break;
		case Adunion4Unity.IconType.tribleReward_icon:
			Adunion4Unity.Instance.ShowVideoIcon("tribleReward_icon", "14",50, 50, 834, 556,false);
			SetCallback(VideoCallBackTrible);
			isShowingPop = true;
			break;
		case Adunion4Unity.IconType.bigMainScreen_icon:
			if(!canShowMainPop)
				yield break;
			canShowMainPop = false;
			StartCoroutine("BeginFreeze");
			// Without the pistol, the popup always offers it. Otherwise Range(0,100) picks gold
			// for 50 to 99 and silver for 0 to 49, so each has a one-in-two chance.
			if(!Adunion4Unity.Instance.hasPistol){
				selectGun = "WeaponInfo_19";
				Adunion4Unity.Instance.ShowVideoIcon("bigDesertEagle_icon", "14", 50, 50, 834, 537,false);
				SetCallback(Video_GetGun);
			}else{
				if(UnityEngine.Random.Range(0, 100) >= 50)
				{
					Adunion4Unity.Instance.ShowVideoIcon("bigGold_icon", "14", 50, 50, 834, 567,false);
					SetCallback(Video_Gold_Big);
				}
				else
				{
					Adunion4Unity.Instance.ShowVideoIcon("bigSilver_icon", "14", 50, 50, 834, 569,false);
					SetCallback(Video_Silver_Big);
				}
			}
			// isShowingPop is set only after this wait, so LateUpdate's touch-to-hide check starts
			// 0.5 s after the icon appears.
			yield return new WaitForSeconds(0.5f);
			isShowingPop = true;
			break;
		case Adunion4Unity.IconType.sniper1Process_icon:
			// The icon name carries the current count, for example "sniper1Process_icon2" after
			// two videos.
			Adunion4Unity.Instance.ShowVideoIcon("sniper1Process_icon"+Adunion4Unity.Instance.Sniper1Process, "14", 70, 80, 226, 165,false);
			SetCallback(Video_GetGun);
			break;
		case Adunion4Unity.IconType.sniper2Process_icon:
			Adunion4Unity.Instance.ShowVideoIcon("sniper2Process_icon"+Adunion4Unity.Instance.Sniper2Process, "14", 70, 80, 226, 165,false);
			SetCallback(Video_GetGun);
			break;
		default:
			break;
		}
	}

	IEnumerator BeginFreeze()
	{
		yield return new WaitForSeconds(120);
		Debug.Log("+++ freeze OK");
		canShowMainPop = true;
	}
}
