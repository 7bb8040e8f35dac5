/*
 * Forwards clicks on the assigned button to the customer-service manager's settings-menu support
 * email.
 */
using UnityEngine;

public class CustomerServiceEmailButton : MonoBehaviour {

    [SerializeField]
    private tk2dUIItem m_button;

    private void Awake()
    {
        m_button.OnClick += OnClick;
    }



    private void OnClick()
    {
        ZalviZo.Singleton<CustomerServiceEmailManager>.Instance.CreateSupportEmailFromSettingsMenu();
    }
}
