/*
 * Describes one batch of enemies in a wave: the registered enemy name, how many to spawn, when
 * spawning begins, the delay between spawns, and the map path index they follow.
 */
using System;
using UnityEngine;
using UnityEngine.Splines;

[Serializable]
public struct EnemyGroup : IEquatable<EnemyGroup>
{
    public string enemy;
    public int count;
    public float startSpawningAt;
    public float delayBetweenSpawns;
    
    public int pathIndex;
    public SplineContainer GetPathAsSpline()
    {
        return MapManager.GetPath(pathIndex);
    }

    public override bool Equals(object obj)
    {
        if (obj is EnemyGroup other)
        {
            return Equals(other);
        }
        return false;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(enemy, count, startSpawningAt, delayBetweenSpawns);
    }

    /// <summary>
    /// pathIndex is not compared here or hashed, so groups that differ only in path count as equal.
    /// </summary>
    public bool Equals(EnemyGroup other)
    {
        return enemy == other.enemy &&
            count == other.count &&
            startSpawningAt.Equals(other.startSpawningAt) &&
            delayBetweenSpawns.Equals(other.delayBetweenSpawns);
    }
}
