/*
 * Bridges the game to native Android ad and payment classes through static AndroidJavaClass calls.
 * Load reads the two Java class names from a streaming-assets file, then Init resolves those
 * classes and the current activity, initializes both and creates the GameObjects whose names are
 * handed to the native side for ad-video and payment results. Most ad calls use the ad class and
 * activity without a null check, so they need Load to have finished first. A shown flag gates
 * touch hit testing of the video icon, and the gun and money helpers choose which icon to show.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;
using System;
using System.Collections.Generic;

public class Adunion4Unity : MonoBehaviour {

    public enum IconType {
        infinite_icon,
        explode_icon,
        thermal_icon,
        silver_icon,
        getGun_icon,
        silver_icon2,
        gold_icon,
        randomItem_icon,
        tribleReward_icon,
        bigMainScreen_icon,
        sniper1Process_icon,
        sniper2Process_icon,
    }

    #region Private Variable

    private static Adunion4Unity mInstance;

    /// <summary>
    /// Set by ILoad from the first underscore-separated field of the loaded file; empty until then.
    /// </summary>
    private string AndroidAdClassName = string.Empty;
    private readonly string UnityPlayerName = "com.unity3d.player.UnityPlayer";
    private string AndroidPayClassName = string.Empty;

    private AndroidJavaClass mAndroidAdClass = null;
    private AndroidJavaClass mAndroidPayClass = null;

    private AndroidJavaObject mAndroidGameObj = null;
    private AndroidJavaObject mActivity = null;

    /// <summary>
    /// True between ShowVideoIcon and HiddenVideoIcon; while false, CheckInVideoIconArea returns
    /// false without calling native code.
    /// </summary>
    private bool isShowVideoIcon = false;


    public bool hasPistol;
    public bool hasSniper1;
    public bool hasSniper2;
    public int Sniper1Process;
    public int Sniper2Process;

    /// <summary>
    /// Set by Load as soon as the coroutine starts, not when Init finishes, so it only prevents a
    /// second load.
    /// </summary>
    public bool isInit = false;
    #endregion

    #region Public Properties
    /// <summary>
    /// Creates a persistent GameObject with this component on first access; it does not start Load.
    /// </summary>
    public static  Adunion4Unity Instance{
		get{
			if (mInstance == null) {
				GameObject GameObj = new GameObject("Adunion4Unity");
				mInstance = GameObj.AddComponent<Adunion4Unity> ();
				DontDestroyOnLoad (GameObj);
			}
			return mInstance;
		}
	}
    #endregion


    private void Init()
    {
        if (mAndroidAdClass == null)
            mAndroidAdClass = new AndroidJavaClass(AndroidAdClassName);

        if (mAndroidPayClass == null)
            mAndroidPayClass = new AndroidJavaClass(AndroidPayClassName);


        if (mActivity == null)
        {
            // UnityPlayer.currentActivity is the running Android activity, passed to the native
            // init and ad calls.
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass(UnityPlayerName))
            { 
                mActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        if (mAndroidAdClass != null && mActivity != null)
            mAndroidAdClass.CallStatic("init", mActivity);

        if (mAndroidPayClass != null && mActivity != null)
            mAndroidPayClass.CallStatic("onCreate", mActivity);

        GameObject objVedio = new GameObject();
        objVedio.name = "AdVedioCallBack";
        // The name given to setHandleName and the GameObject's name both come from objVedio.name,
        // so they stay equal.
        this.SetHandleName(objVedio.name);
        objVedio.AddComponent<AdVedioCallBack>();

        GameObject obj = new GameObject();
        obj.name = "PayCallback";

        if (mAndroidPayClass != null)
            mAndroidPayClass.CallStatic("setHandleName", obj.name); //初始化支付回调



        obj.AddComponent<AdPayCallback>();
    }

    private void SetHandleName(string name)
    {
        mAndroidAdClass.CallStatic("setHandleName", mActivity, name);
    }

    #region interface


    public void ShowBanner(string position){
        // NoAds is set to 1 by AdPayCallback.CheckADFree after the remove-ads purchase; banners
        // and full-screen ads check it, video ads do not.
        if (PlayerPrefs.GetInt ("NoAds", 0) == 0) {
            Debug.Log ("+++ ShowBanner: " + position);
        }
    }

	public void CloseBanner(){
		Debug.Log ("+++ CloseBanner: ");
	}
	
	public void ShowFullScreenAd(string type){

        if (PlayerPrefs.GetInt ("NoAds", 0) == 0) {
			Debug.Log ("+++ ShowFullScreenAd: " + type);
			mAndroidAdClass.CallStatic("showFullAd", mActivity, type);
		}
		
	}
	
	//播放视频的 id
	public void ShowVideoAd(string type){

		Debug.Log ("+++ ShowVideoAd: " + type);
		mAndroidAdClass.CallStatic("showVideo",mActivity, type);
		
	}

	public void MoreGame(){
		Debug.Log ("+++ MoreGame: ");
	}
	
	public void ExitGame(){
        if (mAndroidAdClass != null)
        {
            Debug.Log("+++ ExitGame: ");
            mAndroidAdClass.CallStatic("showExitDialog", mActivity, "Are you sure exit game?");
        }
	}
	
	public void Toast(string msg){
		Debug.Log ("+++ Show Toast:" + msg);
		mAndroidAdClass.CallStatic ("showAlertDialog", msg);
    }
	
	//支付申请	
	public void Pay(int payid,string payStr){
		if (mAndroidPayClass != null) {
			
			Debug.Log ("+++ pay id: " + payid);
			Debug.Log ("+++ pay Str: " + payStr);
			mAndroidPayClass.CallStatic ("doCharge", payid, payStr);
		}
    }
	
    #endregion


    #region 视频图标
	public void ShowVideoIcon(string imgName,string position,int x,int y,int w,int h,bool animation){  
		Debug.Log ("+++ ShowVideoIcon(): " + imgName);
		isShowVideoIcon = true;
        mAndroidAdClass.CallStatic("showVideoIcon",imgName,position,x,y,w,h,animation);
    }
	
	public void HiddenVideoIcon(){
		Debug.Log ("+++ HiddenVideoIcon()");
        AdVedioCallBack.Instance.StopIconIE();
        isShowVideoIcon = false;
        mAndroidAdClass.CallStatic("hiddenVideoIcon");
    }
	
	public bool CheckInVideoIconArea(){
        if (!isShowVideoIcon)
            return false;
		
		// Only a touch in its Began phase is tested, so a held finger counts once; the native
		// class decides whether the point hits the icon.
		if (Input.touchCount > 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				float x = Input.GetTouch(0).position.x;
				float y = Input.GetTouch(0).position.y;
				
				bool flag = mAndroidAdClass.CallStatic<bool>("checkVideoIconClick",x,y);
				Debug.Log ("+++ CheckInVideoIconArea : x: " + x + " y: " + y + "flag: " + flag);
				return flag;
			}
		}	
		return false;	
	}
	 
	/// <summary>
	/// Hides any current icon first, which also stops AdVedioCallBack's icon coroutine, then starts
	/// one for the given type.
	/// </summary>
	public void ShowVideoIcon(IconType type){
		HiddenVideoIcon ();
        AdVedioCallBack.Instance.StartIconIE(type);
	}
	
	/// <summary>
	/// gunType 3 with select 1 is the pistol, gunType 1 with select 1 or 2 the two snipers; an
	/// owned weapon or any other pair hides the icon. E.g. (1, 2) with hasSniper2 false sets
	/// selectGun to WeaponInfo_20 and shows sniper2Process_icon.
	/// </summary>
	public void ShowGunIcon(int gunType,int select){
		if(gunType == 3 && select == 1){
            if(hasPistol){
               HiddenVideoIcon();
               return;
            }
			AdVedioCallBack.Instance.selectGun = "WeaponInfo_19";
			ShowVideoIcon(IconType.getGun_icon);
		}else if(gunType == 1 && select == 1){
            if(hasSniper1)
            {
                HiddenVideoIcon();
                return;
            }
			AdVedioCallBack.Instance.selectGun ="WeaponInfo_02";
			ShowVideoIcon(IconType.sniper1Process_icon);
		}
		else if(gunType == 1 && select == 2){
            if(hasSniper2)
            {
                HiddenVideoIcon();
                return;
            }
			AdVedioCallBack.Instance.selectGun = "WeaponInfo_20";
			ShowVideoIcon(IconType.sniper2Process_icon);
		}
		else{
			HiddenVideoIcon();
		}
	}
	
	/// <summary>
	/// item01 maps to silver_icon2 and item02 to gold_icon; any other string hides the icon.
	/// </summary>
	public void ShowMoneyIcon(string type){
		if(type.Equals("item01")){
			ShowVideoIcon(IconType.silver_icon2);
		}else if(type.Equals("item02")){
			ShowVideoIcon(IconType.gold_icon);
		}else{
			HiddenVideoIcon();
		}
	}
	#endregion

	public void Load(){

		if (!isInit) {
			StartCoroutine (ILoad (Application.streamingAssetsPath + "/0.dat"));
			isInit = true;
		}

    }

	/// <summary>
	/// WWW reads the file by URL, which also works where streamingAssetsPath points inside the
	/// Android package.
	/// </summary>
	private IEnumerator ILoad(string path){
		WWW www = new WWW (path);
		yield return www;
		string str = www.text;
		www.Dispose();
		Debug.Log ("+++--- name: " + str);
		// Field 0 of the '_'-split text names the ad class and field 1 the pay class; later fields
		// are ignored.
		string[] dataNames = str.Split('_');
		AndroidAdClassName = dataNames [0];

		AndroidPayClassName = dataNames [1];

		// Runs only after both names are set, since Init builds the AndroidJavaClass objects from
		// them.
		Init ();
    }
}
