using UnityEngine;

public class GameManager : MonoBehaviour {

	public bool isParked;

	/// <summary>
	/// Clears the level that LevelManager saved, so that the next one opens on the menu.
	/// </summary>
	public void Parked(){
		isParked = true;
		int level = PlayerPrefs.GetInt ("currentLevel");
		PlayerPrefs.SetInt ("isLevelCleared" + (level + 1), 1);
	}
}
