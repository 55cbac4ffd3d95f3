using System.Collections;
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;

/// <summary>
/// Moves the follow anchor to the weighted centroid of all pullers plus the cursor's point on the
/// ground plane.
/// </summary>
public class CameraRig : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] private Transform anchor;
    [SerializeField] private CinemachineCamera virtualCamera;

    private CinemachineFollow cinemachineFollow;

    [Header("Pullers")]
    [SerializeField] private List<CameraPuller> pullers = new List<CameraPuller>();
    [SerializeField] private float cursorWeight = 1;

    [Header("Cursor")]
    [SerializeField] private Transform cursorPlane;

    /// <summary>
    /// Last instance to wake wins; the static Add and Remove calls need it set before any anchor
    /// starts.
    /// </summary>
    private static CameraRig Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        cinemachineFollow = virtualCamera.GetComponent<CinemachineFollow>();
    }

    void Update()
    {
        // Compute centroid
        Vector3 centroid = Vector3.zero;
        float totalWeight = 0;

        // Each puller adds position times weight, so a weight of 2 pulls twice as hard as a weight
        // of 1. A destroyed target pulls from where it was last seen while it fades out.
        foreach (CameraPuller puller in pullers)
        {
            if (puller.target != null) puller.position = puller.target.position;
            centroid += puller.position * puller.weight;
            totalWeight += puller.weight;
        }

        // Cursor position on floor
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Plane groundPlane = new Plane(Vector3.up, cursorPlane.position);

        // A ray parallel to or pointing away from the plane misses, and then the cursor adds no
        // weight this frame.
        if (groundPlane.Raycast(ray, out float distance))
        {
            Vector3 cursorPos = ray.GetPoint(distance);
            centroid += cursorPos * cursorWeight;
            totalWeight += cursorWeight;
        }

        // Average by total weight
        if (totalWeight > 0)
            centroid /= totalWeight;
        else
            return;

        // === POSITIONING === //
        anchor.position = centroid;
    }

    // ADD / REMOVE ANCHORS

    public static void AddAnchor(Transform target, float weight)
    {
        // Duplicates are not checked, so a transform added twice counts twice in the centroid.
        Instance.pullers.Add(new CameraPuller() 
        { 
            target = target,
            weight = weight 
        });
    }

    public static void TryRemoveAnchor(Transform target)
    {
        for (int i = 0; i < Instance.pullers.Count; i++)
        {
            if (Instance.pullers[i].target != target)
                continue;

            // Only the first matching puller is faded out.
            Instance.StartCoroutine(Instance.SmoothRemoveAnchor(Instance.pullers[i], 1));
            break;
        }
    }

    /// <summary>
    /// Fades the weight toward zero over the given duration, then removes the puller.
    /// </summary>
    IEnumerator SmoothRemoveAnchor(CameraPuller puller, float duration)
    {
        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            // Lerping from the current weight with a rising fraction makes the fade ease out,
            // reaching zero once time reaches duration.
            puller.weight = Mathf.Lerp(puller.weight, 0, time / duration);
            yield return null;
        }
        pullers.Remove(puller);
    }

    // VIRTUAL CAMERA OFFSET

    Vector3 initialCinemachineOffset = Vector3.zero;

    /// <summary>
    /// The first call captures the follow offset; later calls push the camera along that direction
    /// by distance, so 0 restores it.
    /// </summary>
    public void SetVirtualCameraOffset(float distance)
    {
        if (initialCinemachineOffset == Vector3.zero)
        {
            initialCinemachineOffset = cinemachineFollow.FollowOffset;
        }

        cinemachineFollow.FollowOffset = initialCinemachineOffset + initialCinemachineOffset.normalized * distance;
    }
}

/// <summary>
/// One weighted target in the camera centroid.
/// </summary>
[System.Serializable]
class CameraPuller
{
    public Transform target;
    public float weight;
    public Vector3 position;
}
