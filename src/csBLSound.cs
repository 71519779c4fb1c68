using UnityEngine;

/// <summary>
/// Switches engine and brake loops from the shared Brake and speed values.
/// </summary>
public class csBLSound : MonoBehaviour {
	public	Transform SndEngineGO;				//	Engine Sound Start
	public	Transform SndAccelerGO;				//	Acceleration Start
	public	Transform SndBrakeGO;				//	Brake Sound Start
	
	csBLGlobal	gValue;
	csSoundController	SndCtlEngine;
	csSoundController	SndCtlAcceler;
	csSoundController	SndCtlBrake;
	
	public	bool	fSoundOff;
	bool			Inited = false;

	// Use this for initialization
	void Start () {
		gValue = GetComponent<csBLGlobal>();
		SndEngineGO.audio.Play();								
		SndCtlEngine = SndEngineGO.GetComponent<csSoundController>();			
		SndCtlAcceler = SndAccelerGO.GetComponent<csSoundController>();			
		SndCtlBrake = SndBrakeGO.GetComponent<csSoundController>();			
	}
	
	// Use this for initialization
	void InitStart () {
		Inited = true;
		if(!fSoundOff){
			SndEngineGO.audio.Play();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!fSoundOff){
			// While braking above 0.1 the brake plays and the engine fades; nearly stopped, the
			// brake fades and the engine idles.
			if(gValue.Brake>0){
				if(gValue.curSpeed_s > 0.1f){
					SndCtlBrake.Play();
					SndCtlEngine.Stop();
				}
				else{
					SndCtlBrake.Stop();
					SndCtlEngine.Play();
				}
			}else{
				if(gValue.curSpeed_s > 0.0f){
					SndCtlEngine.Play();
				}
				else{
					SndCtlEngine.Stop();
				}
				SndCtlBrake.Stop();
			}
		}
		else{
			SndEngineGO.audio.Stop();
			SndBrakeGO.audio.Stop();
		}
		
	}
}
