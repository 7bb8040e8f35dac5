namespace Spitfire
{
	// The GUI event kinds the backend registers (game/common/events).
	public enum Event
	{
		GuiStartup,
		GuiShown,
		GuiInteraction,
		GuiLeft,
		GuiError
	}
}
