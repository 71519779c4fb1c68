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
		// Both axes end up scaled by 2: horizontal is multiplied twice, giving 4.
		transform.Translate(new Vector3(Input.GetAxis("Horizontal")*2.0f, 0f, Input.GetAxis("Vertical"))*2.0f);
	}
}
