/*
 * Toggles a TMP input field between masked and plain text when its button is clicked, swapping the
 * button sprite to match; every enable resets it to masked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


[RequireComponent(typeof(Button), typeof(Image))]
public class PasswordInputFieldShower : MonoBehaviour
{
    [SerializeField] private TMP_InputField m_InputField;

    [SerializeField] private Sprite _visibleSprite;
    [SerializeField] private Sprite _invisibleSprite;
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(ChangeVisible);
    }
    private void OnEnable()
    {
        m_InputField.inputType = TMP_InputField.InputType.Password;
        GetComponent<Image>().sprite = _invisibleSprite;
    }
    private void ChangeVisible()
    {
        if(m_InputField.inputType == TMP_InputField.InputType.Password)
        {
            m_InputField.inputType = TMP_InputField.InputType.Standard;
            GetComponent<Image>().sprite = _visibleSprite;
        }
        else
        {
            m_InputField.inputType = TMP_InputField.InputType.Password;
            GetComponent<Image>().sprite = _invisibleSprite;
        }
        // Forces the label to regenerate so the new input type shows at once rather than on the
        // next edit.
        m_InputField.ForceLabelUpdate();
    }
}
