/*
 * Registers this object's transform as a weighted camera anchor while enabled, and starts its
 * removal when disabled.
 */
using UnityEngine;

public class CameraAnchor : MonoBehaviour
{
    [SerializeField] private float weight;

    void OnEnable()
    {
        CameraRig.AddAnchor(transform, weight);
    }

    void OnDisable()
    {
        CameraRig.TryRemoveAnchor(transform);
    }
}
