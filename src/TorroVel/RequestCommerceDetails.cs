/*
 * Request that carries a currency string and is typed to return CommerceDetails; its endpoint
 * comes from the API attribute.
 */
using Newtonsoft.Json;
using WingroveAudio;

namespace TorroVel{
	[API("commerce/readDetails", description = "Gets the available products from the server.")]
	/// <summary>
	/// Return commerce details.
	/// </summary>
	public class RequestCommerceDetails : Request<CommerceDetails> {
		
		public RequestCommerceDetails(){
		}

		public string currency{
			get; set;
		}
	}
}
