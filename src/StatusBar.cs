using ZalviZo;

// The status bar's back button: whichever screen or button listens while enabled handles it.
public class StatusBar : Singleton<StatusBar>
{
	public event System.Action OnBackButtonClick;

	public void BackButtonClick()
	{
		if (OnBackButtonClick != null)
		{
			OnBackButtonClick();
		}
	}
}
