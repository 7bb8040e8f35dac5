/*
 * Request that sends a SessionUser and returns a SessionUser.
 */
using Newtonsoft.Json;

namespace TorroVel
{
	[API("user/updateUser", description = "Updates the user")]
	public class RequestUpdateUser : Request<SessionUser> {
		public RequestUpdateUser(){
		}
		
		public SessionUser user {
			get; set;
		}
	}
}
