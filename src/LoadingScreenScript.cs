/*
 * Drives the loading scene. On the first entry, flagged by Globals.loadingFrontScreen, it waits
 * 0.2 s, clears the flag and loads scene index 1; on later entries it hides the banner, shows an
 * interstitial ad and loads scene Globals.level + 1 asynchronously while cycling dots on the
 * label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingScreenScript : MonoBehaviour
{
    public Text _loadingLabel;

    private int _DotCount;


    // Use this for initialization
    void Start()
    {
        if (Globals.loadingFrontScreen)
        {
            StartCoroutine("StartLoadingFrontScreen");
        }
        else
        {
            StartCoroutine("StartLoadingLevel");
        }
    }

    IEnumerator StartLoadingLevel()
    {
        AdmobAd.Instance().HideBannerAd();
        AdmobAd.Instance().ShowInterstitialAd();
        yield return new WaitForSeconds(0.2f);
        _DotCount = 0;
        // Scene index is level plus one, so level 1 loads scene 2.
        AsyncOperation loadLevel = Application.LoadLevelAsync(Globals.level + 1);
        // Race state is reset while the async load is still running.
        Globals.resetValues();

        while (!loadLevel.isDone)
        {
            // One label per frame: Loading, Loading., Loading.., Loading..., then count 4 resets
            // to 0 and prints Loading, and the increment makes the next frame show one dot.
            if (_DotCount == 0)
            {
                _loadingLabel.text = "Loading";
            }
            else if (_DotCount == 1)
            {
                _loadingLabel.text = "Loading.";
            }
            else if (_DotCount == 2)
            {
                _loadingLabel.text = "Loading..";
            }
            else if (_DotCount == 3)
            {
                _loadingLabel.text = "Loading...";
            }
            else
            {
                _DotCount = 0;
                _loadingLabel.text = "Loading";
            }
            _DotCount++;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator StartLoadingFrontScreen()
    {
        yield return new WaitForSeconds(0.2f);
        // Cleared before the load, so the next entry to this scene takes the level path.
        Globals.loadingFrontScreen = false;
        Application.LoadLevel(1);
        Globals.resetValues();
    }

}
