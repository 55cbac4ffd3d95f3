/*
 * Copies the source label's text into the destination label every frame.
 */
using TMPro;
using UnityEngine;

public class CopyTextTMPro : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI source;
    [SerializeField] private TextMeshProUGUI destination;

    void Update()
    {
        destination.text = source.text;
    }
}
