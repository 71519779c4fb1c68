using UnityEngine;

/// <summary>
/// Holds the player's saved data for the panels of the select screen.
/// </summary>
public class csSelectPanel : MonoBehaviour {

	public csUserData UserData = new csUserData();

	void Start () {
		csSaveLoad saveLoad = new csSaveLoad();
		UserData = saveLoad.LoadXML();
	}

	public void SaveData(){
		csSaveLoad saveLoad = new csSaveLoad();
		saveLoad.CreateXML(UserData);
	}
}
