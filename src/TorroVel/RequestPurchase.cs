/*
 * Purchase request that sends the product, two currency strings, a receipt, an integer price, a
 * level, an intent and a campaign key, and is typed to return a User. Its API attribute sets
 * persisted to true.
 */
using Newtonsoft.Json;
using WingroveAudio;

namespace TorroVel{
	[API("commerce/purchase", description = "Should be called whenever we buy somthing so the server can verify and save it to the user.", persisted = true)]
	/// <summary>
	/// Request purchase.
	/// </summary>
	public class RequestPurchase : Request<User>{
		public RequestPurchase(){
		}
		
		public CommerceProduct product{
			get; set;
		}

		public string currency{
			get; set;
		}
		
		public string receipt{
			get; set;
		}
		
		public string purchaseCurrency{
			get; set;
		}
		
		public int purchasePrice{
			get; set;
		}
		
		public int level {
			get; set;
		}
		
		public string purchaseIntent {
			get; set;
		}
		
		/// <summary>
		/// Used to track campaigns
		/// </summary>
		public string campaignKey{
			get; set;
		}
		
	}
}
