// Stands in for the Graph API's answer about a payment product URL ("?id=<url>"): the product object with its prices.
using System.Net;
using Newtonsoft.Json.Linq;

namespace Server
{
	// Graph.Handle hands it "?id=<url>". The products are the "facebookProducts" of backend.json (product URL
	// -> title and prices); any other URL is not an object Graph knows.
	public static class GraphProducts
	{
		public static void Handle(HttpListenerContext context, string path, string body)
		{
			string url = context.Request.QueryString["id"];
			JObject product = (JObject)Backend.Data["facebookProducts"]?[url];
			if (product == null)
			{
				Graph.Error(context, 404, "unknown product " + url);
				return;
			}
			JObject answer = new JObject
			{
				["url"] = url,
				["type"] = "og:product",
				["title"] = product["title"],
				["data"] = new JObject { ["price"] = product["price"] },
			};
			StandInServer.Reply(context, 200, "application/json", answer.ToString());
		}
	}
}
