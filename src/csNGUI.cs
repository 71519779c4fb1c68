/*
 * Shows the end-of-level result panel by copying scores, times and limits from the csGlobal
 * component on the object tagged "MainBus" into child labels every frame. Start resolves the
 * labels by child name once and makes a first attempt to find the bus. Update keeps retrying that
 * lookup until a bus exists, and writes the labels only while fRecordView is true.
 */
using UnityEngine;

public class csNGUI : MonoBehaviour {
	/// <summary>
	/// Assigned only by FindMainBus, and only after MainBus is found, so Update reads it only once
	/// the MainBus null check has passed.
	/// </summary>
	private csGlobal gValue;
	private GameObject MainBus;
	private UILabel lblRoadingScore;
	private UILabel lblParkingScore;
	private UILabel lblRoadingBonousScore;
	private UILabel lblParkingBonousScore;
	private UILabel lblScore;
	private UILabel lblAllScore;
	private UILabel lblResult;
	private UILabel lblLevel;
	private UILabel lblRoadingTime;
	private UILabel lblRoadingTimeLimit;
	private UILabel lblParkingTime;
	private UILabel lblParkingTimeLimit;
	private void Start () {
		FindMainBus ();
		// Each label must exist as a direct child with this exact name; a missing child makes
		// GetComponent run on null, so Start throws and the later labels stay unset.
		lblRoadingScore = transform.FindChild( "lblRoadingScore" ).GetComponent<UILabel>();
		lblParkingScore = transform.FindChild( "lblParkingScore" ).GetComponent<UILabel>();
		lblRoadingBonousScore = transform.FindChild( "lblRoadingBonousScore" ).GetComponent<UILabel>();
		lblParkingBonousScore = transform.FindChild( "lblParkingBonousScore" ).GetComponent<UILabel>();
		lblScore = transform.FindChild( "lblScore" ).GetComponent<UILabel>();
		lblAllScore = transform.FindChild( "lblAllScore" ).GetComponent<UILabel>();
		lblResult = transform.FindChild( "lblResult" ).GetComponent<UILabel>();
		lblRoadingTime = transform.FindChild( "lblRoadingTime" ).GetComponent<UILabel>();
		// The child names for both limit labels put "Limit" before "Time", unlike the field names.
		lblRoadingTimeLimit = transform.FindChild( "lblRoadingLimitTime" ).GetComponent<UILabel>();
		lblParkingTime = transform.FindChild( "lblParkingTime" ).GetComponent<UILabel>();
		lblParkingTimeLimit = transform.FindChild( "lblParkingLimitTime" ).GetComponent<UILabel>();
	}
	
	private void Update () {
		// The bus can appear after this panel starts, so a frame spent looking for it returns
		// without touching any label.
		if( MainBus == null ) {
			FindMainBus();
			return;
		}
		// 검증 보기 상태에서 아닐경우 보여주지 않고 리턴
		if( gValue.fRecordView == false ) {
			return;
		}
		
		if( gValue.fSuccessLevel ) {
			lblResult.text = "Success!";
			// 업그래드....
			if( gValue.GetEnableLevel() > gValue.GameLevel ) {
				lblResult.text += "\nCongratulation!\nYour Level Up!";
			}
		} else {
			lblResult.color = new Color( 0, 0, 1, 1);
			// Five or more black marks replace the plain failure text; csScore adds one black mark
			// for each hard enough crash into another vehicle.
			if( gValue.UserData.BlackMarks >= 5 ) {
				lblResult.text="You lost licence!";
			} else {
				lblResult.text="Failed";
			}
			// 업그래드....
			if( gValue.GetEnableLevel() > gValue.GameLevel ) {
				lblResult.text += "\nCongratulation!\nYour Level Up!";
			}
		}
		// Scores are floats and the int cast truncates toward zero, so 99.9 shows as 99 and -0.5
		// shows as 0.
		int intval = (int) gValue.RoadScore;
		lblRoadingScore.text = intval.ToString();
		intval = (int) gValue.RoadBonousScore;
		lblRoadingBonousScore.text = intval.ToString();
		intval = (int) gValue.ParkScore;
		lblParkingScore.text = intval.ToString();
		intval = (int) gValue.ParkBonousScore;
		lblParkingBonousScore.text = intval.ToString();
		intval = (int) gValue.LevelScore;
		lblScore.text = intval.ToString();
		intval = (int)gValue.UserData.Score;
		lblAllScore.text=intval.ToString();
		intval = (int)gValue.RoadingTime;
		lblRoadingTime.text= intval.ToString()+"s";
		// The limit arrays are indexed by GameLevel, so each needs an entry for every playable
		// level.
		intval = gValue.constLevelRoadingLimitTime[gValue.GameLevel];
		lblRoadingTimeLimit.text=intval.ToString()+"s";
		intval = (int)gValue.ParkingTime;
		lblParkingTime.text= intval.ToString()+"s";
		intval = gValue.constLevelParkingLimitTime[gValue.GameLevel];
		lblParkingTimeLimit.text= intval.ToString()+"s";
	}

	private void FindMainBus() {
		// Only the first object returned with the tag is used when several exist.
		GameObject[] gBus = GameObject.FindGameObjectsWithTag("MainBus");
		if( gBus.Length > 0 ) {
			MainBus = gBus[0];
		}
		if( MainBus == null ) return;
		gValue = MainBus.GetComponent<csGlobal>();
	}
}
