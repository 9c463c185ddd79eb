using UnityEngine;
using System.Collections;

/// <summary>
/// The in-race GUI on "_InGameGUI": the pre-race screen, the in-game panel with its countdown and
/// nitro lines, the touch input and the sound effects.
/// </summary>
public class inGameGui : MonoBehaviour
{
    public enum sfxEnum
    {
        lostrace
    }
    public Transform _predraceScreen;
    public Transform _inGameGUI;
    public GameObject _TouchInput;
    public UILabel _countDown;
    public UISprite _nitroLines;
    // One clip for each sfxEnum value, in its order.
    public AudioClip[] _sfx;
    private AudioSource _audio;

    void Awake()
    {
        Globals._inGameGui = this;
        _audio = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Ends the intro, swaps the pre-race screen for the in-game panel and counts 3, 2, 1 down
    /// before the race is on.
    /// </summary>
    public void startCountDown()
    {
        Globals.introCameraView = false;
        _predraceScreen.localPosition = new Vector3(0, 0, -1);
        _inGameGUI.localPosition = new Vector3(0, 0, 1026);
        StartCoroutine("CountDown");
    }

    IEnumerator CountDown()
    {
        for (int i = 3; i > 0; i--)
        {
            _countDown.text = i.ToString();
            yield return new WaitForSeconds(1);
        }
        Globals.startRace();
    }

    public void updateNitroLines(float amount)
    {
        _nitroLines.gameObject.SetActive(true);
        _nitroLines.alpha = amount;
    }

    public void disableNitroLines()
    {
        _nitroLines.gameObject.SetActive(false);
    }

    public void playSFX(sfxEnum sfx)
    {
        _audio.PlayOneShot(_sfx[(int)sfx]);
    }
}
