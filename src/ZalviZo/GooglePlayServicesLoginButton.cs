/*
 * Hooks a tk2d UI item's click to the Google Play Games manager and calls LogIn or LogOut, as
 * chosen by the serialized action.
 */
using UnityEngine;
using ZalviZo;

namespace ZalviZo
{
    public class GooglePlayServicesLoginButton : MonoBehaviour
    {

        public enum Action
        {
            LogIn,
            LogOut
        }

        [SerializeField] private tk2dUIItem m_uiItem = null;
        [SerializeField] private Action m_action = Action.LogIn;

        private void Start()
        {
            // m_uiItem must be assigned in the inspector; a null item throws here.
            m_uiItem.OnClick += HandleClick;
        }

        private void HandleClick()
        {
            switch (m_action)
            {
                case Action.LogIn:
                    Singleton<GooglePlayServicesManager>.Instance.LogIn();
                    break;
                case Action.LogOut:
                    Singleton<GooglePlayServicesManager>.Instance.LogOut();
                    break;
            }
        }
    }
}
