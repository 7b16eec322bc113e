// Stand-ins for the plug-ins that can't be had here: Unity Ads, the Android plug-ins (AdMob, in-app
// billing, Play Games, native dialogs), the analytics plug-in and EasyJSON. None of them reaches a
// service: ads, dialogs, leaderboards and analytics print what they would do, Play Games answers that
// sign-in is required, and billing answers unpaid.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool initialised;
        /// <summary>
        /// Fixed at true here whatever the platform; in Unity Ads the answer depends on the
        /// platform.
        /// </summary>
        public static bool isSupported => true;

        public static void Initialize(string gameId, bool testMode)
        {
            initialised = true;
            Debug.Log("Unity Ads: set up for " + gameId);
        }

        public static bool IsReady() => initialised;

        /// <summary>The ad plays to its end, unless the ADS_RESULT setting names another result (Skipped, Failed).</summary>
        public static void Show(ShowOptions options)
        {
            Debug.Log("Unity Ads: ad shown");
            // The callback runs before Show returns; in Unity Ads it is called once the ad has
            // closed.
            options.resultCallback(Enum.TryParse(Environment.GetEnvironmentVariable("ADS_RESULT"), out ShowResult result) ? result : ShowResult.Finished);
        }
    }

    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }
}

namespace EasyJSON
{
    public static class Serializer
    {
        public static T Deserialize<T>(WWW www) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(www.text);
    }
}

public abstract class SA_Singleton<T> where T : class, new()
{
    static T single;
    public static T instance => single ??= new T();
    public static T Instance => instance;
}

public enum GADBannerSize { SMART_BANNER }

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
    public void Init(string bannerUnitId) => Debug.Log("AdMob: set up for " + bannerUnitId);

    public void CreateAdBanner(TextAnchor anchor, GADBannerSize size) => Debug.Log($"AdMob: {size} banner at {anchor}");

    public void SetInterstisialsUnitID(string unitId) => Debug.Log("AdMob: interstitial unit " + unitId);
    public void LoadInterstitialAd() => Debug.Log("AdMob: interstitial loaded");
    public void ShowInterstitialAd() => Debug.Log("AdMob: interstitial shown");
}

public class BillingPurchase
{
    public string SKU;
}

public class BillingResult
{
    public int response;
    public string message;
    public BillingPurchase purchase;
    public bool isSuccess => response == 0;

    public BillingResult(int response, string message, string sku = null)
    {
        this.response = response;
        this.message = message;
        purchase = new BillingPurchase { SKU = sku };
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionProductPurchased, ActionBillingSetupFinished, ActionRetrieveProducsFinished;

    /// <summary>Only a test's own call sets this; no run, start or setting does, so the store answers unpaid.</summary>
    public static bool answerPaid;

    public void AddProduct(string sku) { }
    public void LoadStore() => ActionBillingSetupFinished?.Invoke(new BillingResult(0, "Billing set up"));
    public void retrieveProducDetails() => ActionRetrieveProducsFinished?.Invoke(new BillingResult(0, "Products retrieved"));

    public void Purchase(string sku) => ActionProductPurchased?.Invoke(answerPaid
        ? new BillingResult(0, "Purchased", sku)
        : new BillingResult(1, "Not paid", sku));
}

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log($"Dialog: {title}: {message}");
        return new AndroidMessage();
    }
}

public enum ConnectionResultCode { SUCCESS, SIGN_IN_REQUIRED }

public class GooglePlayConnectionResult
{
    public ConnectionResultCode code;
    public bool IsSuccess => code == ConnectionResultCode.SUCCESS;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public void Connect() => ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { code = ConnectionResultCode.SIGN_IN_REQUIRED });
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public void SubmitScoreById(string leaderboardId, long score) => Debug.Log($"Play Games: submit {score} to {leaderboardId}");
    public void ShowLeaderBoardById(string leaderboardId) => Debug.Log("Play Games: show leaderboard " + leaderboardId);
}

public class AnalyticsTracker
{
    public void sendEventHit(string category, string action, string label, int value) => Debug.Log($"Analytics: {category} / {action}");
}

public static class Analytics
{
    public static readonly AnalyticsTracker gua = new AnalyticsTracker();
}
