/*
 * Moves and turns the gun between its resting local pose and the sighting pose stored in gunData
 * over lerpTime seconds. startAim and exitAim record the start time and set the flags. Update then
 * eases the gun toward the aim pose or back to rest. LerpPos and LerpRot clear both flags once the
 * elapsed fraction reaches 1, which stops Update from driving the transform.
 */
using UnityEngine;

public class Sights : MonoBehaviour
{
    [SerializeField] private GunData gunData;

    public float lerpTime = 0.25f;

    float timeStartedLerping;

    bool startLerpAim, stopLerpAim;

    Vector3 currentPos;
    Vector3 newPos;

    Quaternion currentRot;
    Quaternion newRot;

    private void Start()
    {
        currentPos = transform.localPosition;
        newPos = gunData.sightingPos;

        currentRot = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
        newRot = gunData.sightingRot;
    }

    private void Update()
    {
        // The !stopLerpAim check makes exiting win, because exitAim leaves startLerpAim set;
        // without it both blocks would run in the same frame.
        if(startLerpAim && !stopLerpAim)
        {
            transform.localPosition = LerpPos(currentPos, newPos, timeStartedLerping, lerpTime);
            transform.localRotation = LerpRot(currentRot, newRot, timeStartedLerping, lerpTime);
        }

        if(stopLerpAim)
        {
            // The return always starts from the full aim pose, whatever pose the gun had reached
            // when exitAim was called.
            transform.localPosition = LerpPos(newPos, currentPos, timeStartedLerping, lerpTime);
            transform.localRotation = LerpRot(newRot, currentRot, timeStartedLerping, lerpTime);
        }
    }

    public void startAim()
    {
        timeStartedLerping = Time.time;
        startLerpAim = true;
        stopLerpAim = false;
    }

    public void exitAim()
    {
        // Restarting the clock gives the return trip a full lerpTime.
        timeStartedLerping = Time.time;
        stopLerpAim = true;
    }

    /// <summary>
    /// Returns the point at the elapsed fraction of lerpTime since timeStartedLerping. The
    /// parameters shadow the fields with the same names.
    /// </summary>
    public Vector3 LerpPos(Vector3 startPos, Vector3 endPos, float timeStartedLerping, float lerpTime = 1)
    {
        float timeSinceStarted = Time.time - timeStartedLerping;
        //percentage where 0 is start value and 1 is end
        float percentageComplete = timeSinceStarted / lerpTime;

        Vector3 result = Vector3.Lerp(startPos, endPos, percentageComplete);

        // Clearing both flags stops Update. LerpRot runs the same check against the same clock, so
        // the position and the rotation finish together.
        if(percentageComplete >= 1)
        {
            startLerpAim = false;
            stopLerpAim = false;
        }

        return result;
    }

    public Quaternion LerpRot(Quaternion startRot, Quaternion endRot, float timeStartedLerping, float lerpTime = 1)
    {
        float timeSinceStarted = Time.time - timeStartedLerping;
        float percentageComplete = timeSinceStarted / lerpTime;

        Quaternion result = Quaternion.Lerp(startRot, endRot, percentageComplete);

        if (percentageComplete >= 1)
        {
            startLerpAim = false;
            stopLerpAim = false;
        }

        return result;
    }
}
