/*
 * Request that sends a list of Facebook ids and is typed to return a UserList.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorroVel
{
	[API("user/readUsersByFacebookIds", description = "return all users that match the given facebook ids")]
	public class RequestFacebookUsersById : Request<UserList> {
		
		public RequestFacebookUsersById(){
		}
		
		public List<string> facebookIds {
			get; set;
		}
		
	}
}
