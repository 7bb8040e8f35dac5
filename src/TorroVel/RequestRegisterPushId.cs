/*
 * Request that sends a SessionUser and is typed to return a SessionUser.
 */
using Newtonsoft.Json;

namespace TorroVel
{
	[API("user/registerPushId", description = "registers a deviceToken (push id)")]
	public class RequestRegisterPushId : Request<SessionUser> {

		public RequestRegisterPushId(){
		}

		public SessionUser user {
			get; set;
		}
	}
}
