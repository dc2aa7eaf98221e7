/* **************************************************
 *  
 * This script is used to fetch ad network from the server
 * 
 ***************************************************/
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Keeps one object alive across scenes that downloads an XML list of games, shows them as a row of
/// tiles, and opens a game's store page when its tile is clicked. Start begins the list download
/// and, once per install, a download-check request, while Update finds the GUI objects by name in
/// each loaded scene. FetchAdNetwork waits for that GUI before parsing, fills Games, builds the
/// tiles, then starts one image download per game. Each tile is named Name_index, and
/// OnItemCentered, SetImageOnGUI and ItemClicked all use that name to find their Game.
/// </summary>
public class AdNetwork : MonoBehaviour {

	//XML info
	string urlBasic = "http://www.adnetwork.example/AdNetwork/games/";
	/// <summary>
	/// Being const makes it static, so the field initializer of urlGame below may use it; an
	/// instance field could not be referenced there.
	/// </summary>
	const string gameBundle = "com.slg.sercs";

	string urlGame = "http://www.adnetwork.example/AdNetwork/games/AdNetwork.php?gameName=" + gameBundle;

	//Data
	List<Game> Games;

	//GUI Prefabs
	GameObject AdNetworkGUI; 
	GameObject GameItemPrefab; 
	GameObject lblTitle; 
	GameObject outline; 
	GameObject lblGameName;
	
	/// <summary>
	/// Update searches again when AdNetworkGUI reads as null, which happens after a scene change
	/// destroys the old GUI object.
	/// </summary>
	bool foundGUI = false;

	class Game {
		public string Name;
		public string Bundle;
		public string ImageURL;
		public Texture2D Image;
		/// <summary>
		/// Position in the XML list, which keeps tile names distinct: games A, B, A become A_0,
		/// B_1, A_2.
		/// </summary>
		public int index;
	}

	/// <summary>
	/// Carries a game and its position into FetchSingleImage, which reads only the game.
	/// </summary>
	class Param
	{

		public Game game;
		public int index;

		public Param(Game game, int index)
		{
			this.game = game;
			this.index = index;
		}
	}
	
	void Start () {
		DontDestroyOnLoad(gameObject);
		StartCoroutine(FetchAdNetwork()); 
		// PlayerPrefs persists between runs, so the check request is sent only on the first
		// launch. The key is set whether or not the request succeeds.
		if(!PlayerPrefs.HasKey("firstTime")){
			StartCoroutine(CheckDownload());
			PlayerPrefs.SetInt("firstTime", 1);
		}

	}

	IEnumerator CheckDownload(){
		WWW www = new WWW(urlBasic + "checkDownload.php?requestFrom=" + gameBundle + "&deviceID=" + SystemInfo.deviceUniqueIdentifier);
		Debug.Log(www.url);
		yield return www;
	}

	void Update(){
		//Check to see if our GUI exists from the other scenes. This is run once per scene.
		if(!foundGUI || !AdNetworkGUI){
			if(GameObject.Find("AdNetworkGUI") != null){
				AdNetworkGUI = GameObject.Find("AdNetworkGUI");
				GameItemPrefab = GameObject.Find("GameItemPrefab");
				GameItemPrefab.SetActive(false);
				lblTitle = GameObject.Find("lblTitle");
					
				outline = GameObject.Find("Outline"); 
				lblGameName = GameObject.Find("lblGameName");
				foundGUI = true;
				
				GameObject.Find("Grid").GetComponent<UICenterOnChild>().onCenter += OnItemCentered;
				AdNetworkGUI.SetActive(false);
				// If the list came in during an earlier scene, the new scene's tiles are rebuilt
				// and given the images already downloaded.
				if(Games != null){
					SetGUI();
					Games.ForEach(SetImageOnGUI);
				}
			}
		}
	}

	void OnItemCentered(GameObject centeredObject){
		
		UILabel lbl = lblGameName.GetComponent<UILabel>();
		// Items are keyed by Name plus index, e.g. "Racer" with index 2 gives "Racer_2", so games
		// with the same name still get distinct objects.
		Game game = Games.Find(g => (g.Name + "_" + g.index) == centeredObject.name);
		lbl.text = game.Name;
		
		
	}


