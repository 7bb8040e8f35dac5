using ZalviZo;

// The activator on a screen root that builds the screen's items when it is shown.
public abstract class ScreenItemSpawner : CustomActivator
{
}
