/*
 * Fades a looping sound in while a 2D collider is inside the trigger, fades it out after the
 * collider leaves, and stops it when the fade ends.
 */
using UnityEngine;
using RENROREX.Signals;

public class RainSoundTrigget : MonoBehaviour,IChainListener{
    
    
    private float volume;
    private bool windSound = false;

    void Start()
    {

    }

    void Update()
    {
       // Volume rises at half a unit per second until it passes 0.1; from 0 that takes about 0.2
       // seconds.
       if(windSound && volume <= 0.1f)
        {
           volume += Time.deltaTime / 2;
            audio.volume = volume;
        }
            
       if (!windSound)
        {
            // Volume falls at one unit per second, and the source stops once the volume drops
            // below zero.
            if (audio.isPlaying)
            {
                if (volume >= 0)
                {
                    volume -= Time.deltaTime;
                    audio.volume = volume;
                }
                else
                {
                    audio.Stop();
                }
            }
        }

        


        
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // The sound starts only when sound effects are enabled, but leaving the trigger always
        // starts the fade-out.
        if (Settings.Instance() != null && Settings.Instance().SfxEnabled)
        {
            windSound = true;
            audio.Play();
            audio.loop = true;
        }
        
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        windSound = false;
    }

    public void Listen<T>(T message)
    {
        // A plane taking off cuts the sound at once and resets the fade.
        if(message is PlaneStartsFlying)
        {
            audio.Stop();
            volume = 0;
        }
    }

}
