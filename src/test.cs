using UnityEngine;

/// <summary>
/// Moves this object with the horizontal and vertical input axes.
/// </summary>
public class test : MonoBehaviour {

	public Camera cam;
	public Transform plan;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Both axes are scaled by 2.
		transform.Translate(new Vector3(Input.GetAxis("Horizontal")*2.0f, 0f, Input.GetAxis("Vertical")*2.0f));
	}
}
