/*
 * Handler type for events about a single UIScreen.
 */
namespace ZalviZo
{
	public delegate void ScreenEventDelegate(UIScreen screen);
}
