/*
 * Request that carries the session user and an advertising id, returning a SessionUser.
 */
using Newtonsoft.Json;

namespace TorroVel
{
	[API("user/login", description = "Logins the user.")]
	public class RequestLogin : Request<SessionUser> {
		public RequestLogin(){
		}
		
		public SessionUser user {
			get; set;
		}

		public string advertisingId{
			get; set;
		}
	}
}
