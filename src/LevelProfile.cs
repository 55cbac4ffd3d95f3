/*
 * Asset describing one level: its map prefab, ordered waves, indices of the unit items offered,
 * and starting credits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Level Profile", menuName = "Game/Level Profile")]
public class LevelProfile : ScriptableObject
{
    public MapManager mapPrefab;
    public List<WaveSettings> waves;
    public List<int> units;
    public int startingCredits;
    public string nextLevelSceneName;
    public int nextLevelIndex;

}
