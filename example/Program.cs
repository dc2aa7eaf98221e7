// The start: does the engine's part, building the scenes, and plays each job.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program {

	/// <summary>
	/// Folder beside the built program from which AdNetworkServer answers requests; the tests pass
	/// it to their own server as well.
	/// </summary>
	public static string ServerFolder = Path.Combine(AppContext.BaseDirectory, "stubs", "adnetwork");

	/// <summary>
	/// Setting transform.parent is what activeInHierarchy, Transform.position and FindChild follow,
	/// so a child of an inactive parent is skipped by frames and by Find.
	/// </summary>
	static GameObject Child(GameObject parent, string name){
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static LevelManager Menu(){
		LevelManager manager = new GameObject("LevelManager").AddComponent<LevelManager>();
		manager.loader = new GameObject("Loader");
		// The loader starts hidden; the tests expect it to be active only after an open level is
		// picked.
		manager.loader.SetActive(false);
		manager.btnLevels = new GameObject[3];
		for(int i = 0; i < 3; i++){
			GameObject button = new GameObject("BtnLevel" + (i + 1));
			button.AddComponent<UIButton>();
			// The tests read this child through FindChild("Label") to see which buttons show it.
			Child(button, "Label");
			manager.btnLevels[i] = button;
		}
		// The stub AndroidGoogleAdsExample prints "ad shown: interstitial", and the menu test
		// looks for that line.
		new GameObject("AndroidGoogleAds").AddComponent<AndroidGoogleAdsExample>();
		return manager;
	}

	// A bay 3 by 5 at the origin; the car has a sensor at each corner, 2 by 4 apart.
	public static GameObject Parking(){
		new GameObject("GameManager").AddComponent<GameManager>();
		GameObject car = new GameObject("Car");
		car.tag = "car";
		car.AddComponent<Rigidbody>();
		for(int i = 0; i < 4; i++){
			GameObject sensor = Child(car, "Sensor");
			sensor.tag = "carsensor";
			// Integer maths places the corners: i 0 gives (-1,0,-2), i 1 gives (1,0,-2), i 2 gives
			// (-1,0,2) and i 3 gives (1,0,2), all local to the car.
			sensor.transform.localPosition = new Vector3(i % 2 * 2 - 1, 0, i / 2 * 4 - 2);
		}
		GameObject bay = new GameObject("ParkingBay");
		// Contains compares against half the size, so a point is inside when |x| <= 1.5, |y| <= 1
		// and |z| <= 2.5.
		bay.AddComponent<Collider>().bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(3, 2, 5));
		bay.AddComponent<ParkingSensor>();
		return car;
	}

	public static void Panel(){
		// A missing object gives null, which converts to false, so a reloaded menu keeps the one
		// AdNetwork instead of adding a second.
		if(!GameObject.Find("AdNetwork"))
			new GameObject("AdNetwork").AddComponent<AdNetwork>();
		GameObject gui = new GameObject("AdNetworkGUI");
		GameObject grid = Child(gui, "Grid");
		grid.AddComponent<UICenterOnChild>();
		GameObject item = Child(grid, "GameItemPrefab");
		item.AddComponent<UITexture>();
		item.AddComponent<itemClicked>();
		Child(gui, "lblTitle").AddComponent<UILabel>();
		Child(gui, "lblGameName").AddComponent<UILabel>();
	}

	public static List<GameObject> Items(){
		// The items keep the order of Engine.objects, which is the order they were created in.
		return Engine.objects.FindAll(o => o.activeInHierarchy && o.GetComponent<itemClicked>());
	}

	public static string Buttons(LevelManager menu){
		// Each button's sprite name, space-separated in button order, such as "unlocked locked
		// locked".
		return string.Join(" ", menu.btnLevels.Select(b => b.GetComponent<UIButton>().normalSprite));
	}

	// Runs frames until no coroutine waits, downloads included.
	public static void Settle(){
		int i = 0;
		// The do-while always plays at least one frame, and ++i caps the run at 1000 frames, which
		// is about 10 seconds with the stub's 10 ms sleep, so a routine that never ends can't hang
		// the run.
		do Engine.Frame(); while(Engine.routines.Count > 0 && ++i < 1000);
	}

	static void Main(){
		using(new AdNetworkServer(ServerFolder)){
			LevelManager menu = Menu();
			Panel();
			Settle();
			Console.WriteLine("buttons: " + Buttons(menu) + "\npanel: " + GameObject.Find("lblTitle").GetComponent<UILabel>().text);
			List<GameObject> items = Items();
			foreach(GameObject item in items)
				Console.WriteLine("  " + item.name + " at x " + item.transform.localPosition.x + ", image: " + (item.GetComponent<UITexture>().mainTexture != null));
			// Calls the grid's callback as if the grid had centered on the third item.
			GameObject.Find("Grid").GetComponent<UICenterOnChild>().onCenter(items[2]);
			Console.WriteLine("centered: " + GameObject.Find("lblGameName").GetComponent<UILabel>().text);
			// Acts as a tap on the second item.
			items[1].SendMessage("OnClick");
			Settle();
			menu.levelClicked("BtnLevel3");
			Console.WriteLine("buttons: " + Buttons(menu));
			menu.levelClicked("BtnLevel1");
			Console.WriteLine("loader shown: " + menu.loader.activeSelf);
			Parking();
			// One frame sends Start and Update to the new parking objects before the menu reads
			// its state again.
			Engine.Frame();
			menu.init();
			Console.WriteLine("parked: " + GameObject.Find("GameManager").GetComponent<GameManager>().isParked + "\nbuttons: " + Buttons(menu));
		}
	}
}
