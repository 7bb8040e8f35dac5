/*
 * Request that carries the session user and an advertising id, typed to return a SessionUser.
 */
using Newtonsoft.Json;

namespace TorroVel
{
	[API("user/loginFacebookUser", description = "Logins a facebook user.")]
	public class RequestFacebookLogin : Request<SessionUser>{
		public RequestFacebookLogin(){
		}
		
		public SessionUser user{
			get; set;
		}

        public string advertisingId{
            get; set;
        }
		
	}
}
