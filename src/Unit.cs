using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drives a tower. Trigger events keep a list of enemies in range, and the earliest one still
/// present becomes prioritizedEnemy. Update invokes attackAction and plays a randomly pitched sound
/// whenever the cooldown timer sits at zero. Crossbow and TeslaCoil read prioritizedEnemy in their
/// Attack methods.
/// </summary>
public class Unit : MonoBehaviour
{
    public UnityEvent onSpawnAction;
    public UnityEvent attackAction;

    [HideInInspector] public GameObject prioritizedEnemy;

    [SerializeField] private float cooldown = 0.1f;
    private float cooldownTimer;
    private List<GameObject> enemiesInRange = new List<GameObject>();

    [SerializeField] private Transform partToRotate;
    [SerializeField] private AudioSource audioSource;

    private void Start()
    {
        cooldownTimer = cooldown;
        onSpawnAction?.Invoke();
    }
    private void Update()
    {
        if (prioritizedEnemy)
        { 
            if (enemiesInRange.Count > 0 && cooldownTimer == 0)
            {
                if (partToRotate)
                {
                    partToRotate.localRotation = Quaternion.LookRotation(transform.position - prioritizedEnemy.transform.position);
                }
                attackAction?.Invoke();

                
                
                audioSource.pitch = Random.Range(0.93f, 1.07f);
                audioSource.Play();
            }
        } else
        {
            PrioritizeEnemy();
        }


        // With cooldown 0.1, the timer starts at 0.1 and is reset to 0 on the first frame, so the
        // unit fires on the next frame. The timer then climbs by deltaTime until it reaches 0.1
        // and resets, so shots come about one cooldown plus a frame apart. With nothing in range
        // the timer stays at 0.
        if (cooldownTimer < cooldown && enemiesInRange.Count > 0)
        {
            cooldownTimer += Time.deltaTime;
            return;
        }
        cooldownTimer = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Enemy")
        {
            enemiesInRange.Add(other.gameObject);
            PrioritizeEnemy();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Enemy")
        {
            enemiesInRange.Remove(other.gameObject);
            PrioritizeEnemy();
        }
    }

    private void PrioritizeEnemy()
    {
        // Drops destroyed enemies, which compare equal to null.
        enemiesInRange.RemoveAll(item => item == null);

        if (enemiesInRange.Count > 0)
        {
            prioritizedEnemy = enemiesInRange[0];
        }
    }
}
