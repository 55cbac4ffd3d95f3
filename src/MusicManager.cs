/*
 * Keeps one music player alive across scene loads. The first instance persists and loops its
 * AudioSource, falling back to its own component if none is assigned. Later copies destroy
 * themselves in Awake and return before touching audio.
 */
using UnityEngine;
public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance;
    public AudioSource audioSource;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        if (audioSource == null) audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.loop = true;
            if (!audioSource.isPlaying)
                audioSource.Play();
        } else
        {
            Debug.LogWarning("MusicManager: No AudioSource found!");
        }
    }
}
