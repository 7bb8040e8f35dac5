using Newtonsoft.Json;

namespace TorroVel
{
	/// <summary>
	/// Returns a SessionUser. Both flags are false unless set.
	/// </summary>
	[API("user/autoRegister", description = "Auto registers a new user.")]
	public class RequestAutoRegister : Request<SessionUser> {
		public RequestAutoRegister(){
		}
		
		public SessionUser user {
			get; set;
		}
		
		/// <summary>
		/// Whether or not to set the query as application specific
		/// </summary>
		/// <value><c>true</c> if application specific; otherwise, <c>false</c>.</value>
		public bool applicationSpecific {
			get; set;
		}

		/// <summary>
		/// Set to true when you need transfer a user from device to an email user. The device id entry in the users table will be removed
		/// </summary>
		public bool userTransfer{
			get; set;
		}
		
	}
}
