/*
 * Holds static race state shared by the scripts across scene loads: player choices, race and pause
 * flags, sound settings, the level number and scene-transition flags. resetValues clears the race
 * flags and restores the time scale; restartRace and StartRace both call it and then load the
 * LoadingScreen scene. The finish and message helpers look up GUI objects by path and switch
 * panels by moving them between a z of 1026 and -1 rather than deactivating them, some of them
 * also showing a banner ad. getRacePathTex picks the minimap texture from level.
 */
using UnityEngine;

public static class Globals
{
    public static Material[] playerColors;
    public static Material[] playerDecals;
    public static int chosenColor;
    public static int chosenModel;
    public static inGameGui _inGameGui;
    /// <summary>
    /// Only a flag; pause and paused leave Time.timeScale alone.
    /// </summary>
    private static bool ispaused = false;
    private static float VOLUME = 1;
    public static bool raceIsOn = false;
    public static bool playerFinished = false;
    public static int numberOfPlayers = 0;
    public static int numberOfLaps = 3;
    public static int lastFinished = 0;
    public static bool introCameraView = true;
    public static Transform mainCamera;
    public static bool soundEnabled = true;
    public static bool musicEnabled = true;
    /// <summary>
    /// Mask of the City and Track layers, computed once when the class is first used.
    /// </summary>
    public static LayerMask _GroundLayer = (1 <<
                                                    LayerMask.NameToLayer("City")
                                                   | 1 << LayerMask.NameToLayer("Track"));
    public static RaceData _raceData;
    public static int level = 1;
    public static bool loadingFrontScreen = true;
    public static string raceInfo = string.Empty;


    //slomo
    public static bool slomo = false;

    public static void setVolume(float volume)
    {
        VOLUME = volume;
    }

    public static bool getMuted()
    {
        // Exact comparison: muted only when the volume was set to exactly 0.
        return VOLUME == 0;
    }

    public static float getVolume()
    {
        return VOLUME;
    }

    //Zastavi hru
    public static void pause()
    {
        ispaused = true;
    }

    //Spusti hru
    public static void unpause(bool forceUnpause = false)
    {
        ispaused = false;
        // Forcing also restores a time scale of 1, which undoes the 0.1 slow motion toggled by the
        // M key in the camera script.
        if (forceUnpause)
        {
            Time.timeScale = 1f;
        }
    }

    //Vrati true ak je hra zastavena
    public static bool paused()
    {
        return ispaused;
    }

    //Spusti zavod
    public static void startRace()
    {
        raceIsOn = true;
    }

    public static void restartRace()
    {
        resetValues();
        Application.LoadLevel("LoadingScreen");
    }

    public static void resetValues()
    {
        raceIsOn = false;
        playerFinished = false;
        introCameraView = true;
        lastFinished = 0;
        unpause(true);
    }

    public static void playerFinishedRace()
    {
        playerFinished = true;
        // Needs both WaypointMaster and _InGameGUI present in the scene.
        RaceData rc = GameObject.Find("WaypointMaster").GetComponent<RaceData>();
        GameObject inGUI = GameObject.Find("_InGameGUI");
        inGUI.GetComponent<inGameGui>()._TouchInput.SetActive(false);
        if (rc.raceType == RaceData.RaceType.Race)
        {
            // In a Race, the in-game HUD is moved to z -1 and the end panel to z 1026.
            inGUI.transform.Find("Camera/Anchor/InGame").transform.localPosition = new Vector3(0, 0, -1);
            inGUI.transform.Find("Camera/Anchor/EndRacePanel").transform.localPosition = new Vector3(0, 115, 1026);
            AdmobAd.Instance().ShowBannerAd();
        }
        else
        {
            displayGoodNewsMessage("Well done!");
            if (rc.raceType == RaceData.RaceType.TimeTrial)
            {
                // In a time trial the Time label is pushed 1026 further along z.
                GameObject.Find("_InGameGUI/Camera/Anchor/InGame/Time").transform.localPosition += new Vector3(0, 0, 1026);
            }
        }
    }

    public static void StartRace()
    {
        resetValues();
        Application.LoadLevel("LoadingScreen");
    }

    public static void displayBadNewsMessage(string frs, string msg, bool hideUI = true)
    {
        AdmobAd.Instance().ShowBannerAd();
        GameObject.Find("_InGameGUI/Camera/Anchor/BadNews").transform.localPosition = new Vector3(0, 0, 1026);
        GameObject.Find("_InGameGUI/Camera/Anchor/Notification").transform.localPosition = new Vector3(0, 0, -1);
        GameObject.Find("_InGameGUI/Camera/Anchor/BadNews/LabelSmall").GetComponent<UILabel>().text = frs;
        GameObject.Find("_InGameGUI/Camera/Anchor/BadNews/Label").GetComponent<UILabel>().text = msg;

        if (hideUI)
        {
            GameObject.Find("_InGameGUI/Camera/Anchor/InGame").transform.localPosition = new Vector3(0, 0, -1);
            GameObject.Find("_InGameGUI/Camera/Anchor/TouchPanel").SetActive(false);
        }

        // Reads the static _inGameGui, which must already be assigned.
        if (soundEnabled)
            _inGameGui.playSFX(inGameGui.sfxEnum.lostrace);
    }

    public static void displayGoodNewsMessage(string msg, bool hideUI = true)
    {
        AdmobAd.Instance().ShowBannerAd();
        GameObject.Find("_InGameGUI/Camera/Anchor/GoodNews").transform.localPosition = new Vector3(0, 0, 1026);
        GameObject.Find("_InGameGUI/Camera/Anchor/Notification").transform.localPosition = new Vector3(0, 0, -1);
        GameObject.Find("_InGameGUI/Camera/Anchor/GoodNews/Label").GetComponent<UILabel>().text = msg;
        if (hideUI)
        {
            GameObject.Find("_InGameGUI/Camera/Anchor/InGame").transform.localPosition = new Vector3(0, 0, -1);
        }
    }

    public static Texture getRacePathTex()
    {
        string resName = "minimapNoPath";
        // While the front screen is loading, or for any level outside 1 to 10, the no-path minimap
        // is used; example: level 3 loads minimapTrack3.
        if (!Globals.loadingFrontScreen)
        {
            switch (Globals.level)
            {
                case 1:
                    resName = "minimapTrack1";
                    break;
                case 2:
                    resName = "minimapTrack2";
                    break;
                case 3:
                    resName = "minimapTrack3";
                    break;
                case 4:
                    resName = "minimapTrack4";
                    break;
                case 5:
                    resName = "minimapTrack5";
                    break;
                case 6:
                    resName = "minimapTrack6";
                    break;
                case 7:
                    resName = "minimapTrack7";
                    break;
                case 8:
                    resName = "minimapTrack8";
                    break;
                case 9:
                    resName = "minimapTrack9";
                    break;
                case 10:
                    resName = "minimapTrack10";
                    break;
                default:
                    resName = "minimapNoPath";
                    break;
            }
        }
        return Resources.Load(resName) as Texture;
    }
}
