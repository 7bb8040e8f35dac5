/*
 * Request that carries the session user and an advertising id, typed to return a SessionUser.
 */
using Newtonsoft.Json;

namespace TorroVel
{
	[API("user/device", description = "Checks if the user have registered a device that we can use.")]
	public class RequestDeviceLogin : Request<SessionUser>{
		public RequestDeviceLogin(){
		}
		
		public SessionUser user{
			get; set;
		}

		public string advertisingId{
			get; set;
		}
		
	}
}
