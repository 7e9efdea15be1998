/*
 * Draws a laser line from a start point and places a hit marker where the line meets geometry.
 * Awake tints the line and its child effects, Start registers UpdateFast with MethodManager, and
 * OnDestroy unregisters it. A full sight raycasts on every call while a player exists, and casts
 * from the camera when aiming down sights. A simple sight raycasts at most about twice a second
 * and draws a straight line of the last measured length.
 */
using System;
using UnityEngine;

public class LaserSight : MonoBehaviour {
    public Transform laserStartPoint;
    public Transform laserHit;
    public bool simple = false;
    public Color laserColor;
    public Color flareColor;

    private bool perfectPlayerAccurate = false;

    LineRenderer mLineRenderer;
    // used for simple laser sights. only uses raycast for detecting the actual line distance once every half second
    private float lastDistance = 100;

    Vector3 originalAngles;

    private float timeSinceRaycast = 0;
    Transform _transform;

    // Use this for initialization
    void Awake () {
        _transform = transform;
        mLineRenderer = GetComponent<LineRenderer>();
        // The line fades from the laser colour at alpha 0.35 at its start to fully transparent at
        // its end.
        mLineRenderer.SetColors(new Color(laserColor.r, laserColor.g, laserColor.b, 0.35f), new Color(laserColor.r, laserColor.g, laserColor.b, 0f));
        // Relies on child order: child 1 carries the LensFlare and the first child of child 3
        // carries the tinted renderer.
        transform.GetChild(1).GetComponent<LensFlare>().color = flareColor;
        transform.GetChild(3).GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor", new Color(laserColor.r, laserColor.g, laserColor.b, 0.63f));
    }

    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    public void SetAimingDownSights(bool ads)
    {
        perfectPlayerAccurate = ads;
    }

    void OnDestroy()
    {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
        {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }
	
	// called by the method manager
	void UpdateFast () {
        // Registration stays in place while the sight is disabled, so this guard is what stops the
        // work.
        if (!gameObject.activeInHierarchy ||!enabled)
        {
            return;
        }

        timeSinceRaycast += Time.deltaTime;

        mLineRenderer.SetPosition(0, laserStartPoint.position);

        if (GameManager.playerScript && !simple)
        {
            // make sure to reset these values for the non simple raycast
            timeSinceRaycast = 0;
            // The field is overwritten here on each call, so a value from SetAimingDownSights
            // lasts only until the next full-sight update.
            perfectPlayerAccurate = GameManager.playerScript.actuallyAimingDownSights;
            // when the player is ADS, make sure to use the camera ray for the start, as well as the gun forward for the end, in case of recoil
            RaycastHit hit;
            Vector3 origin = Vector3.zero;
            Vector3 dir = Vector3.one;
            if (perfectPlayerAccurate)
            {
                // Euler angles are summed before the rotation is built, so a gun offset of (-2, 0,
                // 0) on a camera at (10, 30, 0) casts along (8, 30, 0).
                dir = Quaternion.Euler(GameManager.playerScript.cameraTransform.eulerAngles + GameManager.playerScript.getGunAngles()) * Vector3.forward;
                origin = GameManager.playerScript.cameraTransform.position;
            }
            else
            {
                dir = laserStartPoint.forward;
                origin = laserStartPoint.position;
            }

            if (Physics.Raycast(origin, dir, out hit, 200, GameManager.playerScript.aimMask))
            {
                mLineRenderer.SetPosition(1, hit.point);
                laserHit.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                laserHit.position = hit.point;
                if (!laserHit.gameObject.activeSelf)
                {
                    laserHit.gameObject.SetActive(true);
                }
                lastDistance = hit.distance;
            }
            else
            {
                // On a miss the end point is 500 units along the ray, measured from the player's
                // position rather than from the ray origin.
                mLineRenderer.SetPosition(1, GameManager.playerScript.transform.position + dir * 500);
                if (laserHit.gameObject.activeSelf)
                {
                    laserHit.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            float distance = 500;
            if (simple)
            {
                // Time adds up across calls, so at 60 calls a second the 31st call is the first to
                // pass 0.5.
                if (timeSinceRaycast > 0.5f)
                {
                    timeSinceRaycast = 0;
                    RaycastHit hit;
                    Vector3 origin = laserStartPoint.position;
                    Vector3 dir = laserStartPoint.forward;
                    if (GameManager.playerScript && Physics.Raycast(origin, dir, out hit, 200, GameManager.playerScript.aimMask))
                    {
                        mLineRenderer.SetPosition(1, hit.point);
                        laserHit.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                        laserHit.position = hit.point;
                        if (!laserHit.gameObject.activeSelf)
                        {
                            laserHit.gameObject.SetActive(true);
                        }
                        lastDistance = hit.distance;
                    }
                    else if (GameManager.playerScript)
                    {
                        // A miss leaves lastDistance unchanged, so the line keeps the length of
                        // the last hit.
                        mLineRenderer.SetPosition(1, GameManager.playerScript.transform.position + dir * 500);
                        if (laserHit.gameObject.activeSelf)
                        {
                            laserHit.gameObject.SetActive(false);
                        }
                    }
                }

                distance = lastDistance;
            }
            // Whatever end point was set above, this branch ends with a straight line along the
            // start point's forward axis, lastDistance long for a simple sight and 500 units
            // otherwise.
            mLineRenderer.SetPosition(1, laserStartPoint.position + laserStartPoint.forward * distance);
            // A simple sight keeps the marker its last raycast placed.
            if (!simple && laserHit.gameObject.activeSelf)
            {
                laserHit.gameObject.SetActive(false);
            }
        }
    }
}
