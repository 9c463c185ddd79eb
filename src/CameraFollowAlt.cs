/*
 * Positions a camera rig every late update around a target car. While Globals.introCameraView is
 * set, it only waits for any key press, then stops the child camera's animation, resets its local
 * pose, starts the GUI countdown and calls startEngine on each racer listed in RaceData. In Behind
 * view it trails the target at a speed-dependent distance with damped yaw, and pulls in when a ray
 * from the look point toward the rig hits a surface. It orbits once the player has finished or the
 * car is dead, and widens the field of view while nitro is used. Hood view copies the target's
 * pose with a fixed local offset. Start caches the GUI, car and camera that LateUpdate relies on.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class CameraFollowAlt : MonoBehaviour
{
    public enum camType
    {
        Behind,
        Hood
    }
    public float camIntroDistMax = 40;

    public float camdistintro;
    public Transform target;
    public float distance = 7.0f;
    /// <summary>
    /// Working follow distance, recomputed each Behind frame as distance plus a speed bonus.
    /// </summary>
    float dist2 = 7.0f;
    public float MinDistance = 5.0f;
    public float MaxDistance = 20.0f;
    public float DistanceIncrements = 0.1f;
    public float height = 6.0f;
    public float MinHeight = 3.0f;
    public float MaxHeight = 10.0f;
    public float HeightIncrements = 0.5f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
    public float targetHeight = 1.5f;
    /// <summary>
    /// Divisor for the speed ratio in the distance bonus; Start replaces it with the car's
    /// highSpeed.
    /// </summary>
    protected float hiSpeed = 100;
    public camType cameraView;
    /// <summary>
    /// Orbit angle in degrees, accumulated while the player is stopped; it is never reset in this
    /// class.
    /// </summary>
    protected float cameraRotateing = 0;
    protected MCar _car;
    /// <summary>
    /// Ramp from 0 to 1 that scales the nitro FOV effect; it rises by 1 per second with nitro and
    /// falls by 2 per second without.
    /// </summary>
    protected float nitroFovTime = 0f;
    private inGameGui _GUI;
    private Camera _cam;
    /// <summary>
    /// Last frame's FOV amount, compared each frame to skip repeated FOV and GUI updates and to
    /// detect the drop back to zero.
    /// </summary>
    private float _lastAm = 0;

    void Start()
    {
        Globals.introCameraView = true;

        _GUI = GameObject.Find("_InGameGUI").GetComponent<inGameGui>();
        if (!_GUI)
            Debug.LogError("GUI je NULL");

        _GUI._predraceScreen.localPosition = new Vector3(0, 0, 1026);
        _GUI._inGameGUI.localPosition = new Vector3(0, 0, -1);

        // With no target assigned, the rig follows the first entry of RaceData.players on the
        // WaypointMaster object.
        if (!target)
            target = GameObject.Find("WaypointMaster").GetComponent<RaceData>().players[0].transform;

        if (target)
        {
            _car = target.GetComponent<MCar>();
            hiSpeed = _car.highSpeed;
        }

        _cam = transform.FindChild("CameraObj").GetComponent<Camera>();
    }

    /// <summary>
    /// Toggles between the two views; both branches set fov back to 60, which also drops any nitro
    /// widening.
    /// </summary>
    public void SwitchViews()
    {
        switch (cameraView)
        {
            case camType.Behind:
                cameraView = camType.Hood;
                _cam.fov = 60;
                break;
            case camType.Hood:
                cameraView = camType.Behind;
                _cam.fov = 60;
                break;
        }
    }

    void LateUpdate()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            SwitchViews();
        }

        // During the intro, every frame returns here, so no following happens until the flag is
        // cleared; the C key above still switches views.
        if (Globals.introCameraView)
        {
            if (Input.anyKeyDown)
            {
                Transform kamera = transform.FindChild("CameraObj");
                kamera.animation.Stop();
                kamera.localPosition = Vector3.zero;
                kamera.localEulerAngles = Vector3.zero;

                _GUI.startCountDown();

                // Assumes RaceData.players holds at least Globals.numberOfPlayers entries.
                for (int i = 0; i < Globals.numberOfPlayers; i++)
                {
                    GameObject.Find("WaypointMaster").GetComponent<RaceData>().players[i].startEngine();
                }

            }
            return;
        }

        if (cameraView == camType.Behind)
        {
            bool playerStop = false;
            // A finished player or a dead car switches the Behind view into the slow orbit below
            // and disables the ground check.
            if (Globals.playerFinished || _car.dead)
                playerStop = true;

              if (_car)
            {
                // Example: distance 7, forwardSpeed 50 and hiSpeed 100 give dist2 = 7 + 0.5 * 1.5
                // = 7.75.
                dist2 = distance + (_car.forwardSpeed / hiSpeed) * 1.5f;
            }

            if (!target)
                return;

            //slomo
            if (Input.GetKeyDown(KeyCode.M))
            {
                if (Time.timeScale == 1)
                    Time.timeScale = 0.1f;
                else
                    Time.timeScale = 1;
            }

            float wantedRotationAngle = target.eulerAngles.y;
            // Reversing faster than 15 flips the wanted yaw by 180 degrees, so the camera trails
            // the direction of travel.
            if (_car.forwardSpeed < -15)
                wantedRotationAngle += 180;

            float wantedHeight = target.position.y + height;
            float currentRotationAngle = transform.eulerAngles.y;
            float currentHeight = this.transform.position.y;

            if (playerStop)
            {
                // The orbit adds 50 degrees per second to the target's yaw and doubles the height
                // above the target.
                wantedRotationAngle = target.eulerAngles.y + cameraRotateing;
                wantedHeight = target.position.y + height * 2;
                cameraRotateing += Time.deltaTime * 50;
            }

            // Damp the rotation around the y-axis
            currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
            // Height is not damped; it snaps to the wanted height each frame.
            currentHeight = wantedHeight;

            // Convert the angle into a rotation
            Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

            transform.position = target.position;
            // Places the rig dist2 units back along the damped yaw from the target; the next line
            // then overrides Y with the computed height.
            transform.position -= currentRotation * Vector3.forward * dist2;

            transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

            // Always look at the target
            Vector3 dir = target.position;
            dir.y += targetHeight;
            transform.LookAt(dir);

            //Camera check Ground
            int layers = 1024;
            RaycastHit hit;
            // The ray runs from the look point back toward the rig, as long as the gap between
            // them, so only geometry between car and camera counts.
            if (!playerStop && Physics.Raycast(dir, -transform.forward, out hit, Vector3.Distance(transform.position, dir), layers))
            {
                Vector3 hkP = hit.point;

                Vector3 th = target.position - hkP;
                // The pulled-in point is lifted by 1.2 times the lost distance; example: dist2
                // 7.75 and a hit 4 units from the target give lM 3.75 and a lift of 4.5.
                float lM = dist2 - th.magnitude;
                hkP.y += lM * 1.2f;

                transform.position = hkP;

                transform.LookAt(dir);
            }

            if (_car.nitroUsing > 0)
            {
                nitroFovTime += Time.deltaTime;
                if (nitroFovTime > 1.0f)
                    nitroFovTime = 1.0f;
            }
            else
            {
                nitroFovTime -= Time.deltaTime * 2;
                if (nitroFovTime < 0)
                    nitroFovTime = 0;
            }

            // Example: forwardSpeed 100 at full ramp gives amm 1 and fov 75; at speed 50 and ramp
            // 0.5, amm is 0.25 and fov 63.75.
            float amm = _car.forwardSpeed / 100 * nitroFovTime;
            if (_lastAm != amm)
            {
                _cam.fov = 60 + (15 * amm);
                Globals._inGameGui.updateNitroLines(amm);
            }

            // Disables the nitro lines once, on the frame the amount first returns to zero.
            if (_lastAm != 0 && amm == 0)
            {
                Globals._inGameGui.disableNitroLines();
            }
            _lastAm = amm;
        }
        else if (cameraView == camType.Hood)
        {
            transform.rotation = target.rotation;
            transform.position = target.position;
            // Translate works in the target's local space here, so the offset (0.02, 0.7, 0.177)
            // sits up and slightly forward of the car's pivot.
            transform.Translate(new Vector3(0.04f, 1.4f, 0.354241f) * 0.5f);
        }
    }
}
