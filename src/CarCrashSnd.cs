/*
 * Plays a car's crash, skid and nitro audio through three AudioSources that Start adds to this
 * object, reading state from the MCar on the parent. playCrashSnd and playTireSnd fire on demand;
 * Update fades the skid loop in while the car is grounded, stops it when its short timer runs out,
 * and starts or stops the nitro loop from the car's nitroUsing. Every play path checks
 * Globals.soundEnabled first.
 */
using UnityEngine;

public class CarCrashSnd : MonoBehaviour
{

    public AudioClip crashSndLO;
    public AudioClip crashSndHI;
    public AudioClip Skid;
    public AudioClip nitroSnd;
    public AudioClip nitroStop;
    protected AudioSource AS_crash;
    protected AudioSource AS_skid;
    protected AudioSource AS_nitro;
    /// <summary>
    /// Skid countdown in seconds; each playTireSnd resets it to 0.1, so the skid lasts only while
    /// those calls keep coming.
    /// </summary>
    protected float shkripa;
    protected float skidVol = 0;
    protected MCar _car;

    // Use this for initialization
    void Start()
    {
        _car = transform.parent.GetComponent<MCar>();

        AS_crash = gameObject.AddComponent<AudioSource>();
        AS_skid = gameObject.AddComponent<AudioSource>();
        AS_nitro = gameObject.AddComponent<AudioSource>();
        // All three sources fade linearly to silence at 50 units.
        AS_nitro.maxDistance = AS_skid.maxDistance = AS_crash.maxDistance = 50f;
        AS_nitro.rolloffMode = AS_skid.rolloffMode = AS_crash.rolloffMode = AudioRolloffMode.Linear;
        AS_skid.clip = Skid;
        AS_nitro.clip = nitroSnd;
        AS_nitro.volume = 0.3f;
    }

    // Update is called once per frame
    void Update()
    {
        //Skid loop fade
        if (AS_skid.isPlaying && _car.isGrounded())
        {
            // Volume starts at 0.2 from playTireSnd and climbs 1 per second up to a cap of 0.5.
            if (skidVol < 0.5f)
            {
                skidVol += Time.deltaTime * 1.0f;
                if (skidVol > 0.5f)
                    skidVol = 0.5f;
            }
            AS_skid.volume = skidVol;
            shkripa -= Time.deltaTime;
            // The timer only runs while grounded, so a skid that leaves the ground keeps playing
            // until the car lands.
            if (shkripa <= 0)
            {
                AS_skid.Stop();
            }
        }

        //nitro
        if (_car)
        {
            if (_car.nitroUsing > 0)
            {
                if (!AS_nitro.isPlaying && Globals.soundEnabled)
                    AS_nitro.Play();
            }
            else
            {
                // Stops the nitro loop once and, with sound on, plays the stop clip as a one-shot,
                // leaving the clip unchanged.
                if (AS_nitro.isPlaying && AS_nitro.clip != nitroStop)
                {
                    AS_nitro.Stop();
                    playNitroEmpty();
                }
            }
        }
    }

    public void playCrashSnd(float vol)
    {
        if (Globals.soundEnabled)
        {
            // A crash sound already playing is not interrupted; later impacts during it are
            // dropped.
            if (!AS_crash.isPlaying)
            {
                // Example: vol 20 plays the low clip at 0.5 + 20/60 ≈ 0.83; vol 50 plays the high
                // clip at 0.4 + 20/60 ≈ 0.73.
                if (vol <= 30)
                {
                    AS_crash.clip = crashSndLO;
                    AS_crash.volume = 0.5f + (vol / 60);
                    AS_crash.Play();
                }
                else
                {
                    AS_crash.clip = crashSndHI;
                    AS_crash.volume = 0.4f + ((vol - 30) / 60);
                    AS_crash.Play();
                }

            }
        }
        else if (AS_crash.isPlaying)
            AS_crash.Stop();
    }

    public void playTireSnd()
    {
        if (Globals.soundEnabled)
        {
            shkripa = 0.1f;
            // A skid already playing keeps its current faded volume; only a fresh start resets it
            // to 0.2.
            if (!AS_skid.isPlaying)
            {
                AS_skid.clip = Skid;
                AS_skid.volume = skidVol = 0.2f;
                AS_skid.Play();
            }
        }
        else if (AS_skid.isPlaying)
            AS_skid.Stop();

    }

    public void playNitroEmpty()
    {
        if (Globals.soundEnabled)
            AS_nitro.PlayOneShot(nitroStop);
    }
}
