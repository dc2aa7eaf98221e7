using UnityEngine;

public class itemClicked : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The clone's name is the Name plus index key that AdNetwork looks up.
	/// </summary>
	void OnClick(){
		GameObject.Find("AdNetwork").GetComponent<AdNetwork>().ItemClicked(gameObject.name);
	}
}
