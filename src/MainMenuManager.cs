/*
 * Main menu actions: a new game clears the saved level index and the tutorial flag and then loads
 * scene 1, Continue loads scene 1 with saved progress kept, and Quit exits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    void Start()
    {

    }

    public void StartNewGame()
    {
        if (PlayerPrefs.HasKey(GameManager.CURRENT_LEVEL_INDEX_KEY_NAME))
        {
            PlayerPrefs.DeleteKey(GameManager.CURRENT_LEVEL_INDEX_KEY_NAME);
        }

        if (PlayerPrefs.HasKey("TUTORIAL"))
        {
            PlayerPrefs.DeleteKey("TUTORIAL");
        }

        SceneManager.LoadScene(1);
    }

    public void Continue()
    {
        SceneManager.LoadScene(1);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
