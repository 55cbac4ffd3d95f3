/*
 * Builds fence walls between pairs of transforms and draws them with GPU instancing. At Start,
 * each wall is cut into equal segments about meshWidth long, and one transform matrix is stored
 * per segment. Update draws all stored matrices in a single instanced call every frame. Per-wall
 * modifiers can be multiplied into each segment's matrix, and walls flagged for collisions get a
 * child object with a box collider spanning their two points. Matrices are built only at Start, so
 * moving the endpoint transforms afterwards does not move the drawn fence.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProceduralFence : MonoBehaviour
{
    private List<Matrix4x4> wallMatrices = new List<Matrix4x4>();

    [Header("Settings")]
    [SerializeField] private ProceduralWallParams[] walls;
    /// <summary>
    /// Target length of one segment along the wall; each segment is stretched along z by its length
    /// divided by this value.
    /// </summary>
    [SerializeField] private float meshWidth = 1f;

    [Header("Visuals")]
    [SerializeField] private Mesh wallMesh;
    [SerializeField, Space(10)] private Material wallMaterial;

    [Header("Modifiers")]
    [SerializeField] private bool applyModifiers;

    [Header("Collisions")]
    [SerializeField] private bool AutoGenerateCollisions = true;
    [SerializeField] private ProceduralFenceCollisionsSettings collisionsSettings = new ProceduralFenceCollisionsSettings
    {
        thickness = 1f,
        height = 7f,
        verticalOffset = 0f
    };

    void Start()
    {
        GenerateWalls();
        if (AutoGenerateCollisions) GenerateCollisions();
    }

    private Matrix4x4 ConstructModifiersMatrix(ProceduralFenceMeshModifier modifier)
    {
        // Combines translation, rotation as Euler degrees, and scale into one matrix.
        return Matrix4x4.TRS(modifier.translation, Quaternion.Euler(modifier.rotation), modifier.scale);
    }

    private void GenerateWalls()
    {
        // Clearing first makes a repeated call rebuild the list instead of appending to it.
        wallMatrices.Clear();

        if (walls == null || walls.Length == 0)
            return;

        foreach (var wall in walls)
        {
            GenerateWall(wall, ConstructModifiersMatrix(wall.modifiers));
        }
    }

    private void GenerateWall(ProceduralWallParams wall, Matrix4x4 modifiersMatrix)
    {
        // meshWidth serves as the segment length here; a value below 0.01 skips the wall, and a
        // missing endpoint skips only this wall.
        float thickness = meshWidth;
        var startPoint = wall.pointA;
        var endPoint = wall.pointB;

        // HANDLE CASES

        if (thickness < 0.01f) return;
        if (startPoint == null) return;
        if (endPoint == null) return;
        
        // CALCULATIONS
        
        Vector3 start = wall.pointA.position;
        Vector3 end = wall.pointB.position;

        Vector3 direction = Vector3.Normalize(end - start);
        float length = Vector3.Distance(start, end);

        // Rounds length over width to the nearest whole count: length 10.4 with width 1 gives
        // 10.9, so 10 segments; a very short wall still gets one.
        int meshCount = (int)((length + thickness * 0.5f) / thickness);
        meshCount = Mathf.Max(meshCount, 1);

        // Stretches the segments so they fill the wall exactly: (10.4 - 10) / 10 + 1 = 1.04 per
        // segment, and 10 × 1.04 = 10.4.
        float adjustedWidth = (length - thickness * meshCount) / meshCount + thickness;

        // CONSTRUCT WALL FROM MESHES

        for (int i = 0; i < meshCount; i++)
        {
            // MESH GENERATING

            Vector3 meshStart = start + i * adjustedWidth * direction;
            Vector3 meshEnd = start + (i + 1) * adjustedWidth * direction;
            Vector3 midPoint = (meshStart + meshEnd) / 2f;

            // The z scale is segment length over meshWidth (1.04 in the example), and LookRotation
            // points z along the wall.
            float segmentWidth = Vector3.Distance(meshStart, meshEnd) / thickness;
            Vector3 scale = new Vector3(1f, 1f, segmentWidth);

            Matrix4x4 segmentMatrix = Matrix4x4.identity;
            segmentMatrix.SetTRS(midPoint, Quaternion.LookRotation(direction), scale);

            if (applyModifiers)
            {
                // Post-multiplying applies the modifier in the segment's local space before its
                // TRS, so the modifier's translation is also stretched by the segment's scale.
                segmentMatrix *= modifiersMatrix;
            }

            wallMatrices.Add(segmentMatrix);
        }
    }

    void Update()
    {
        RenderWalls();
    }

    private void RenderWalls()
    {
        if (wallMatrices == null || wallMatrices.Count == 0)
            return;
        if (walls == null || walls.Length == 0)
            return;
        if (wallMesh == null || wallMaterial == null)
            return;

        // Draws submesh 0 for every segment in one call, repeated each frame because the draw does
        // not persist.
        Graphics.DrawMeshInstanced(wallMesh, 0, wallMaterial, wallMatrices);
    }

    private void DrawSegment(Matrix4x4 wallMatrix)
    {
        wallMatrix.lossyScale.Set(0.5f, 2f, 1f);

        Gizmos.matrix = wallMatrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
    }

    private void GenerateCollisions()
    {
        // Like GenerateWall, a wall missing a point is skipped.
        foreach (var wall in walls)
        {
            if (wall.generateCollisions && wall.pointA != null && wall.pointB != null)
                GenerateCollider(
                    wall.pointA.position,
                    wall.pointB.position,
                    collisionsSettings.height,
                    collisionsSettings.thickness,
                    collisionsSettings.verticalOffset,
                    transform,
                    $"[{wall.name}] Collider"
                );
        }
    }

    private void GenerateCollider(Vector3 fromPos, Vector3 toPos, float height, float thickness, float verticalOffset, Transform holder, string name)
    {
        // The collider sits at the midpoint, raised by half its height plus verticalOffset, so its
        // base lies verticalOffset above the midpoint.
        Vector3 pos = (fromPos + toPos) / 2;
        Quaternion rot = Quaternion.LookRotation(toPos - fromPos);
        float dist = Vector3.Distance(fromPos, toPos);

        GameObject obj = new GameObject(name);

        // SetPositionAndRotation works in world space, so the collider lands between the points
        // whatever this fence's transform is.
        obj.transform.SetParent(holder, false);
        obj.transform.SetPositionAndRotation(pos + new Vector3(0, height / 2 + verticalOffset, 0), rot);

        BoxCollider boxCollider = obj.AddComponent<BoxCollider>();
        // The box is thickness wide, height tall and dist long on its forward axis, which
        // LookRotation aligns with the wall.
        boxCollider.size = new Vector3(thickness, height, dist);
        boxCollider.center = Vector3.zero;
    }
}

/// <summary>
/// One wall between two points.
/// </summary>
[System.Serializable]
public class ProceduralWallParams
{
    /// <summary>
    /// Used to name the collider object made for this wall.
    /// </summary>
    public string name;
    public Transform pointA;
    public Transform pointB;
    public ProceduralFenceMeshModifier modifiers = new ProceduralFenceMeshModifier();
    /// <summary>
    /// Read only when the fence has AutoGenerateCollisions enabled.
    /// </summary>
    public bool generateCollisions;
}

/// <summary>
/// Offset applied to every segment in its own space; rotation is in degrees.
/// </summary>
[System.Serializable]
public class ProceduralFenceMeshModifier
{
    public Vector3 translation;
    public Vector3 rotation;
    public Vector3 scale = Vector3.one;
}

/// <summary>
/// Size of the box collider made for each wall.
/// </summary>
[System.Serializable]
public class ProceduralFenceCollisionsSettings
{
    public float thickness;
    public float height;
    public float verticalOffset;
}
