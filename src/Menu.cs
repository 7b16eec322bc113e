/*
 * Drives the main menu through shared PlayerPrefs keys: coins, unlock flags, sound, music, control
 * type, vehicle and the rate reward. Start sets up the ad, billing and Play Games services, shows
 * saved settings and starts a coroutine that downloads a JSON list of promo entries. Coins can be
 * earned from a finished rewarded ad or the rate button, then spent to unlock content. With too
 * few coins, a store purchase starts instead. The purchase callbacks are static and only write
 * PlayerPrefs. Update calls UnlocksInit every frame, so those writes show up on the lock and
 * unlock buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using EasyJSON;

public class Menu : MonoBehaviour
{
    public Toggle soundButton;
    public Toggle musicButton;
    public GameObject controlTypeLabel;
    public Text coinText;
    public Button lockButton;
    public Button snowButton;
    public Button lockButton_muscle;

    public Button muscleButton;

    public Text resultCode;

    public Button rateRewarded;
    
    public string thisgame;
    /// <summary>
    /// wwwReklam holds the downloaded promo list, and randomAd is the index of the entry shown.
    /// AcceptJsonAd reads both later. isReady and showOwnAd are only set once an image has loaded.
    /// </summary>
    Reklam wwwReklam;
    bool isReady = false;
    bool showOwnAd = false;
    int randomAd;
    public Image adImage;
    /// <summary>
    /// The toggles and label keep their scene defaults unless a saved value says otherwise. A
    /// missing key counts as enabled, and the control type defaults to 1.
    /// </summary>
    void Start () {
        
        IAP_Init();
        AdMob_Init();
        CoinsInit();
        UnlocksInit();
        GPGS_Connect();
        StartCoroutine("JsonInit");
        UnityAdsInit();
        RateRewardedBtn_Init();

       
        if (PlayerPrefs.GetInt("sound_enabled", 1) != 1) {
            soundButton.isOn = false;
        }

        if (PlayerPrefs.GetInt("music_enabled", 1) != 1) {
            musicButton.isOn = false;
        }

        if (PlayerPrefs.GetInt("control_type", 1) == 2) {
            controlTypeLabel.GetComponent<Text>().text = "TILT";
        }

     
    }




    
    public void SelectVehicle(int veh)
    {
        PlayerPrefs.SetInt("vehicle", veh);
    
    }
    

    private void UnityAdsInit()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }
        else
        {
            Debug.Log("Platform not supported");
        }
    }
    public void ShowRewardedAd()
    {
        if (Advertisement.IsReady())
        {
            // Coins are granted only when the ad plays to the end, at 250 per view. A skipped or
            // failed ad leaves the balance unchanged.
            Advertisement.Show(new ShowOptions { resultCallback = result =>
            {
                if (result != ShowResult.Finished) return;
                PlayerPrefs.SetInt("Coin", (PlayerPrefs.GetInt("Coin") + 250));
                coinText.text = PlayerPrefs.GetInt("Coin").ToString("n0");
            } });
            Analytics.gua.sendEventHit("Menu", "Unity Ads Rewarded showed", null, -1);
        }
        else
        {
            Analytics.gua.sendEventHit("Menu", "Unity Ads Rewarded not ready", null, -1);
        }
    }
    /// <summary>
    /// On the first run the key is created as 0, and the button keeps whatever interactable state
    /// the scene gave it. On later runs the button is enabled only while the reward is unclaimed.
    /// </summary>
    private void RateRewardedBtn_Init()
    {
        if (!PlayerPrefs.HasKey("RateRewarded"))
        {
            PlayerPrefs.SetInt("RateRewarded", 0);
        }
        else if(PlayerPrefs.GetInt("RateRewarded") == 0)
        {
            rateRewarded.interactable = true;
        }
        else
        {
            rateRewarded.interactable = false;
        }
    }
    /// <summary>
    /// This grants 2000 coins and stores 1 under RateRewarded. It then disables the button, so
    /// RateRewardedBtn_Init keeps it disabled in later sessions.
    /// </summary>
    public void Rate_Rewarded()
    {
        Application.OpenURL("market://details?id=com.Landalor.racingincar");
        Analytics.gua.sendEventHit("Menu", "Rate Game Rewarded", null, -1);

        PlayerPrefs.SetInt("Coin", (PlayerPrefs.GetInt("Coin") + 2000));
        coinText.text = PlayerPrefs.GetInt("Coin").ToString("n0");
        PlayerPrefs.SetInt("RateRewarded", 1);
        rateRewarded.interactable = false;
    }
    /// <summary>
    /// The handler is attached before Connect is called, so the connection result can reach it.
    /// </summary>
    private void GPGS_Connect()
    {
        GooglePlayConnection.ActionConnectionResultReceived +=
            ActionConnectionResultReceived;
        GooglePlayConnection.Instance.Connect();
    }

    /// <summary>
    /// The connection event is static, so the handler is detached here to stop it running on a
    /// destroyed menu.
    /// </summary>
    private void OnDestroy()
    {
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
    }

    private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.IsSuccess)
        {
            Debug.Log("Connected!");
            resultCode.text = result.code.ToString();
           
        }
        else
        {
            Debug.Log("Cnnection failed with code: " + result.code.ToString());
           
            resultCode.text = result.code.ToString();
        }
    }

    /// <summary>
    /// UnlocksInit runs every frame so a flag written by a purchase callback updates the buttons
    /// without reopening the menu.
    /// </summary>
    private void Update()
    {
        UnlocksInit();
    }
    void AdMob_Init()
    {
        AndroidAdMobController.instance.Init("YOUR_ADMOB_BANNER_UNIT_ID");
        AndroidAdMobController.instance.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER); 
        
        
    }
    void IAP_Init()
    {
        AndroidInAppPurchaseManager.instance.AddProduct("unlock_snowyday");
        // Removing the handler before adding it stops it from being attached twice if the menu
        // scene loads again. The event is static and outlives this object.
        AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.Instance.LoadStore();
    }
     /// <summary>
     /// Each known SKU sets its own PlayerPrefs flag to 1. The buttons change on the next
     /// UnlocksInit call from Update.
     /// </summary>
     static void OnProductPurchased(BillingResult result) {
        if (result.isSuccess)
        {
            if (result.purchase.SKU == "unlock_snowyday")
            {
                PlayerPrefs.SetInt("SnowyDay", 1);
                Analytics.gua.sendEventHit("Menu", "Snowday Unlocked", null, -1);
            }
            if (result.purchase.SKU == "unlock_musclecar")
            {
                PlayerPrefs.SetInt("MuscleCar", 1);
                Analytics.gua.sendEventHit("Menu", "MuscleCar Unlocked", null, -1);
            }

        }
        else {
            AndroidMessage.Create("Product Purchase Failed", result.response.ToString() + " " + result.message);
        }


        

      

        

        Debug.Log("Purchased Responce: " + result.response.ToString() + " " + result.message);
    }

     /// <summary>
     /// This handler detaches itself on its first call. Product details are requested only when
     /// billing setup succeeds.
     /// </summary>
     static void OnBillingConnected(BillingResult result) {
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
        if (result.isSuccess) {
            AndroidInAppPurchaseManager.instance.retrieveProducDetails();
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
        }
        Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
    }

    static void OnRetriveProductsFinised(BillingResult result) {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;

        Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
    }
    /// <summary>
    /// Both branches show the same text. The first branch also creates the Coin key with 0, so
    /// later reads and sums start from zero.
    /// </summary>
    void CoinsInit()
    {
        if (!PlayerPrefs.HasKey("Coin"))
        {
            PlayerPrefs.SetInt("Coin", 0);
            coinText.text = "You have: " + PlayerPrefs.GetInt("Coin").ToString();
        }
        else
        {
            coinText.text = "You have: " + PlayerPrefs.GetInt("Coin").ToString();
         
        }
    }

    /// <summary>
    /// Each item has three cases. A missing key is created as 0 and the item stays locked, a value
    /// of 1 unlocks it, and any other value keeps it locked.
    /// </summary>
    void UnlocksInit()
    {
        if (!PlayerPrefs.HasKey("SnowyDay"))
        {
            PlayerPrefs.SetInt("SnowyDay", 0);
            lockButton.gameObject.SetActive(true);
            snowButton.interactable = false;
        }else if(PlayerPrefs.GetInt("SnowyDay") == 1)
        {
            lockButton.gameObject.SetActive(false);
            snowButton.interactable = true;
        }
        else if(PlayerPrefs.GetInt("SnowyDay") != 1)
        {
            lockButton.gameObject.SetActive(true);
            snowButton.interactable = false;
        }



        if (!PlayerPrefs.HasKey("MuscleCar"))
        {
            PlayerPrefs.SetInt("MuscleCar",0);
            lockButton_muscle.gameObject.SetActive(true);
            muscleButton.interactable = false;
        }else if(PlayerPrefs.GetInt("MuscleCar") == 1)
        {
            lockButton_muscle.gameObject.SetActive(false);
            muscleButton.interactable = true;
        }else if (PlayerPrefs.GetInt("MuscleCar") != 1)
        {
            lockButton_muscle.gameObject.SetActive(true);
            muscleButton.interactable = false;
        }





    }
    /// <summary>
    /// With 5000 coins or more, 5000 are deducted and the item is unlocked at once, so 7200 becomes
    /// 2200. Below 5000, the store purchase starts instead and the coins are not touched.
    /// </summary>
    public void UnlockSnowyDay()
    {
       

        //İN APP PURCHASE SATIN ALACAK
        if (PlayerPrefs.GetInt("Coin") < 5000)
        {
            AndroidInAppPurchaseManager.instance.Purchase("unlock_snowyday");
        }
        else
        {
            //Coin kadar düş
            PlayerPrefs.SetInt("Coin", (PlayerPrefs.GetInt("Coin") - 5000));
            coinText.text = PlayerPrefs.GetInt("Coin").ToString("n0");
            lockButton.gameObject.SetActive(false);
            PlayerPrefs.SetInt("SnowyDay", 1);
            snowButton.interactable = true;
            Analytics.gua.sendEventHit("Menu", "Snowday Unlocked", null, -1);
        }
    }
    /// <summary>
    /// Follows the same 5000-coin rule as UnlockSnowyDay, using the muscle car flag, buttons and
    /// SKU.
    /// </summary>
    public void UnlockMuscleCar()
    {
        //İN APP PURCHASE SATIN ALACAK
        if(PlayerPrefs.GetInt("Coin") < 5000)
        {
            AndroidInAppPurchaseManager.instance.Purchase("unlock_musclecar");
        }
        else
        {
            //Coin kadar düş
            PlayerPrefs.SetInt("Coin", (PlayerPrefs.GetInt("Coin") - 5000));
            coinText.text = PlayerPrefs.GetInt("Coin").ToString("n0");
            lockButton_muscle.gameObject.SetActive(false);
            PlayerPrefs.SetInt("MuscleCar", 1);
            muscleButton.interactable = true;
            Analytics.gua.sendEventHit("Menu", "MuscleCar Unlocked", null, -1);
        }
        
    }

    /// <summary>
    /// The toggle's current state is stored as 1 or 0, and Save writes it to disk straight away.
    /// </summary>
    public void SoundToggleButtonEvent() {

        if (soundButton.isOn) {
            PlayerPrefs.SetInt("sound_enabled", 1);
        }
        else {
            PlayerPrefs.SetInt("sound_enabled", 0);
        }

        PlayerPrefs.Save();
    }
    public void MusicToggleButtonEvent() {

        if (musicButton.isOn) {
            PlayerPrefs.SetInt("music_enabled", 1);
        }
        else {
            PlayerPrefs.SetInt("music_enabled", 0);
        }

        PlayerPrefs.Save();
    }


    /// <summary>
    /// The stored type switches between 1 (BUTTONS) and 2 (TILT). A stored value other than 1 or 2
    /// is left as it is.
    /// </summary>
    public void ControlTypeButtonEvent(Text label) {
        if (PlayerPrefs.GetInt("control_type", 1) == 1) {
            PlayerPrefs.SetInt("control_type", 2);
            label.text = "TILT";
        }
        else if (PlayerPrefs.GetInt("control_type", 1) == 2) {
            PlayerPrefs.SetInt("control_type", 1);
            label.text = "BUTTONS";
        }
    }


    /// <summary>
    /// The vehicle choice is stored before scene 1 loads, so it is already saved when that scene
    /// starts.
    /// </summary>
    public void SelectVehicleButtonEvent(int vehicle_id) {
        PlayerPrefs.SetInt("vehicle", vehicle_id);
        Application.LoadLevel(1);
    }


    public void PlayGame(int level) {
        Application.LoadLevel(level);
    }





    public void OpenLeaderboards() {
        GooglePlayManager.Instance.ShowLeaderBoardById("YOUR_LEADERBOARD_ID");
    }

    public void RateGame() {
        Application.OpenURL("market://details?id=com.Landalor.racingincar");
        Analytics.gua.sendEventHit("Menu", "Rate Game", null, -1);
    }

    public void ExitButtonEvent() {
        Application.Quit();
    }
    /// <summary>
    /// Downloads the promo list, loads one entry's image into adImage, and shows it only if the
    /// list's invisibleIn value differs from thisgame. If deserializing gives null, the coroutine
    /// stops and nothing is shown.
    /// </summary>
    IEnumerator JsonInit()
    {
        WWW www = new WWW("http://www.promo-ads.example/LandscapeAndroid.json");
        yield return www;
        wwwReklam = Serializer.Deserialize<Reklam>(www);
        if (wwwReklam == null) yield break;
        Texture2D texture;
        // An ad image is loaded only on the very first run, when the key is missing, or while
        // AtTheBegin is 1. When AtTheBegin is 0, isReady stays false and no image appears.
        if (!PlayerPrefs.HasKey("AtTheBegin"))
        {

            PlayerPrefs.SetInt("AtTheBegin", 1);
            // The first time a list's playerprefs key is seen, entry 0 is shown and the key is
            // saved. After that, a random entry is picked.
            if (!PlayerPrefs.HasKey(wwwReklam.playerprefs))
            {
               PlayerPrefs.SetInt(wwwReklam.playerprefs, 1);
                WWW adimg = new WWW(wwwReklam.reklamlar[0].image);
                yield return adimg;

                isReady = true;
                showOwnAd = true;
                texture = adimg.texture;
                    Rect rec = new Rect(0, 0, texture.width, texture.height);
                    // The sprite's pivot is its bottom-left corner, and it uses 0.01 pixels per
                    // unit.
                    Sprite.Create(texture, rec, new Vector2(0, 0), 1);
                adImage.sprite = Sprite.Create(texture, rec, new Vector2(0, 0), 0.01f);

            }
            else
            {
                // Random.Range with ints excludes the upper bound, so a list of 3 gives an index
                // of 0, 1 or 2.
                randomAd = Random.Range(0, wwwReklam.quantity);
                WWW adimg = new WWW(wwwReklam.reklamlar[randomAd].image);
                yield return adimg;

                isReady = true;
                showOwnAd = true;
                texture = adimg.texture;
                    Rect rec = new Rect(0, 0, texture.width, texture.height);
                    Sprite.Create(texture, rec, new Vector2(0, 0), 1);
                adImage.sprite = Sprite.Create(texture, rec, new Vector2(0, 0), 0.01f);

            }

            // Resetting to 0 stops the next menu load from loading an image until AtTheBegin is
            // set back to 1.
            PlayerPrefs.SetInt("AtTheBegin", 0);
        }
        else if (PlayerPrefs.GetInt("AtTheBegin") == 1)
        {
            // Follows the same choice as the first-run branch: entry 0 for a list key not seen
            // before, otherwise a random entry.
            if (!PlayerPrefs.HasKey(wwwReklam.playerprefs))
            {
              
                PlayerPrefs.SetInt(wwwReklam.playerprefs, 1);
                WWW adimg = new WWW(wwwReklam.reklamlar[0].image);
                yield return adimg;

                isReady = true;
                showOwnAd = true;
                texture = adimg.texture;
                    Rect rec = new Rect(0, 0, texture.width, texture.height);
                    Sprite.Create(texture, rec, new Vector2(0, 0), 1);
                     adImage.sprite = Sprite.Create(texture, rec, new Vector2(0, 0), 0.01f);

            }
            else
            {
                randomAd = Random.Range(0, wwwReklam.quantity);
                WWW adimg = new WWW(wwwReklam.reklamlar[randomAd].image);
                yield return adimg;

                isReady = true;
                showOwnAd = true;
                texture = adimg.texture;
                    Rect rec = new Rect(0, 0, texture.width, texture.height);
                    Sprite.Create(texture, rec, new Vector2(0, 0), 1);
                        adImage.sprite = Sprite.Create(texture, rec, new Vector2(0, 0), 0.01f);

            }

            PlayerPrefs.SetInt("AtTheBegin", 0);

        }
        

        

        if (isReady == true && wwwReklam.invisibleIn != thisgame && showOwnAd == true)
        {

                adImage.gameObject.SetActive(true);
        }



    }
    /// <summary>
    /// This opens the link of the same entry whose image was shown, using randomAd, then hides the
    /// image and records the click.
    /// </summary>
    public void AcceptJsonAd()
    {
        Application.OpenURL(wwwReklam.reklamlar[randomAd].link);
        adImage.gameObject.SetActive(false);
        Analytics.gua.sendEventHit("Json Clicks", wwwReklam.reklamlar[randomAd].link, null, -1);
    }
    public void RejectJsonAd()
    {
        adImage.gameObject.SetActive(false);
        Analytics.gua.sendEventHit("Json Clicks", "Rejected", null, -1);
    }
    /// <summary>
    /// These handlers set AtTheBegin to 1, which lets a later JsonInit run load an image.
    /// </summary>
    void OnApplicationPause()
    {
            PlayerPrefs.SetInt("AtTheBegin", 1);
    }
    void OnApplicationQuit()
    {
            PlayerPrefs.SetInt("AtTheBegin", 1);
    }
    /// <summary>
    /// On resume, when pause is false, AtTheBegin goes back to 0.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            PlayerPrefs.SetInt("AtTheBegin", 0);
        }
    }
    /// <summary>
    /// Deserialized from the downloaded JSON. invisibleIn is compared with thisgame, playerprefs
    /// names a PlayerPrefs key, and reklamlar lists the entries.
    /// </summary>
    public class Reklam
    {
        public string invisibleIn;
        public string playerprefs;
        public List<Content> reklamlar = new List<Content>();

        /// <summary>
        /// quantity is taken from the list count, so it always matches the entries and is the upper
        /// bound for the random pick.
        /// </summary>
        public int quantity
        {
            get
            {
                return reklamlar.Count;
            }
        }

    }
    /// <summary>
    /// image is the URL downloaded for the sprite, and link is the URL opened by AcceptJsonAd.
    /// </summary>
    public class Content
    {
        public string image;
        public string link;
    }
}
