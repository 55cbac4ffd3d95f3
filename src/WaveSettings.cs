/*
 * One wave's list of enemy groups, with TotalEnemies summing their counts and caching the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;

[Serializable]
public class WaveSettings
{
    public List<EnemyGroup> enemyGroups;

    // TOTAL ENEMIES
    private int totalEnemies_cache = -1;
    public int TotalEnemies()
    {
        // A cached total of 0 is not reused, so an empty wave recomputes on every call.
        if (totalEnemies_cache > 0) return totalEnemies_cache;

        int count = 0;
        enemyGroups.ForEach(x => count += x.count);
        totalEnemies_cache = count;

        return count;
    }
}
