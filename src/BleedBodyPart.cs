/*
 * About a second after this part appears, casts a 1-unit ray straight down every 0.3 s until the
 * 5-second mark. It places one blood splatter through GameManager where the ray first hits
 * something in bloodSplatterRaycastMask. numBloodSpills caps it at a single splatter, and
 * MethodManager drives the timing.
 */
using UnityEngine;

public class BleedBodyPart : MonoBehaviour
{
    public LayerMask bloodSplatterRaycastMask;
    Collider[] colliders;

    float timeSinceAwake;
    float timeSinceLastBloodSpill;

    int numBloodSpills;
	
    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    void OnDestroy()
    {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    void UpdateFast ()
    {
        timeSinceAwake += Time.deltaTime;
        timeSinceLastBloodSpill += Time.deltaTime;

        if (timeSinceAwake > 1f && timeSinceAwake < 5 && timeSinceLastBloodSpill > 0.3f && numBloodSpills < 1)
        {
            // The timer resets even when the ray misses, so the tries fall about 0.3 s apart, near
            // 1.3 s, 1.6 s and so on.
            timeSinceLastBloodSpill = 0;
            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.down, out hit, 1f, bloodSplatterRaycastMask))
            {
                numBloodSpills++;
                GameManager.Instance.createSplatter (hit.point, hit.normal, true, null, 0f);
            }
        }
    }
}
