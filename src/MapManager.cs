/*
 * Exposes the current map's spline paths through a static instance, so enemy groups can resolve a
 * path index to a spline. Awake registers the map that GameManager.Start instantiates. Both
 * accessors throw when no MapManager exists, and GetPath throws for an index outside the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;

public class MapManager : MonoBehaviour
{
    private static MapManager Instance;

    [SerializeField] private List<SplineContainer> paths;

    private static bool HasInstance { get => Instance != null; }

    void Awake()
    {
        Instance = this;
    }
    
    public static List<SplineContainer> GetPaths()
    {
        if (!HasInstance) throw new System.NullReferenceException("Map Manager is missing in the current scene");
        return Instance.paths;
    }

    public static SplineContainer GetPath(int index)
    {
        if (!HasInstance) throw new System.NullReferenceException("Map Manager is missing in the current scene");
        return Instance.paths[index];
    }
}
