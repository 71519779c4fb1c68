/*
 * Pulses a UISprite's alpha by 0.06 per frame until SetStopAndFlash is called. From then on, the
 * sprite is held fully opaque and the attached ParticleSystem is played once.
 */
using UnityEngine;

public class csBonousFlash : MonoBehaviour {
	private Transform myTransform;
	private float curAlpha = 0.3f;
	private float increase = 0.06f;
	private bool directInc = true;
	private bool fStopFlash = false;
	private bool fParticleStart = false;
	
	private UISprite spriteUI;
	void Start () {
		curAlpha = 0.5f;
		directInc = true;
		myTransform = transform;
		fStopFlash = false;
		fParticleStart = false;
		spriteUI = GetComponent<UISprite>();
		myTransform.GetComponent<ParticleSystem> ().Stop ();
	}
	
	void Update () {
		Color aColor = spriteUI.color;

		if ( fStopFlash == true ) {
			if ( fParticleStart == true ) {
				fParticleStart = false;
				myTransform.GetComponent<ParticleSystem> ().Play ();
			}
			
			aColor.a = 1.0f;
			spriteUI.color = aColor;
			return;
		}
		
		// The direction flips only after a bound is crossed, so alpha swings from about 0.44 to
		// 1.04. Starting from 0.5, it rises 0.56, 0.62 and on to 1.04 before falling.
		curAlpha += increase * GetOffset();
		if ( curAlpha < 0.5f )
			directInc = true;
		else if ( curAlpha > 1.0f )
			directInc = false;
		
		
		aColor.a = curAlpha;
		spriteUI.color = aColor;
	}
	
	public void SetStopAndFlash() {
		fStopFlash = true;
		fParticleStart = true;
	}

	float GetOffset() {
		if ( directInc == true )
			return 1.0f;
		else
			return -1.0f;
	}
}
