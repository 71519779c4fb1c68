/*
 * Fades out the AudioSource on its own object. Stop starts a fade from volume 1, Update lowers the
 * volume by 0.06 each frame until it falls below 0.06 and then stops the source, and Play cancels
 * any fade and brings the volume back up.
 */
using UnityEngine;

public class csSoundController : MonoBehaviour
{
    private Transform myTransform;
    private float curVolume;
    /// <summary>
    /// True while a fade-out is in progress.
    /// </summary>
    private bool stopstart;
    private float ConstDecreaseVolume = 0.06f;
    private void Start()
    {
        this.curVolume = 0f;
        this.myTransform = base.transform;
        this.stopstart = false;
    }
    private void Update()
    {
        if (this.stopstart)
        {
            this.curVolume -= this.ConstDecreaseVolume;
            // Trace: the volume goes 0.94, 0.88 … 0.10, and about 16 frames after Stop, 0.04 falls
            // below the step and playback stops.
            if (this.curVolume < this.ConstDecreaseVolume)
            {
                this.myTransform.audio.Stop();
                this.stopstart = false;
            }
            else
            {
                this.myTransform.audio.volume = this.curVolume;
            }
        }
    }
    public void Play()
    {
        if (this.myTransform.audio.isPlaying)
        {
            this.stopstart = false;
            // A fade still above 0.9 is cancelled but its volume is kept; a lower one is raised
            // straight to 1.
            if (this.myTransform.audio.volume > 0.9f)
            {
                return;
            }
            this.myTransform.audio.volume = 1f;
        }
        else
        {
            this.myTransform.audio.Play();
            this.myTransform.audio.volume = 1f;
            this.stopstart = false;
        }
    }
    public void Stop()
    {
        // Repeated Stop calls, one per frame from csSound, don't restart the fade from 1, and a
        // silent source is left alone.
        if (this.stopstart)
        {
            return;
        }
        if (!this.myTransform.audio.isPlaying)
        {
            return;
        }
        this.stopstart = true;
        this.curVolume = 1f;
    }
}
