/*
 * Picks which of three vehicle sounds plays: engine, acceleration or brake. It reads Motor, Brake
 * and curSpeed_s from csGlobal on the same object and calls csSoundController.Play or Stop each
 * frame, so sounds that stop fade out over several frames. With fSoundOff set, all three
 * AudioSources are stopped outright.
 */
using UnityEngine;

public class csSound : MonoBehaviour
{
    public Transform SndEngineGO;
    public Transform SndAccelerGO;
    public Transform SndBrakeGO;
    private csGlobal gValue;
    private csSoundController SndCtlEngine;
    private csSoundController SndCtlAcceler;
    private csSoundController SndCtlBrake;
    public bool fSoundOff;
    private bool Inited;
    private void Start()
    {
        this.gValue = base.GetComponent<csGlobal>();
        // The engine loop starts here whatever fSoundOff is; the next Update stops it if sound is
        // off.
        this.SndEngineGO.audio.Play();
        this.SndCtlEngine = this.SndEngineGO.GetComponent<csSoundController>();
        this.SndCtlAcceler = this.SndAccelerGO.GetComponent<csSoundController>();
        this.SndCtlBrake = this.SndBrakeGO.GetComponent<csSoundController>();
    }
    /// <summary>
    /// Marks the component initialised and restarts the engine sound unless sound is off.
    /// </summary>
    private void InitStart()
    {
        this.Inited = true;
        if (!this.fSoundOff)
        {
            this.SndEngineGO.audio.Play();
        }
    }
    private void Update()
    {
        if (!this.fSoundOff)
        {
            // Throttle wins over brake, and brake over coasting; each branch stops the other two
            // sounds.
            if (this.gValue.Motor > 0f)
            {
                this.SndCtlAcceler.Play();
                this.SndCtlBrake.Stop();
                this.SndCtlEngine.Stop();
                return;
            }
            if (this.gValue.Brake > 0f)
            {
                // Braking below 0.1 speed swaps the brake sound for the engine idle.
                if (this.gValue.curSpeed_s > 0.1f)
                {
                    this.SndCtlBrake.Play();
                    this.SndCtlEngine.Stop();
                }
                else
                {
                    this.SndCtlBrake.Stop();
                    this.SndCtlEngine.Play();
                }
                this.SndCtlAcceler.Stop();
                return;
            }
            // When coasting, the engine sound plays while speed is positive and fades out at zero.
            if (this.gValue.curSpeed_s > 0f)
            {
                this.SndCtlEngine.Play();
            }
            else
            {
                this.SndCtlEngine.Stop();
            }
            this.SndCtlAcceler.Stop();
            this.SndCtlBrake.Stop();
            return;
        }
        else
        {
            // The mute path calls AudioSource.Stop directly, skipping the controllers' fade.
            this.SndEngineGO.audio.Stop();
            this.SndBrakeGO.audio.Stop();
            this.SndAccelerGO.audio.Stop();
        }
    }
}
