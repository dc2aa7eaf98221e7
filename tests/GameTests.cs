/*
 * xUnit tests that build the example scenes through Program on the stub engine, play frames, and
 * check the widgets and the console. The constructor resets the engine's static state and sends
 * the console into a StringWriter. The tests then assert on lines printed by the stubs and by the
 * code under test, such as shown ads, level loads, opened URLs and server requests. Tests that
 * need the ad network start an AdNetworkServer in a using block, so the listener is closed even
 * when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The engine's state is static: each test starts from an empty scene.
public class GameTests {

	/// <summary>
	/// Collects every console line, including the "server got" lines that the stub server prints
	/// from its own thread.
	/// </summary>
	StringWriter output = new StringWriter();

	/// <summary>
	/// xUnit runs the constructor before each test. PlayerPrefs and Advertisement.ready are static
	/// too, so without this reset a level unlocked or an ad turned off by one test would carry into
	/// the next.
	/// </summary>
	public GameTests(){
		Engine.Clear();
		PlayerPrefs.DeleteAll();
		Advertisement.ready = true;
		Console.SetOut(output);
	}

	LevelManager StartMenu(){
		LevelManager menu = Program.Menu();
		// Lets the menu's Start run and its coroutines finish before the test looks at the
		// buttons.
		Program.Settle();
		return menu;
	}

	[Fact]
	public void MenuOpensLevelOneOnlyAndShowsAnInterstitial(){
		LevelManager menu = StartMenu();
		Assert.Equal("unlocked locked locked", Program.Buttons(menu));
		Assert.Equal(new[] { true, false, false }, menu.btnLevels.Select(b => b.transform.FindChild("Label").gameObject.activeSelf));
		Assert.Contains("ad shown: interstitial", output.ToString());
	}

	[Theory]
	[InlineData("BtnLevel1", true, "unlocked locked locked")]
	[InlineData("BtnLevel2", true, "unlocked unlocked locked")]
	[InlineData("BtnLevel2", false, "unlocked locked locked")]
	public void PickingALevelLoadsAnOpenOneAndUnlocksALockedOneByARewardedAd(string button, bool adReady, string buttons){
		LevelManager menu = StartMenu();
		Advertisement.ready = adReady;
		menu.levelClicked(button);
		// Only level one is open at the start, so it is the only button expected to load. A locked
		// one expects the rewarded ad only when an ad is ready; with no ad the buttons stay
		// "unlocked locked locked".
		bool open = button == "BtnLevel1";
		Assert.Equal(buttons, Program.Buttons(menu));
		Assert.Equal(open, menu.loader.activeSelf);
		Assert.Equal(open, output.ToString().Contains("load level: Sports Car Parking Scene"));
		Assert.Equal(!open && adReady, output.ToString().Contains("ad shown: rewardedVideoZone"));
	}

	[Theory]
	[InlineData(0, 0, true)]
	[InlineData(0, 1, false)]
	[InlineData(1, 0, false)]
	public void ParkingInsideTheBayAndStoppedOpensTheNextLevel(float offset, float speed, bool parked){
		LevelManager menu = StartMenu();
		menu.levelClicked("BtnLevel1");
		GameObject car = Program.Parking();
		// With offset 1 the sensors sit at x 0 and 2, and 2 is past the bay's half-width of 1.5.
		// Speed 1 leaves the car inside but moving along z.
		car.transform.localPosition = new Vector3(offset, 0, 0);
		car.rigidbody.velocity = new Vector3(0, 0, speed);
		Engine.Frame();
		menu.init();
		Assert.Equal(parked, GameObject.Find("GameManager").GetComponent<GameManager>().isParked);
		Assert.Equal(parked ? "unlocked unlocked locked" : "unlocked locked locked", Program.Buttons(menu));
	}

	[Fact]
	public void PanelShowsTheServersGamesCentersOneOpensATappedOneAndChecksTheDownloadOnce(){
		using(new AdNetworkServer(Program.ServerFolder)){
			// Made before Panel, so Panel finds it and adds no second one; it then gets 100 frames
			// before the GUI exists.
			new GameObject("AdNetwork").AddComponent<AdNetwork>();
			for(int i = 0; i < 100; i++)
				Engine.Frame();
			Program.Panel();
			Program.Settle();
			var items = Program.Items();
			Assert.Equal("More games", GameObject.Find("lblTitle").GetComponent<UILabel>().text);
			Assert.Equal(new[] { "Racer_0", "Racer_1", "Truck_2" }, items.Select(i => i.name));
			// The items are 170 apart, starting at 43.
			Assert.Equal(new[] { 43f, 213f, 383f }, items.Select(i => i.transform.localPosition.x));
			Assert.All(items, i => Assert.NotEmpty(((Texture2D)i.GetComponent<UITexture>().mainTexture).data));
			GameObject.Find("Grid").GetComponent<UICenterOnChild>().onCenter(items[2]);
			Assert.Equal("Truck", GameObject.Find("lblGameName").GetComponent<UILabel>().text);
			items[1].SendMessage("OnClick");
			Program.Settle();
			// The menu is loaded again; DontDestroyOnLoad keeps AdNetwork.
			Engine.objects.RemoveAll(o => o.name != "AdNetwork");
			Program.Panel();
			Program.Settle();
			Assert.Equal(3, Program.Items().Count);
			// This removes AdNetwork as well, so the next Panel creates a new one. Even so, the
			// check at the end expects a single checkDownload request over all three panels.
			Engine.Clear();
			Program.Panel();
			Program.Settle();
		}
		// The "\n" makes sure the printed URL ends right after the bundle name.
		Assert.Contains("open url: market://details?id=com.example.racer2\n", output.ToString());
		Assert.Contains("LogClick.php?requestFrom=com.slg.sercs&clickedName=com.example.racer2&", output.ToString());
		Assert.Single(Regex.Matches(output.ToString(), "server got: .*/checkDownload.php"));
	}

	[Theory]
	[InlineData("\uFEFF<Games><Title>New</Title></Games>", "New", 0)]
	[InlineData("<Games><Game><Name>A</Name><Bundle>a</Bundle><Image>a</Image></Game></Games>", "Old", 1)]
	[InlineData("", "Old", 0)]
	public void PanelReadsAListWithABomOrWithoutATitleAndSkipsAnEmptyOne(string list, string title, int items){
		// A fresh folder holding only the list: the server maps a .php request to the .xml file of
		// the same name, so other requests get empty answers.
		string folder = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(folder, "AdNetwork.xml"), list);
		using(new AdNetworkServer(folder)){
			Program.Panel();
			UILabel label = GameObject.Find("lblTitle").GetComponent<UILabel>();
			// Set after Panel and before Settle, so the assertion shows whether the downloaded
			// list replaced the title: the list with a BOM does, and a list without a title or an
			// empty file leaves "Old".
			label.text = "Old";
			Program.Settle();
			Assert.Equal(title, label.text);
			Assert.Equal(items, Program.Items().Count);
		}
	}
}
