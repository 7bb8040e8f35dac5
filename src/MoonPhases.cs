/// <summary>
/// The eight moon phases in order, from New through waxing to waning.
/// </summary>
public enum MoonPhases
{
	New,
	WaxingCrescent,
	FirstQuarter,
	WaxingGibbous,
	Full,
	WaningGibbous,
	LastQuarter,
	WaningCrescent
}