	IEnumerator FetchAdNetwork(){
		WWW www = new WWW(urlGame);
		yield return www;
		// lblTitle and the tile prefab come from the GUI, so parsing waits until Update has found
		// it.
		while(!AdNetworkGUI)
			yield return null;
		
		string xmlText = www.text;   


		if (xmlText != string.Empty) {
			// Strips a leading UTF-8 byte order mark from the text so that it begins with the XML
			// itself.
			string _byteOrderMarkUtf8 = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
			if (xmlText.StartsWith(_byteOrderMarkUtf8)) {
				xmlText = xmlText.Remove(0, _byteOrderMarkUtf8.Length);
			}

			Debug.Log("Text : " + xmlText);
			XmlDocument xml = new XmlDocument();
			// External DTDs and entities are not fetched while parsing.
			xml.XmlResolver = null;
			xml.LoadXml(xmlText);
		
			XmlNode node = xml.SelectSingleNode("/Games/Title");
			if (node != null)
			{
				lblTitle.GetComponent<UILabel>().text = node.InnerText;
			}

			// get the game nodes
			XmlNodeList nl = xml.SelectNodes ("/Games/Game");

			if(nl != null){
				Games = new List<Game>();
				int index = 0;
				foreach(XmlNode n in nl)
				{
					Game game = new Game();
					game.Name = n["Name"].InnerText;
					game.Bundle = n["Bundle"].InnerText;
					game.ImageURL = n["Image"].InnerText;

					game.index = index++;
					Games.Add(game);
	
				}
			
				SetGUI();
				FetchImages();
			}else{
				Debug.Log("We dont have nodes");
			}
		}
	}

	void FetchImages(){
		int count = 0;
		foreach(Game game in Games)
		{
			Param param = new Param(game, count++);
			StartCoroutine(FetchSingleImage(param));
		}
	}
	
	IEnumerator FetchSingleImage(Param p){
		// Image paths in the XML are relative to urlBasic.
		string imageUrl = urlBasic + p.game.ImageURL;
		WWW www = new WWW(imageUrl);
		yield return www;   
		p.game.Image = www.texture;
		SetImageOnGUI(p.game);
	}

	void SetGUI(){

		// Tiles are spaced 170 apart starting at x 43, so three games sit at 43, 213 and 383.
		float childXSpawn = 43;
	
		foreach(Game game in Games)
		{
			GameObject go = (GameObject)Instantiate(GameItemPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			// Giving the clone the prefab's parent places it in the same grid, and the local
			// position and scale are copied again after reparenting.
			go.transform.parent = GameItemPrefab.transform.parent;
			go.transform.localPosition = GameItemPrefab.transform.localPosition;

			Vector3 childPos = go.transform.localPosition;
			childPos.x = childXSpawn;
			childXSpawn += 170;
			go.transform.localPosition = childPos;
			go.transform.localScale = GameItemPrefab.transform.localScale;

			go.name = game.Name + "_" + game.index;
			go.SetActive(true);
		}


		AdNetworkGUI.SetActive(true);
	}

	void SetImageOnGUI(Game game){
		GameObject.Find(game.Name + "_" + game.index).GetComponent<UITexture>().mainTexture = game.Image;
	}

	public void ItemClicked(string name){

		Game game = Games.Find(g => (g.Name + "_" + g.index) == name);
		// The market scheme opens the Android store page for the game's bundle, and the click is
		// then reported to the server.
		Application.OpenURL("market://details?id=" + game.Bundle);
		StartCoroutine(LogClick(game));

	}

	IEnumerator LogClick(Game game){
		WWW www = new WWW(urlBasic + "LogClick.php?requestFrom=" + gameBundle + "&clickedName=" + game.Bundle + "&deviceID=" + SystemInfo.deviceUniqueIdentifier);
		yield return www;
	}


}
