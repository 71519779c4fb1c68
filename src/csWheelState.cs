using UnityEngine;

/// <summary>
/// Stores the tag of whatever this wheel last collided with.
/// </summary>
public class csWheelState : MonoBehaviour {
	
	//checked after move, ready to next
	public string State = string.Empty;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	void CalcScoreStart()
	{
		
	}
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnCollisionEnter(Collision coll)
	{
		// Overwritten on every collision, so only the most recent contact is kept.
		State = coll.gameObject.tag;
	}
}
