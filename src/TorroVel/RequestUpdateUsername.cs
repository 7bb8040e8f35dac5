/*
 * Request that sends a SessionUser and is typed to return a SessionUser.
 */
using Newtonsoft.Json;

namespace TorroVel
{
	[API("user/updateUsername", description = "Updates the username for a user")]
	public class RequestUpdateUsername : Request<SessionUser> {
		public RequestUpdateUsername(){
		}
		
		
		
		public SessionUser user {
			get; set;
		}
	}
}
