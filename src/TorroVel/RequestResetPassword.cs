/*
 * Request that sends a SessionUser and is typed to return a SessionUser.
 */
using Newtonsoft.Json;

namespace TorroVel
{
	[API("user/resetPassword", description = "Resets a users password.")]
	public class RequestResetPassword : Request<SessionUser> {
		public RequestResetPassword(){
		}
		
		public SessionUser user {
			get; set;
		}

	}
}
