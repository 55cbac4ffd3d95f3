/*
 * Runs a level. It loads the saved level index, spawns that profile's map, sets the starting
 * credits and drives the waves. StartNextWave advances the wave number and queues that wave's
 * enemy groups. Each frame, WaveUpdate starts a spawn coroutine for each queued group whose start
 * time has passed, and it ends the wave once the queue is empty and the died count equals the wave
 * total. After the final wave, calling StartNextWave again saves the next level index and reloads
 * the scene. Credits are a static balance that GetCredits and RemoveCredits mirror into a label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Splines;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key holding the index into profiles of the level to load; MainMenuManager
    /// deletes it to start a new game.
    /// </summary>
    public const string CURRENT_LEVEL_INDEX_KEY_NAME = "CurrentLevelIndex";

    private static GameManager Instance;

    [Header("Credits")]
    [SerializeField] private TextMeshProUGUI creditsLabel;

    [Header("Game Profile")]
    [SerializeField] private LevelProfile[] profiles;
    private LevelProfile currentLevelProfile;

    private int currentLevelIndex;

    // ANIMATOR HASHES

    static readonly int enemiesRemainingLabelAnimOnWaveStart  = Animator.StringToHash("OnWaveStart");
    static readonly int enemiesRemainingLabelAnimOnWaveEnd    = Animator.StringToHash("OnWaveEnd");
    static readonly int NewWaveAnimationTrigger               = Animator.StringToHash("NewWave");

    [Header("Waves")]
    [SerializeField] private GameObject nextWaveButton;
    [SerializeField] private TextMeshProUGUI nextWaveButtonLabel;

    [SerializeField] private TextMeshProUGUI enemiesRemainingLabel;
    [SerializeField] private Animator enemiesRemainingLabelAnimator;

    [Space(10)]
    [SerializeField] private TextMeshProUGUI waveDisplayLabel;
    [SerializeField] private Animator waveDisplayLabelAnimator;

    private int currentWave;
    private bool waveOngoing;

    /// <summary>
    /// Seconds since the current wave started; group start times are measured against it.
    /// </summary>
    private float waveTimer;

    /// <summary>
    /// Groups of the current wave that have not started spawning; each is removed once its
    /// coroutine starts.
    /// </summary>
    private List<EnemyGroup> enemyGroupsToSpawn = new List<EnemyGroup>();
    /// <summary>
    /// Handles of the spawn coroutines started, kept so EndWave can stop them.
    /// </summary>
    private List<Coroutine> enemySpawnCoroutines = new List<Coroutine>();

    void Awake()
    {
        Instance = this;
    }

    // GETTERS

    private static bool HasInstance { get => Instance != null; }

    private int WaveCount => currentLevelProfile.waves.Count;
    private int TotalEnemies => currentWaveSettings.TotalEnemies();
    public static int Credits { get; private set; }
    public static LevelProfile Profile { get => Instance.currentLevelProfile; }

    /// <summary>
    /// currentWave counts from 1 once a wave starts, so wave 1 reads waves[0]; this is only valid
    /// after the first StartNextWave.
    /// </summary>
    private WaveSettings currentWaveSettings => currentLevelProfile.waves[currentWave - 1];

    // START / UPDATE

    void Start()
    {
        // With no saved index the first profile is used; a saved index must lie within profiles.
        currentLevelIndex = 0;
        if (PlayerPrefs.HasKey(CURRENT_LEVEL_INDEX_KEY_NAME))
        {
            currentLevelIndex = PlayerPrefs.GetInt(CURRENT_LEVEL_INDEX_KEY_NAME);
        }

        currentLevelProfile = profiles[currentLevelIndex];

        Instantiate(currentLevelProfile.mapPrefab);
        Credits = currentLevelProfile.startingCredits;
        creditsLabel.text = $"${Credits}";

        waveDisplayLabel.text = "";
        enemiesRemainingLabel.text = "";
        Instance.nextWaveButtonLabel.text = "START";
        // Initialize reads Profile, so it has to run after currentLevelProfile is set above.
        UnitPlacer.Initialize();

        // The introduction dialog shows only while the TUTORIAL key is absent, which
        // MainMenuManager arranges for a new game.
        if (!PlayerPrefs.HasKey("TUTORIAL"))
        {
            PlayerPrefs.SetInt("TUTORIAL", 1);
            DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.intoductionDialog);
        }
    }

    void Update()
    {
        // P and O call StartNextWave and EndWave directly; both return early when the wave state
        // doesn't allow them.
        if (Input.GetKeyDown(KeyCode.P))
        {
            StartNextWave();
        }

        if (Input.GetKeyDown(KeyCode.O))
        {
            EndWave();
        }

        if (waveOngoing)
        {
            WaveUpdate();
        }
    }
    
    // STATIC FUNCTIONS

    public static void StartNextWave()
    {
        if (!HasInstance) throw new NullReferenceException();

        // Ignored while a wave runs, so repeated calls cannot queue a wave twice.
        if (Instance.waveOngoing) return;

        // After the final wave the same call moves on: it saves the next index and reloads the
        // scene, whose Start then loads that profile.
        if (Instance.currentWave == Instance.WaveCount)
        {
            SetNextLevelIndex(Instance.currentLevelIndex + 1);
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); 
            return;
        }

        Instance.waveOngoing = true;
        Instance.waveTimer = 0;

        Instance.currentWave++;
        // The died counter is reset before WaveUpdate compares it with the new wave's total.
        EnemiesManager.ResetEnemiesDiedCounter();

        Instance.nextWaveButton.SetActive(false);

        Instance.waveDisplayLabel.text = $"{Instance.currentWave} / {Instance.WaveCount}";
        Instance.waveDisplayLabelAnimator.SetTrigger(NewWaveAnimationTrigger);
        Instance.enemiesRemainingLabelAnimator.SetTrigger(enemiesRemainingLabelAnimOnWaveStart);

        // Copies the groups into the queue, so removing started groups leaves the profile's wave
        // list intact.
        Instance.currentWaveSettings.enemyGroups.ForEach(x => Instance.enemyGroupsToSpawn.Add(x));
    }

    public static void EndWave()
    {
        if (!HasInstance) throw new NullReferenceException();

        if (!Instance.waveOngoing) return;
        Instance.waveOngoing = false;

        Instance.nextWaveButtonLabel.text = "NEXT WAVE";

        // Stopping the coroutines halts groups still mid-spawn; clearing the queue drops groups
        // that never started.
        Instance.enemySpawnCoroutines.ForEach(x => Instance.StopCoroutine(x));
        Instance.enemyGroupsToSpawn.Clear();
        Instance.enemiesRemainingLabelAnimator.SetTrigger(enemiesRemainingLabelAnimOnWaveEnd);
        Instance.nextWaveButton.SetActive(true);

        if (Instance.currentWave == Instance.WaveCount)
        {
            LevelComplete();
        }
    }

    static void LevelComplete()
    {
        Instance.waveDisplayLabel.text = "VICTORY";

        DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.victoryDialog);

        // The last profile has no next level, so the button is hidden and scene 2 loads after five
        // seconds; otherwise the button offers the next level.
        if (Instance.profiles.Length - 1 == Instance.currentLevelIndex)
        {
            Instance.nextWaveButton.SetActive(false);
            Instance.StartCoroutine(Instance.FinalLevelComplete());
            return;
        }

        Instance.nextWaveButtonLabel.text = "NEXT LEVEL";
    }

    public static void LevelLost()
    {
        if (!HasInstance) throw new NullReferenceException();

        // Only a running wave can be lost; clearing waveOngoing stops WaveUpdate and makes each
        // spawn coroutine exit at its next check.
        if (!Instance.waveOngoing) return;
        Instance.waveOngoing = false;

        Instance.waveDisplayLabel.text = "LOST";

        DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.defeatDialog);
    }

    IEnumerator FinalLevelComplete()
    {
        yield return new WaitForSeconds(5.0f);
        SceneManager.LoadScene(2);
    }

    public static void SetNextLevelIndex(int index)
    {
        PlayerPrefs.SetInt(CURRENT_LEVEL_INDEX_KEY_NAME, index);
    }

    public static void GetCredits(int amount)
    {
        if (amount < 0) 
            throw new Exception("Amount is negative. Try using GameManager.RemoveCredits(); instead");

        if (!HasInstance)
            throw new NullReferenceException("Game Manager is missing in this scene");

        Credits += amount;
        Instance.creditsLabel.text = $"${Credits}";
    }

    public static void RemoveCredits(int amount) 
    {
        if (amount < 0)
            throw new Exception("Amount is negative. Try using GameManager.AddCredits(); instead");

        if (!HasInstance)
            throw new NullReferenceException("Game Manager is missing in this scene");

        // Subtracts without checking the balance, so the caller decides whether the spend is
        // allowed.
        Credits -= amount;
        Instance.creditsLabel.text = $"${Credits}";
    }

    // WAVE FUNCTIONS

    void WaveUpdate()
    {
        waveTimer += Time.deltaTime;

        // Example: with 12 enemies in the wave and 5 dead, the label reads Remaining: 7 / 12.
        Instance.enemiesRemainingLabel.text = $"Remaining: {TotalEnemies - EnemiesManager.EnemiesDied} / {TotalEnemies}";

        // Once every group has started, the wave ends when the died count reaches the wave total.
        if (enemyGroupsToSpawn.Count == 0)
        {
            if (EnemiesManager.EnemiesDied == TotalEnemies)
                EndWave();
            return;
        }

        List<EnemyGroup> groupsToRemove = new List<EnemyGroup>();

        // A group starts once waveTimer minus 2 reaches its startSpawningAt, so each group waits
        // at least two seconds; startSpawningAt 3 starts at waveTimer 5.
        foreach (var group in enemyGroupsToSpawn.Where(eg => eg.startSpawningAt <= (waveTimer - 2)))
        {
            // Started groups are collected and removed after the loop, because the queue cannot
            // change while the Where query enumerates it.
            groupsToRemove.Add(group);
            enemySpawnCoroutines.Add(
                StartCoroutine(
                    SpawnEnemiesOverTime(
                        group.enemy,
                        group.count,
                        group.delayBetweenSpawns,
                        group.GetPathAsSpline()
                    )
                )
            );
        }

        // Remove uses EnemyGroup equality and deletes the first equal entry for each started
        // group.
        groupsToRemove.ForEach(x => enemyGroupsToSpawn.Remove(x));
    }

    /// <summary>
    /// Spawns count enemies on the path, waiting timeBetweenSpawns after each one, and stops as
    /// soon as waveOngoing is false.
    /// </summary>
    IEnumerator SpawnEnemiesOverTime(string enemy, int count, float timeBetweenSpawns, SplineContainer path)
    {
        for (int i = 0; i < count; i++)
        {
            if (!waveOngoing) yield break;

            EnemiesManager.SpawnEnemy(enemy, path);
            yield return new WaitForSeconds(timeBetweenSpawns);
        }
    }
}
