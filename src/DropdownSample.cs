/*
 * Writes both dropdowns' selected indices to the text when the button is clicked. If the
 * placeholder dropdown's value is -1, which counts as no selection, it writes an error instead.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;

    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1
            ? "Selected values:\n"
            + dropdownWithoutPlaceholder.value.ToString() + " - "
            + dropdownWithPlaceholder.value.ToString()
            : "Error: Please make a selection";
    }
}
