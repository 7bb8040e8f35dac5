namespace TorroVel
{
	/// <summary>
	/// persisted is explicitly false. The response is an ExchangeRate.
	/// </summary>
	[API("commerce/exchangeRate", description = "returns exchange rate for currency", persisted = false)]
	public class RequestExchangeRate : Request<Spitfire.ExchangeRate> {
		
		public RequestExchangeRate(){
		}
		
		/// <summary>
		/// Currency to update number of coins in wallet to.
		/// </summary>
		/// <value>The purchase currency.</value>
		public string purchaseCurrency{
			get; set;
		}
		
	}
}
