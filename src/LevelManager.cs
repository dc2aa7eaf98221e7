/*
 * Runs the level-select screen, storing whether each level is unlocked in PlayerPrefs keys
 * isLevelCleared1, isLevelCleared2 and so on. Level 1 is unlocked on every start. Clicking an
 * unlocked level saves currentLevel and loads the game scene. Clicking a locked level while a
 * rewarded video is ready shows it and unlocks the level. init redraws every button from those
 * keys.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;

public class LevelManager : MonoBehaviour {

	public GameObject[] btnLevels, buttons;
	public GameObject loader;
		
	// Use this for initialization
	void Start () {
		PlayerPrefs.SetInt ("isLevelCleared1",1);
		init ();
		if(Advertisement.isReady())
		{
			StartCoroutine(showUnityAd());
		}
	}

	IEnumerator showUnityAd()
	{
		// Shows the interstitial 0.4 seconds after start, and only if an AndroidGoogleAds object
		// exists in the scene.
		yield return new WaitForSeconds(0.4f);
		if(GameObject.Find("AndroidGoogleAds")!=null)
			GameObject.Find("AndroidGoogleAds").GetComponent<AndroidGoogleAdsExample>().ShowInterstitialAd();
	}

	public void levelClicked(string levelButtonName){
		Debug.Log ("levelbutton name : " + levelButtonName);
		// A button named BtnLevel3 gives level 3. A name that leaves no number makes int.Parse
		// throw.
		string s = levelButtonName.Replace ("BtnLevel", string.Empty);
		int level = int.Parse (s);
		if(PlayerPrefs.GetInt("isLevelCleared" + level) == 1){
			loader.SetActive (true);
			PlayerPrefs.SetInt ("currentLevel", level);
			Application.LoadLevelAsync ("Sports Car Parking Scene");
		}
		else if(Advertisement.isReady())
		{
			Advertisement.Show("rewardedVideoZone");
			PlayerPrefs.SetInt ("isLevelCleared" + level, 1);
			// Redraws the buttons so the newly unlocked level shows as open.
			init();
		}	
	}

	void StartLoaderAndDisableButtons(){
		loader.SetActive (true);
		foreach(GameObject btn in buttons){
			// Buttons without a collider are skipped. The others stop receiving clicks while the
			// loader is shown.
			if(btn.collider != null)
				btn.collider.enabled = false;
		}
	}
	public void init(){
		// Counting from 1 ties btnLevels[0] to isLevelCleared1, so the array must be in level
		// order.
		int i = 1;
		foreach(GameObject levelButton in btnLevels){
			if(PlayerPrefs.GetInt("isLevelCleared" + i) == 1){
				levelButton.GetComponent<UIButton>().normalSprite = "unlocked";
				levelButton.transform.FindChild("Label").gameObject.SetActive(true);
			}else{
				levelButton.GetComponent<UIButton>().normalSprite = "locked";
				levelButton.transform.FindChild("Label").gameObject.SetActive(false);
			}
			i++;
		}
	}
}
