using UnityEngine;

/// <summary>
/// The player's saved data, as SaveStructure.GameItems stores it; fValiable tells whether it was
/// read from a valid save file.
/// </summary>
public class csUserData {

	public string Name = string.Empty;
	public string Password = string.Empty;

	public float Score;
	// A new player starts with full health.
	public float Health = 1f;
	public float RemainScore;
	// A double, so a large "result.speed" pair from csBLGlobal keeps all its digits.
	public double CurrentScore;
	public float LastUpdateScore;

	// Packed in base 20 by GameItems, so each stays within 0..19.
	public int Reserve1;
	public int LevelMark;
	public int BusType;
	public int Licence;
	public int BlackMarks;

	public int RemainBlackMarks;
	public int LastUpdateLicence;
	public int LastMaxLicence;
	public int LastExperience;

	public bool fValiable;
}
