using System.Collections.Generic;

namespace TorroVel
{
	// The game's settings as the server hands them out.
	public class Settings : Response
	{
		public string adConfigId { get; set; }
		public Dictionary<string, string> values { get; set; }
	}
}
