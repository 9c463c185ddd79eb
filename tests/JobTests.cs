/*
 * Runs the example's scenes through the frame loop and checks what the game's scripts make of
 * them. Most tests load track scene 2 through Track, which resets Globals, then drive frames and
 * keys with Engine.Frame and read results back by the object names and paths that Scenes.Track
 * builds. All tests share static state: Engine's objects and coroutines, Time.time,
 * Time.timeScale, Globals and the AdmobAd instance. Each test therefore sets what it relies on
 * rather than trusting a clean start, and Time.time keeps growing from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Globals and the engine stand-in are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of shared/JOBS.md in the example's scenes, then the rules they rest on.
public class JobTests
{
    /// <summary>
    /// Runs once before the first test, so scenes 0 to 11 are registered for every test, with the
    /// front screen set to start level 1.
    /// </summary>
    static JobTests()
    {
        Scenes.Register(1);
    }

    // The example's first track after its first frame, and a second frame with these keys.
    static CameraFollowAlt Track(params KeyCode[] keys)
    {
        // Clears race state an earlier test may have left. It also turns sound back on, since
        // MessagesKeepTheUIAndStayQuietWhenAsked leaves it off.
        Globals.resetValues();
        Globals.soundEnabled = true;
        // Scene 2 is "Track1". Loading it rebuilds the whole track and replaces Scenes.player.
        Engine.Load(2);
        // The first frame runs every behaviour's Start and Update with no key down; the keys land
        // only in the second frame.
        Engine.Frame();
        Engine.Frame(keys);
        return GameObject.Find("CameraRig").GetComponent<CameraFollowAlt>();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    static Transform Panel(string path)
    {
        // Paths start at the root _InGameGUI and run through Camera/Anchor as Scenes.Track parents
        // them, for example Panel("BadNews/Label").
        return GameObject.Find("_InGameGUI/Camera/Anchor/" + path).transform;
    }

    static CarCrashSnd PlayerSounds()
    {
        return Scenes.player.transform.Find("Sounds").GetComponent<CarCrashSnd>();
    }

    static AudioSource Source(CarCrashSnd snd, string field)
    {
        // Reads a private AudioSource field of CarCrashSnd by name. A wrong name makes GetField
        // return null and GetValue throw.
        return (AudioSource)typeof(CarCrashSnd).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(snd);
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        // Compares by distance within 0.01, since positions go through float quaternion maths.
        Assert.InRange(Vector3.Distance(expected, actual), 0, 0.01f);
    }

    [Fact]
    public void LoadingScreenLoadsTheFrontScreen()
    {
        // Raises raceIsOn after the load, so the assertion shows the loading screen clearing it.
        Globals.loadingFrontScreen = true;
        Engine.Load(0);
        Globals.raceIsOn = true;
        float start = Time.time;
        // At most 30 frames (1 s at time scale 1), so a load that never comes fails the assertion
        // instead of looping on.
        for (int i = 0; i < 30 && Application.loadedLevel == 0; i++)
            Engine.Frame();
        Assert.Equal(1, Application.loadedLevel);
        // 0.2 to 0.25 s is 6 or 7 frames of 1/30 s. This holds only at time scale 1, which the
        // tests that change it set back.
        Assert.InRange(Time.time - start, 0.2f, 0.25f);
        Assert.False(Globals.loadingFrontScreen);
        Assert.False(Globals.raceIsOn);
    }

    [Fact]
    public void LoadingScreenLoadsTheTrackWhileTheLabelCycles()
    {
        Globals.loadingFrontScreen = false;
        // Level 3 is expected to end in scene 4, which Scenes.Register names "Track3".
        Globals.level = 3;
        AdmobAd.Instance().ShowBannerAd();
        // The AdmobAd instance lives across tests, so the count is compared with its value before
        // this test.
        int asked = AdmobAd.Instance().interstitialsAsked;
        Engine.Load(0);
        Text label = GameObject.Find("LoadingScreen").GetComponent<LoadingScreenScript>()._loadingLabel;
        List<string> seen = new List<string>();
        for (int i = 0; i < 60 && Application.loadedLevel == 0; i++)
        {
            Engine.Frame();
            // Skips frames before the script first writes the label, and the frame that loads the
            // track.
            if (Application.loadedLevel == 0 && label.text != null)
                seen.Add(label.text);
        }
        Assert.Equal(4, Application.loadedLevel);
        Assert.False(AdmobAd.Instance().bannerShown);
        Assert.Equal(asked + 1, AdmobAd.Instance().interstitialsAsked);
        string[] dots = { "Loading", "Loading.", "Loading..", "Loading..." };
        Assert.InRange(seen.Count, 4, 10);
        // Each text must be the next in the cycle, wrapping round. After "Loading..." (index 3)
        // comes dots[(3 + 1) % 4], "Loading".
        for (int i = 1; i < seen.Count; i++)
            Assert.Equal(dots[(Array.IndexOf(dots, seen[i - 1]) + 1) % 4], seen[i]);
    }

    [Fact]
    public void AnyKeyEndsTheIntroAndCountsDownToTheRace()
    {
        CameraFollowAlt cam = Track();
        RaceData race = GameObject.Find("WaypointMaster").GetComponent<RaceData>();
        Transform camObj = cam.transform.Find("CameraObj");
        Assert.Same(race.players[0].transform, cam.target);
        // Before any key the pre-race screen sits at z 1026. startCountDown then moves it to -1
        // and the in-game panel to 1026.
        Assert.Equal(1026, Panel("PreRace").localPosition.z);

        Engine.Frame(KeyCode.Space);
        // Space ends the intro: the animation stops and CameraObj leaves its intro spot (0, 10,
        // -30) for the rig's origin.
        Assert.False(camObj.animation.isPlaying);
        Assert.Equal(Vector3.zero, camObj.localPosition);
        Assert.Equal(-1, Panel("PreRace").localPosition.z);
        Assert.Equal(1026, Panel("InGame").localPosition.z);
        Assert.All(race.players, p => Assert.True(p.engineRunning));
        UILabel countDown = Globals._inGameGui._countDown;
        List<string> shown = new List<string>();
        // 120 frames is 4 s, and the three one-second waits need about 90. The text is recorded
        // whenever it changes, before each frame.
        for (int i = 0; i < 120 && !Globals.raceIsOn; i++)
        {
            if (shown.Count == 0 || shown[shown.Count - 1] != countDown.text)
                shown.Add(countDown.text);
            Engine.Frame();
        }
        Assert.Equal(new string[] { "3", "2", "1" }, shown);

        Engine.Frame(KeyCode.Space);
        // Once the race is on, a further Space leaves the last count, "1", on the label.
        Assert.Equal("1", countDown.text);
    }

    [Fact]
    public void ChaseCameraFollowsBehindAndTogglesSlowMotion()
    {
        CameraFollowAlt cam = Track(KeyCode.Space);
        Engine.Frame();
        // Engine.Frame doesn't apply Program.Main's move along forwardSpeed, so the expected
        // positions assume the car still at the origin, with the camera 6 up and 7 behind.
        AssertNear(new Vector3(0, 6, -7), cam.transform.position);
        Engine.Frame(KeyCode.M);
        // Time scale 0.1 makes each frame 1/300 s of game time.
        Assert.Equal(0.1f, Time.timeScale);
        Engine.Frame(KeyCode.M);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ChaseCameraStretchesSwingsRoundAndOrbits()
    {
        CameraFollowAlt cam = Track(KeyCode.Space);
        MCar car = Scenes.player;
        car.forwardSpeed = 100;
        Engine.Frame();
        // At forwardSpeed 100 the camera is expected 1.5 units further back, 8.5 behind.
        AssertNear(new Vector3(0, 6, -8.5f), cam.transform.position);

        car.forwardSpeed = -20;
        // About 3.3 s of reversing. The camera should swing round to yaw 180 and sit 6.7 in front
        // of the car.
        Frames(100);
        Assert.InRange(cam.transform.eulerAngles.y, 179.9f, 180.1f);
        AssertNear(new Vector3(0, 6, 6.7f), cam.transform.position);

        // 5 s at 50 degrees a second, less the damping's lag.
        car.forwardSpeed = 0;
        car.dead = true;
        Frames(150);
        Assert.InRange(cam.transform.eulerAngles.y, 225, 245);
        Assert.Equal(12, cam.transform.position.y, 3);
    }

    [Fact]
    public void ChaseCameraIsPulledInFrontOfTrackGeometry()
    {
        CameraFollowAlt cam = Track(KeyCode.Space);
        GameObject wall = new GameObject("Wall") { layer = LayerMask.NameToLayer("Track") };
        wall.AddComponent<BoxCollider>();
        // A 1 by 1 by 1 box on the Track layer, spanning y 3.5 to 4.5 and z -4.5 to -3.5, between
        // the car and the camera's resting point (0, 6, -7).
        wall.transform.localPosition = new Vector3(0, 4, -4);
        Engine.Frame();
        // The ray from the look point enters the box at (0, 3.75, -3.5).
        float lift = 1.2f * (7 - new Vector3(0, 3.75f, -3.5f).magnitude);
        // The entry point is 5.13 from the origin, so lift is 1.2 × (7 − 5.13) ≈ 2.24 and the
        // camera is expected near (0, 5.99, -3.5).
        AssertNear(new Vector3(0, 3.75f + lift, -3.5f), cam.transform.position);
    }

    [Fact]
    public void NitroWidensTheViewAndDrawsTheLinesUntilItEnds()
    {
        CameraFollowAlt cam = Track(KeyCode.Space);
        MCar car = Scenes.player;
        Camera view = cam.transform.Find("CameraObj").GetComponent<Camera>();
        UISprite lines = Globals._inGameGui._nitroLines;
        car.forwardSpeed = 100;
        car.nitroUsing = 1;
        // 35 frames is about 1.17 s of nitro. The view should have widened from 60 to 75, with the
        // lines fully opaque.
        Frames(35);
        Assert.Equal(75, view.fov, 3);
        Assert.True(lines.gameObject.activeInHierarchy);
        Assert.Equal(1, lines.alpha, 3);

        car.nitroUsing = 0;
        // Within 20 frames of the nitro ending, the view should be back at 60 and the lines
        // hidden.
        Frames(20);
        Assert.Equal(60, view.fov, 3);
        Assert.False(lines.gameObject.activeInHierarchy);
    }

    [Fact]
    public void HoodViewSitsInTheCarAndCSwitchesBack()
    {
        CameraFollowAlt cam = Track(KeyCode.Space);
        Camera view = cam.transform.Find("CameraObj").GetComponent<Camera>();
        cam.target.localPosition = new Vector3(5, 0, 0);
        // The target is moved to (5, 0, 0), turned 90 degrees about y, and the view widened to 70.
        // The hood view must follow that pose and set the field of view back to 60.
        cam.target.localRotation = Quaternion.Euler(0, 90, 0);
        view.fov = 70;
        Engine.Frame(KeyCode.C);
        Assert.Equal(CameraFollowAlt.camType.Hood, cam.cameraView);
        Assert.Equal(60, view.fov);
        AssertNear(new Vector3(5.177f, 0.7f, -0.02f), cam.transform.position);
        Assert.Equal(90, cam.transform.eulerAngles.y, 2);

        Engine.Frame(KeyCode.C);
        Assert.Equal(CameraFollowAlt.camType.Behind, cam.cameraView);
    }

    [Fact]
    public void CarPlaysCrashSkidAndNitroSounds()
    {
        Track();
        CarCrashSnd snd = PlayerSounds();
        AudioSource crash = Source(snd, "AS_crash"), nitro = Source(snd, "AS_nitro");
        // A crash of 15 is expected to pick the low clip at volume 0.75.
        snd.playCrashSnd(15);
        Assert.Same(snd.crashSndLO, crash.clip);
        Assert.Equal(0.75f, crash.volume, 3);
        snd.playTireSnd();
        // The skid clip is 10 s long, so after Play the source counts as playing until Time.time
        // passes Play's time plus 10.
        Assert.True(Source(snd, "AS_skid").isPlaying);

        Scenes.player.nitroUsing = 1;
        Engine.Frame();
        Assert.True(nitro.isPlaying);
        Scenes.player.nitroUsing = 0;
        // Two frames after the nitro ends, its source must be stopped and nitroStop played once;
        // playNitroEmpty then adds a second one-shot.
        Frames(2);
        Assert.False(nitro.isPlaying);
        Assert.Equal(new AudioClip[] { snd.nitroStop }, nitro.oneShots);
        snd.playNitroEmpty();
        Assert.Equal(2, nitro.oneShots.Count);
    }

    [Fact]
    public void CrashPicksItsClipAndSkidFadesInAndStops()
    {
        Track();
        CarCrashSnd snd = PlayerSounds();
        AudioSource crash = Source(snd, "AS_crash"), skid = Source(snd, "AS_skid");
        // A crash of 60 picks the high clip at 0.9. A crash of 15 straight after, with no frame
        // between, must not replace it.
        snd.playCrashSnd(60);
        Assert.Same(snd.crashSndHI, crash.clip);
        Assert.Equal(0.9f, crash.volume, 3);
        snd.playCrashSnd(15);
        Assert.Same(snd.crashSndHI, crash.clip);

        snd.playTireSnd();
        // Three frames in, the skid volume is expected at 0.3, and at 0.5 after twenty more frames
        // with the skid renewed each frame.
        Frames(3);
        Assert.Equal(0.3f, skid.volume, 3);
        for (int i = 0; i < 20; i++)
        {
            snd.playTireSnd();
            Engine.Frame();
        }
        Assert.Equal(0.5f, skid.volume, 3);
        Engine.Frame();
        Assert.True(skid.isPlaying);
        Frames(2);
        // Once playTireSnd stops being called, the skid still plays one frame and is stopped
        // within the next two.
        Assert.False(skid.isPlaying);

        snd.playTireSnd();
        Globals.soundEnabled = false;
        // With sound off, skid and crash must both be silent afterwards, though the skid was
        // started with sound on just before.
        snd.playTireSnd();
        snd.playCrashSnd(15);
        Assert.False(skid.isPlaying);
        Assert.False(crash.isPlaying);
        // Turned back on for the tests that follow.
        Globals.soundEnabled = true;
    }

    [Fact]
    public void EndRaceTableShowsARacersTimes()
    {
        Track();
        EndRaceTable table = Panel("EndRacePanel").GetComponent<EndRaceTable>();
        // Fills row racer2. formatTime truncates, so 83.456 s is 8345 hundredths, "1:23.45", and
        // 59.999 s is 5999, "0:59.99".
        table.setTime(2, 83.456f, 59.999f, "car2");
        Transform row = table.transform.Find("racer2");
        Assert.Equal("car2", row.Find("ico").GetComponent<UISprite>().spriteName);
        Assert.Equal("1:23.45", row.Find("lbl_time").GetComponent<UILabel>().text);
        Assert.Equal("0:59.99", row.Find("lbl_bestlap").GetComponent<UILabel>().text);
    }

    [Fact]
    public void FinishingARaceShowsTheEndRaceTable()
    {
        Track();
        AdmobAd.Instance().HideBannerAd();
        // A finish should hide the touch input, send the in-game panel to z -1, bring the end
        // table to (0, 115, 1026) and show the banner again.
        Globals.playerFinishedRace();
        Assert.True(Globals.playerFinished);
        Assert.False(Globals._inGameGui._TouchInput.activeInHierarchy);
        Assert.Equal(-1, Panel("InGame").localPosition.z);
        Assert.Equal(new Vector3(0, 115, 1026), Panel("EndRacePanel").localPosition);
        Assert.True(AdmobAd.Instance().bannerShown);
    }

    [Fact]
    public void FinishingATimeTrialSaysWellDoneAndShowsTheTime()
    {
        Track();
        GameObject.Find("WaypointMaster").GetComponent<RaceData>().raceType = RaceData.RaceType.TimeTrial;
        Globals.playerFinishedRace();
        Assert.Equal("Well done!", Panel("GoodNews/Label").GetComponent<UILabel>().text);
        Assert.Equal(1026, Panel("InGame/Time").localPosition.z);
        // In a time trial the in-game time stays shown and the end table stays at z 0.
        Assert.Equal(0, Panel("EndRacePanel").localPosition.z);
    }

    [Fact]
    public void BadNewsTakesOverTheScreen()
    {
        Track();
        Globals.displayBadNewsMessage("Wrecked", "Race lost");
        Assert.Equal(1026, Panel("BadNews").localPosition.z);
        Assert.Equal(-1, Panel("Notification").localPosition.z);
        Assert.Equal("Wrecked", Panel("BadNews/LabelSmall").GetComponent<UILabel>().text);
        Assert.Equal("Race lost", Panel("BadNews/Label").GetComponent<UILabel>().text);
        Assert.Equal(-1, Panel("InGame").localPosition.z);
        Assert.False(Panel("TouchPanel").gameObject.activeInHierarchy);
        // Exactly one one-shot: the lostrace clip that Scenes.Track put at _sfx[0].
        Assert.Equal(new AudioClip[] { Globals._inGameGui._sfx[0] }, Globals._inGameGui.GetComponent<AudioSource>().oneShots);
    }

    [Fact]
    public void MessagesKeepTheUIAndStayQuietWhenAsked()
    {
        Track(KeyCode.Space);
        Globals.soundEnabled = false;
        // The last argument false keeps the in-game panel and touch input in place. With sound
        // off, no one-shot may be played, and soundEnabled stays off after this test.
        Globals.displayBadNewsMessage("Wrecked", "Race lost", false);
        Globals.displayGoodNewsMessage("Lap record", false);
        Assert.Equal(1026, Panel("InGame").localPosition.z);
        Assert.True(Panel("TouchPanel").gameObject.activeInHierarchy);
        Assert.Empty(Globals._inGameGui.GetComponent<AudioSource>().oneShots);
    }

    [Fact]
    public void StartAndRestartResetTheRaceAndGoThroughTheLoadingScreen()
    {
        // Both entry points must pass the same checks, each from a fresh track with the race on
        // and finished.
        foreach (Action start in new Action[] { Globals.StartRace, Globals.restartRace })
        {
            Track(KeyCode.Space);
            Globals.raceIsOn = Globals.playerFinished = true;
            start();
            // One frame lets the requested load take place at the frame's end.
            Engine.Frame();
            Assert.Equal("LoadingScreen", Application.loadedLevelName);
            Assert.False(Globals.raceIsOn || Globals.playerFinished);
            Assert.True(Globals.introCameraView);
        }
    }

    [Fact]
    public void PauseTimeScaleAndVolumeRules()
    {
        Time.timeScale = 0.1f;
        // Without true, unpause leaves the slow-motion scale of 0.1 in place.
        Globals.unpause();
        Assert.Equal(0.1f, Time.timeScale);
        Globals.unpause(true);
        Assert.Equal(1, Time.timeScale);

        Globals.setVolume(0.5f);
        Assert.False(Globals.getMuted());
        Globals.setVolume(0);
        Assert.True(Globals.getMuted());
        // Volume goes back to 1 so that later tests aren't muted.
        Globals.setVolume(1);
    }

    [Fact]
    public void MinimapIsTheTracksOnceTheFrontScreenIsPast()
    {
        Globals.loadingFrontScreen = false;
        Globals.level = 10;
        // Resources.Load gives a texture only where Resources/<name>.png lies beside the test
        // build, so these checks need those image files.
        Assert.Equal("minimapTrack10", Globals.getRacePathTex().name);
        Globals.level = 11;
        Assert.Equal("minimapNoPath", Globals.getRacePathTex().name);
        Globals.loadingFrontScreen = true;
        Globals.level = 3;
        Assert.Equal("minimapNoPath", Globals.getRacePathTex().name);
    }

    [Fact]
    public void GradientRunsFromTopToBottom()
    {
        // Made outside Engine.Load, so its Awake runs at once. The object stays in Engine.objects
        // until the next load.
        Gradient gradient = new GameObject("Label").AddComponent<Gradient>();
        List<UIVertex> quad = Program.Draw(gradient);
        // Vertical by default: the top-left corner (index 3, y 30) is white and the bottom-left
        // (index 0) black.
        Assert.Equal((Color32)Color.white, quad[3].color);
        Assert.Equal((Color32)Color.black, quad[0].color);
        // An empty vertex list must not throw.
        gradient.ModifyVertices(new List<UIVertex>());
    }

    [Fact]
    public void GradientRunsLeftToRightShiftsClampedAndRestsWhenInactive()
    {
        Gradient gradient = new GameObject("Label").AddComponent<Gradient>();
        gradient.GradientType = Gradient.Type.Horizontal;
        List<UIVertex> quad = Program.Draw(gradient);
        Assert.Equal((Color32)Color.white, quad[0].color);
        Assert.Equal((Color32)Color.black, quad[1].color);

        gradient.GradientType = Gradient.Type.Vertical;
        gradient.Offset = 0.5f;
        quad = Program.Draw(gradient);
        Assert.Equal((Color32)Color.black, quad[0].color);
        // Offset 0.5 keeps the bottom black and brings the top to half white. 0.5 × 255 = 127.5,
        // truncated by the byte casts to 127.
        Assert.Equal(127, quad[3].color.r);

        gradient.enabled = false;
        // A disabled effect leaves the vertices untouched, at the default Color32.
        Assert.Equal(new Color32(), Program.Draw(gradient)[3].color);
    }
}
