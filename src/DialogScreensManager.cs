/*
 * Shows dialogs one screen at a time. StartDialog opens the panel, and each E press while the
 * panel is visible calls NextScreen. UpdateScreen shows the matching expression, text and answer
 * until the texts run out. EndDialog then hides the panel and resets the index. Other scripts
 * reach it through the static instance, which is assigned in Awake.
 */
using TMPro;
using UnityEngine;

public class DialogScreensManager : MonoBehaviour
{
    [Header("Unconditional Dialogs")]
    public Dialog intoductionDialog;
    public Dialog startDialog;
    
    [Header("Triggered Dialogs")]
    public Dialog damageDialog;
    public Dialog victoryDialog;
    public Dialog defeatDialog;

    [Header("Пасхалко")]
    public Dialog exitDialog;


    [Header("References")]
    [SerializeField] private GameObject dialogScreen;
    [SerializeField] private GameObject[] expressionScreens;
    [SerializeField] private TMP_Text speakerText;
    [SerializeField] private TMP_Text answerText;

    private Dialog currentDialog;
    private int currentScreenIndex;

    public static DialogScreensManager instance;

    bool firstGame = true;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (dialogScreen.activeSelf && Input.GetKeyDown(KeyCode.E)) NextScreen();
    }

    public void StartDialog(Dialog dialog)
    {
        currentDialog = dialog;
        EnableScreen();
    }

    private void EnableScreen()
    {
        dialogScreen.SetActive(true);
        UpdateScreen();
    }

    public void NextScreen()
    {
        currentScreenIndex++;
        UpdateScreen();
    }

    /// <summary>
    /// With three texts, indices 0 to 2 are shown. The press on index 2 makes it 3, which exceeds 2
    /// and ends the dialog.
    /// </summary>
    private void UpdateScreen()
    {
        if (currentScreenIndex > currentDialog.texts.Length - 1)
        {
            EndDialog();
            return;
        }
        for (int i = 0; i < expressionScreens.Length; i++)
        {
            expressionScreens[i].SetActive(false);
        }
        // Expressions and answers are read at the same index as texts, so both must be at least as
        // long as texts. Each expression value is used as an index into expressionScreens.
        expressionScreens[(int)currentDialog.expressions[currentScreenIndex]].SetActive(true);
        
        speakerText.text = currentDialog.texts[currentScreenIndex];
        answerText.text = "Press E> " + currentDialog.answers[currentScreenIndex];
    }

    private void EndDialog()
    {
        dialogScreen.SetActive(false);
        currentDialog = null;
        currentScreenIndex = 0;
    }
}
