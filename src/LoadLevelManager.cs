/*
 * Shows a loading screen and loads a scene asynchronously behind a percentage bar. When
 * gameInitialLoading is set, Awake initialises ads and loads the menu scene. The coroutine then
 * loads the save file and waits for the PlayFab login before the scene, and each of these two
 * steps adds 10 to the bar. The rest of the 100 follows Unity's scene progress, which holds at 0.9
 * until activation is allowed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
public class LoadLevelManager : MonoBehaviour {
    public GameObject loadingCanvas;
    public GameObject loadingBar;
    public GameObject loadingAnimation;
    public Text loadingText;
    public Text loadingDescription;
    public bool gameInitialLoading;
    private string[] loadingDescriptions = new string[] {"Gearing Up Hammers and Assembling the Blocks Army...", "Stacking Up Blocks and Powering the Hammers...", "Arranging Formations of Blocks and Hammers for Battle..."};
    private void Awake() {
        if (gameInitialLoading) {
            AdvertisementManager.InitializeAdvertisement();
            LoadLevel("GameMenuScene");
        }
    }
    public void LoadLevel(string sceneName) {
        loadingCanvas.SetActive(true);
        loadingText.text = "LOADING - 0%";
        loadingDescription.text = "Waking Up the Blocks and Hammers...";
        StartCoroutine(LoadAsyncLevel(sceneName));
    }
    private IEnumerator LoadAsyncLevel(string sceneName) {
        // Starting share of the bar: 20 after both initial steps, 0 otherwise.
        float finalLoadingValue = 0.0f;
        yield return new WaitForSeconds(gameInitialLoading ? 2f : 1f);
        if (gameInitialLoading) {
            loadingDescription.text = "Reading the World Master Record...";
            SaveManager.INSTANCE.LoadGameFile();
            finalLoadingValue += 10f;
            UpdateLoadingUI(finalLoadingValue);
            yield return new WaitForSeconds(1f);
        }
        if (gameInitialLoading) {
            loadingDescription.text = "Fetching valuable HammerBlocks Treasures...";
            new PlayFabData();
            PLAYFABManager.PlayfabLoginAndroid();
            // Polls every half second; loading does not go on until the login request reports
            // done.
            while (!PLAYFABManager.IsAndroidLoginRequestDone()) {
                yield return new WaitForSeconds(0.5f);
            }
            finalLoadingValue += 10f;
            UpdateLoadingUI(finalLoadingValue);
            yield return new WaitForSeconds(1f);
        }
        if (sceneName == "GameMenuScene") {
            loadingDescription.text = "Preparing the World of HammerBlocks...";
        } else {
            // Seeds with the current second, 0 to 59, before picking one of the three
            // descriptions.
            Random.InitState(DateTime.Now.Second);
            var randomIndex = Random.Range(0, loadingDescriptions.Length);
            loadingDescription.text = loadingDescriptions[randomIndex];
        }
        var operation = SceneManager.LoadSceneAsync(sceneName);
        operation.allowSceneActivation = false;
        while (!operation.isDone) {
            // With activation held, progress stops at 0.9, and dividing by 0.9 maps that to 1.
            // With 20 already done, a progress of 0.45 gives 20 + 0.5 * 80 = 60%.
            var sceneLoadingProgress = Mathf.Clamp01(operation.progress / 0.9f);
            var totalLoadingProgress = finalLoadingValue + (sceneLoadingProgress * (100f - finalLoadingValue));
            UpdateLoadingUI(totalLoadingProgress);
            // Once progress reaches 0.9 the bar reads 100%, and activation is allowed 1.5 seconds
            // later.
            if (operation.progress >= 0.9f) {
                yield return new WaitForSeconds(1.5f);
                operation.allowSceneActivation = true;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Moves the bar by its own width times the fraction, and moves the animation from x = 50 at 0%
    /// to x = 730 at 100%.
    /// </summary>
    private void UpdateLoadingUI(float finalLoadingValue) {
        var normalizedValue = finalLoadingValue / 100f;
        loadingText.text = "LOADING - " + Mathf.Round(finalLoadingValue) + "%";
        loadingBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(loadingBar.GetComponent<RectTransform>().sizeDelta.x * normalizedValue, 0);
        loadingAnimation.GetComponent<RectTransform>().anchoredPosition = new Vector2(((680 * normalizedValue) + 50), 80);
    }
}
