using UnityEngine;

/// <summary>
/// The red flash over the screen when the bus is hurt. Each kind of hurt starts a flash of its own
/// strength that fades; ChangeMode fades to full red, sets fCanChange there, then fades back and
/// clears it. BloodAlpha is the strength a renderer would draw.
/// </summary>
public class csBloodController : MonoBehaviour {

	public float BloodAlpha;
	public bool fCanChange;

	private int changeState;
	private float constFadeSpeed = 1.0f;
	private bool Inited = false;

	void Start () {
	}

	public void InitStart(){
		BloodAlpha = 0f;
		fCanChange = false;
		changeState = 0;
		Inited = true;
	}

	void Update () {
		if(!Inited) return;

		if(changeState == 1){
			BloodAlpha += constFadeSpeed*Time.deltaTime;
			if(BloodAlpha >= 1f){
				BloodAlpha = 1f;
				fCanChange = true;
				changeState = 2;
			}
			return;
		}

		BloodAlpha -= constFadeSpeed*Time.deltaTime;
		if(BloodAlpha <= 0f){
			BloodAlpha = 0f;
			if(changeState == 2){
				fCanChange = false;
				changeState = 0;
			}
		}
	}

	private void Flash(float strength){
		if(BloodAlpha < strength) BloodAlpha = strength;
	}

	public void BlackMarkUp(){
		Flash(1.0f);
	}

	public void HealthDown(){
		Flash(0.8f);
	}

	public void FullDangerous(){
		Flash(0.6f);
	}

	public void SmallHealthDown(){
		Flash(0.5f);
	}

	public void Dangerous(){
		Flash(0.3f);
	}

	public void ChangeMode(){
		changeState = 1;
	}
}
