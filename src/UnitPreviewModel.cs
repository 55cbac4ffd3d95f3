/*
 * Tints a placement preview and tracks whether it touches a unit. SetValid and SetInvalid swap the
 * material on every child mesh, while trigger enter and exit events from colliders on unitsLayer
 * count the units touched, and Overlapping holds while any is.
 */
using UnityEngine;

public class UnitPreviewModel : MonoBehaviour
{
    [SerializeField] private Material validMaterial;
    [SerializeField] private Material invalidMaterial;
    [SerializeField] private LayerMask unitsLayer;

    /// <summary>
    /// This array is filled in Start, so SetValid and SetInvalid work only after Start has run.
    /// </summary>
    private MeshRenderer[] meshes;
    public bool Overlapping => overlappedUnits > 0;
    private int overlappedUnits;

    private void Start()
    {
        meshes = GetComponentsInChildren<MeshRenderer>();
    }

    public void SetValid()
    {
        foreach (var mesh in meshes)
            mesh.material = validMaterial;
    }

    public void SetInvalid()
    {
        foreach (var mesh in meshes)
            mesh.material = invalidMaterial;
    }

    private void OnTriggerEnter(Collider other)
    {
        // A collider on layer 8 gives bit 256, and the test passes only when that bit is set in
        // unitsLayer.
        if ((1 << other.gameObject.layer & unitsLayer) != 0)
            overlappedUnits++;
    }

    private void OnTriggerExit(Collider other)
    {
        if ((1 << other.gameObject.layer & unitsLayer) != 0)
            overlappedUnits--;
    }
}
