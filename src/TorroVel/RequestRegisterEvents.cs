/*
 * Request that sends a header string and a list of event strings, typed to return a plain
 * Response; its attribute sets persisted to true.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WingroveAudio;

namespace TorroVel{
	[API("game/common/events", description = "Register gui events. [GuiStartup, GuiShown, GuiInteraction, GuiLeft, GuiError]", persisted = true)]
	public class RequestRegisterEvents : Request<Response> {
		
		public RequestRegisterEvents(){
		}
		
		public string header {
			get; set;
		}
		
		public List<string> events {
			get; set;
		}
	}
}
