namespace TorroVel
{
	// The user's balance in one currency.
	public class CommerceWallet : Response
	{
		public int currency { get; set; }
		public long amount { get; set; }
	}
}
