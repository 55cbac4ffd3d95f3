/*
 * Slows any SplineAnimate that enters its trigger by cutting a fraction of its maximum speed,
 * keeping its place on the path.
 */
using UnityEngine;
using UnityEngine.Splines;

public class Cauldron : MonoBehaviour
{
    [SerializeField] private float timesSpeedReduced = 3;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.TryGetComponent<SplineAnimate>(out SplineAnimate splineAnimate))
        {
            float initiatedAt = splineAnimate.NormalizedTime;
            splineAnimate.Pause();
            // With timesSpeedReduced 3, a speed of 6 becomes 4, and a second entry takes it to
            // about 2.67.
            splineAnimate.MaxSpeed -= splineAnimate.MaxSpeed / timesSpeedReduced;
            splineAnimate.NormalizedTime = initiatedAt;
            splineAnimate.Play();
        }        
    }
}
