/*
 * Spawns enemy prefabs by their registered name and counts how many are alive and how many have
 * died. SpawnEnemy finds the name in the serialized list, instantiates the prefab under this
 * object, hands it a spline path and counts it as alive. OnEnemyDied moves one enemy from alive to
 * died. Every static member except the died counter goes through the instance set in Awake and
 * throws when none exists; the died counter is static and is reset only by
 * ResetEnemiesDiedCounter, which GameManager calls at each wave start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Splines;

public class EnemiesManager : MonoBehaviour
{
    private static EnemiesManager Instance;

    [SerializeField] public List<EnemySettings> enemies;

    void Awake()
    {
        Instance = this;
    }


    // PUBLIC 

    public static int EnemiesDied { get; private set; }

    public static void ResetEnemiesDiedCounter()
    {
        EnemiesDied = 0;
    }

    private static bool HasInstance { get => Instance != null; }

    public static int EnemiesAlive
    {
        get
        {
            if (!HasInstance) throw new NullReferenceException();
            return Instance.enemiesAlive;
        }
    }

    private int enemiesAlive = 0;

    public static bool AllEnemiesDead
    {
        get
        {
            if (!HasInstance) throw new NullReferenceException();
            return Instance.enemiesAlive == 0;
        }
    }

    public static void SpawnEnemy(string enemyID, SplineContainer path)
    {
        if (!HasInstance) throw new NullReferenceException();

        // check if exists
        if (!Instance.enemies.Any(x => x.name == enemyID))
            throw new Exception("There is no '"+enemyID+"' enemy registered in the EnemiesManager");

        // spawn it
        var prefab = Instance.enemies.FirstOrDefault(x => x.name == enemyID).prefab;
        var go = Instantiate(prefab, Instance.transform);
        // The prefab must carry a SplineAnimate, which is given the path to follow.
        go.GetComponent<SplineAnimate>().Container = path;

        Instance.enemiesAlive++;
    }

    public static void OnEnemyDied()
    {
        if (!HasInstance) throw new NullReferenceException();
        Instance.enemiesAlive--;
        EnemiesDied++;
    }
}

/// <summary>
/// An enemy prefab registered under the name that enemy groups spawn it by.
/// </summary>
[Serializable]
public class EnemySettings
{
    public string name;
    public GameObject prefab;
}
