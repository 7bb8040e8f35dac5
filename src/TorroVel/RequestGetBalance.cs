using Newtonsoft.Json;
using WingroveAudio;

namespace TorroVel{
	/// <summary>
	/// Returns a CommerceWallet for the given currency. localAmount carries local score along with
	/// the request.
	/// </summary>
	[API("commerce/getBalance", description = "Get the logged in user's wallet for the chosen currency.")]
	/// <summary>
	/// Request get balance.
	/// </summary>
	public class RequestGetBalance : Request<CommerceWallet> {
		
		public RequestGetBalance(){
		}
		

        /// <summary>
        /// Currency to fetch the balance for
        /// </summary>
		/// <value>The currency.</value>
		public string currency{
			get; set;
		}

        /// <summary>
		/// Local score to be added to total score of user (To check for advancement)
		/// </summary>
        /// <value>The amount.</value>
        public int localAmount{
			get; set;
		}
		
	}
}
