/*
 * Request that carries the session user and an advertising id, typed to return a SessionUser.
 */
using Newtonsoft.Json;

namespace TorroVel
{
	[API("user/register", description = "Logins a facebook user.")]
	public class RequestRegister : Request<SessionUser>{
		public RequestRegister(){
		}
		
		public SessionUser user{
			get; set;
		}
		
		public string advertisingId{
			get; set;
		}
	}
}
