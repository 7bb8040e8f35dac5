/*
 * Base type that every parsed server reply is read into.
 */
namespace TorroVel
{
	public class Response
	{
		public string status { get; set; }
	}
}
