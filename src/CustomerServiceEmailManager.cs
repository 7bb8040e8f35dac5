/*
 * Opens the device mail client with a prefilled support email whose subject and body come from
 * named localised text. The body starts with a block of user id, hard currency, app version,
 * device model and OS. Both public entry points log an analytics event whose flags name their
 * source, then build the same email.
 */
using UnityEngine;

public class CustomerServiceEmailManager : ZalviZo.Singleton<CustomerServiceEmailManager> {


    [SerializeField]
    private string m_customerServiceEmail;

    [SerializeField]
    [NamedText]
    private string m_subjectText;

    [NamedText]
    [SerializeField]
    private string m_bodyText;



    void CreateSupportEmail()
    {
        string address = m_customerServiceEmail;

        string subject = EscapeString(ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_subjectText));
        string prepopInfo = "U: {0} | C: {1}\n V: {2}\n D: {3} | OS: {4}\n\n";

        string info = string.Format(prepopInfo, SpitfireGameObject.Instance.GetUserId(), ZalviZo.Singleton<SaveDataManager>.Instance.GetSaveDataModel().GetHardCurrency(), ZalviZo.Singleton<VersionNumber>.Instance.GetVersionString(), SystemInfo.deviceModel, SystemInfo.operatingSystem);
        
        string body = EscapeString(info + ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_bodyText));
        Application.OpenURL("mailto:" + address + "?subject=" + subject + "&body=" + body);
    }

    public void CreateSupportEmailFromSettingsMenu()
    {
        ZalviZo.Singleton<AnalyticsInterface>.Instance.OnFeedbackEmailCreated(true, false);
        CreateSupportEmail();
    }

    public void CreateSupportEmailFromRateGamePopup()
    {
        ZalviZo.Singleton<AnalyticsInterface>.Instance.OnFeedbackEmailCreated(false, true);
        CreateSupportEmail();
    }
    public string EscapeString(string s)
    {
        // EscapeURL encodes spaces as '+', which a mailto body would show literally, so they
        // become %20. For example, "Need help" becomes "Need+help" and then "Need%20help".
        return WWW.EscapeURL(s).Replace("+", "%20");
    }
    
}
