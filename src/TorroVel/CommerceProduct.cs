using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorroVel
{
	/// <summary>
	/// A product as the server returns it. prices accepts a single JSON object or an array and
	/// always gives a list.
	/// </summary>
	public class CommerceProduct : Response{
		public CommerceProduct (){
		}
		             
		/// <summary>
		/// Product id of the product
		/// </summary>
		public long productId{
			// Kept as long, so ids above the int range still deserialize.
			get; set;
		}

		/// <summary>
		/// Id of the App the product has been gotten for
		/// </summary>
		public int applicationId{
			get; set;
		}

		/// <summary>
		/// Type for the product
		/// </summary>
		public int type{
			get; set;
		}

		/// <summary>
		/// Prices of the product
		/// This returns an array of CommercePrice objects. If
		/// this happens to be simply a object in the JSON result
		/// it will wrap it as a List of Object
		/// </summary>
		/// <value>The prices.</value>
		[JsonConverter(typeof(CommercePriceSingleOrArrayConverter))]
		public List<CommercePrice> prices{
			get; set;
		}
		
		/// <summary>
		/// Human name for the product
		/// </summary>
		public string name{
			get; set;
		}
		
		/// <summary>
		/// Unique name for the product used when posting a purchase request
		/// </summary>
		public string foreignId{
			get; set;
		}
		
		/// <summary>
		/// Walletamount for the product
		/// </summary>
		public CommercePrice walletAmount{
			// A single price, so unlike prices it has no single-or-array converter.
			get; set;
		}
		
		/// <summary>
		/// Config of the product
		/// </summary>
		public string config{
			get; set;
		}
		
	}
	
	/// <summary>
	/// Here currency is a numeric code, while the requests send currency as a string.
	/// </summary>
	public class CommercePrice{
		public CommercePrice(){
		}
		
		/// <summary>
		/// The currency (we have different currencies)
		/// </summary>
		public int currency{
			get; set;	
		}
		
		/// <summary>
		/// The amount. int64
		/// </summary>
		public long amount{
			// Kept as long, so amounts above the int range still deserialize.
			get; set;
		}
	}
}
