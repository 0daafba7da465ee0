/*
 * Shows Unity Ads and handles each outcome. A finished ad from the results view calls a PlayFab
 * CloudScript that awards premium coins and fills the earn-coins panel, while a finished retry ad
 * restarts the level through LevelManager. InitializeAdvertisement is static and must run before
 * IsReady can report an ad. When no ad is ready, the coin flow does nothing and the retry flow
 * restarts at once. Skipped or failed ads in either flow open the shared advertisementDialog with
 * a notice.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.Json;

// Reward data class
class RewardPremiumCoinData
{
    /// <summary>
    /// PlayFabSimpleJson fills these fields from the CloudScript result by name, so they must match
    /// the keys that script returns.
    /// </summary>
    public int totalStars;
    public float multiplier;
    public int premiumCoins;
}

public class AdvertisementManager : MonoBehaviour {

    /// <summary>
    /// The same dialog and label are reused by both callbacks to report a skipped or failed ad.
    /// </summary>
    public GameObject advertisementDialog;
    public Text advertisementNotice;

    
    // calls to intialize advertisements from Unity Ads
    public static void InitializeAdvertisement() {
        // The SDK is initialized only where Advertisement.isSupported is true and only once; later
        // calls fall through both checks.
        string appKey = "YOUR_UNITY_ADS_GAME_ID";
        //Check Unity Support
        if (Advertisement.isSupported) {
            //Check Initialized
            if (!Advertisement.isInitialized) {
                //Initialize Advertisement
                Advertisement.Initialize (appKey);
            }
        }
    }


    // returns the ready state for the advertisement
    public bool IsAdsReady() {
        return Advertisement.IsReady();
    }


    // Earn Coins Advertisement Event, in the Results View
    public void ShowAdvertisementEvent() {

        // With no ready ad, nothing is shown and no callback runs.
        if(Advertisement.IsReady()) {
            Advertisement.Show(new ShowOptions() {
                resultCallback = this.AdvertisementMenuCallback
            });
        }
    }


    // when failed to finish 3 stars, retry after watching an advertisement
    public void ShowRetryAdvertisementEvent() {
        // The ad is required only while RETRYCOUNTER is 0; any other value, or no ready ad,
        // retries straight away without an ad.
        if(SaveManager.SAVEDATA.RETRYCOUNTER == 0 && Advertisement.IsReady()) {
            Advertisement.Show(new ShowOptions() {
                resultCallback = this.AdvertisementRetryCallback
            });
        }
        else {
            LevelManager.INSTANCE.RetryCurrentGame();
        }
    }


    /* Callback when the event for Show is called
     */
    private void AdvertisementMenuCallback(ShowResult result) {
        // On Finished, the earn-coin button is hidden and the result panel is made visible through
        // its CanvasGroup alpha before the server is asked for the reward.
        if (result == ShowResult.Finished) {
            // Coin Results Panel deactivate/activate
            GameObject resultsPanel = GameObject.Find("GameInterfaces/OnGameInterface/ResultsPanel/ResultsPanelBody/EarnCoinsPanel");
            resultsPanel.transform.Find("EarnCoinButtonPanel").gameObject.SetActive(false);
            GameObject earnCoinsResultPanel = resultsPanel.transform.Find("EarnCoinResultPanel").gameObject;
            earnCoinsResultPanel.GetComponent<CanvasGroup>().alpha = 1;

            // The CloudScript receives the level's final star score and returns totalStars,
            // multiplier and premiumCoins; GeneratePlayStreamEvent also records the call as a
            // PlayStream event.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() {
                FunctionName = "RewardPremiumCoinsADS",
                FunctionParameter = new { starScore = LevelManager.INSTANCE.GetFinalStarScore() }, // get the star score here
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, rewardResult => {
                // A script that throws or times out answers here with no result: an error as below.
                if (rewardResult.FunctionResult == null) {
                    // A null result only marks the account offline; the panel stays visible, but
                    // its labels and the coin total are not updated.
                    PlayFabData.SERVERDATA.accountOnline = false;
                    return;
                }
                string functionResult = rewardResult.FunctionResult.ToString();
                RewardPremiumCoinData rewardData = PlayFabSimpleJson.DeserializeObject<RewardPremiumCoinData>(functionResult, null);
                earnCoinsResultPanel.transform.Find("ScoreStarLabel").GetComponent<Text>().text = rewardData.totalStars.ToString();
                earnCoinsResultPanel.transform.Find("MultiplierLabel").GetComponent<Text>().text = rewardData.multiplier.ToString();
                earnCoinsResultPanel.transform.Find("FinalCoinsLabel").GetComponent<Text>().text = rewardData.premiumCoins.ToString();
                earnCoinsResultPanel.GetComponent<Animator>().Play("PremiumCoinResultAnimation");
                // The local premium coin total grows by the awarded amount, the same value shown
                // in FinalCoinsLabel.
                PlayFabData.SERVERDATA.premiumCoins += rewardData.premiumCoins;
            }, rewardError => {
                // An API error likewise marks the account offline and grants no coins.
                PlayFabData.SERVERDATA.accountOnline = false;
            });
        }
        else if (result == ShowResult.Skipped) {
            // Skipped and failed ads grant nothing; they only open the dialog with a notice, and
            // the earn-coins panel is left as it was.
            this.advertisementDialog.SetActive(true);
            this.advertisementNotice.text = "Advertisement Skipped\n<size=26>PLEASE TRY AGAIN</size>";
        }
        else if (result == ShowResult.Failed) {
            this.advertisementDialog.SetActive(true);
            this.advertisementNotice.text = "Advertisement Failed\n<size=26>PLEASE TRY AGAIN</size>";
        }
    }


    /* Callback when the event for Show is called
     */
    private void AdvertisementRetryCallback(ShowResult result) {
        // Only a fully watched ad restarts the level; skipping or failing just opens the dialog.
        if (result == ShowResult.Finished) {
            LevelManager.INSTANCE.RetryCurrentGame();
        }
        else if (result == ShowResult.Skipped) {
            this.advertisementDialog.SetActive(true);
            this.advertisementNotice.text = "Advertisement Skipped\n<size=26>PLEASE TRY AGAIN</size>";
        }
        else if (result == ShowResult.Failed) {
            this.advertisementDialog.SetActive(true);
            this.advertisementNotice.text = "Advertisement Failed\n<size=26>PLEASE TRY AGAIN</size>";
        }
    }
}
