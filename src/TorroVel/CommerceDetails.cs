using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorroVel{
	/// <summary>
	/// Cached product, award and offer lists. Each list accepts a single JSON object or an array.
	/// </summary>
	public class CommerceDetails : CachedResponse{
		public CommerceDetails(){
		}
		
		/// <summary>
		/// The products that can be purchased. This is an array
		/// but it will handle if it is just an object in the JSON result
		/// by creating a list and add the single object. 
		/// </summary>
		/// <value>The prices.</value>
		[JsonConverter(typeof(CommerceProductSingleOrArrayConverter))]
		public List<CommerceProduct> products{
			get; set;
		}
		
		/// <summary>
		/// The awards.
		/// This is an array
		/// but it will handle if it is just an object in the JSON result
		/// by creating a list and add the single object. 
		/// </summary>
		/// <value>The prices.</value>
		[JsonConverter(typeof(CommerceAwardSingleOrArrayConverter))]
		public List<CommerceAward> awards{
			get; set;
		}
		
		/// <summary>
		/// The offers.
		/// This is an array
		/// but it will handle if it is just an object in the JSON result
		/// by creating a list and add the single object. 
		/// </summary>
		/// <value>The prices.</value>
		[JsonConverter(typeof(CommerceProductOfferSingleOrArrayConverter))]
		public List<CommerceProductOffer> offers{
			get; set;
		}
		
		/// <summary>
		/// Kept out of JSON, so the identifier is never sent or read as data.
		/// </summary>
		[JsonIgnore]
		public override object CacheIdentifier{
			get{
				// Fixed identifier, so only one CommerceDetails entry exists
				// ("cache_CommerceDetails_commerceDetails") and each fresh fetch overwrites it.
				return cacheIdentifier;
			}
		}
		
		private const string cacheIdentifier = "commerceDetails";
		
	}
	
	/// <summary>
	/// An award the server can grant. Its price is a single CommercePrice.
	/// </summary>
	public class CommerceAward{
		
		public CommerceAward(){
		}
		
		/// <summary>
		/// Uniwue Id for the award
		/// </summary>
		public string awardId{
			get; set;
		}

		/// <summary>
		/// The wallet amount for the product
		/// </summary>
		/// <value>The wallet amount.</value>
		public CommercePrice awardPrice{
			get; set;
		}

		/// <summary>
		/// Name of the award
		/// </summary>
		/// <value>The name.</value>
		public string name{
			get; set;
		}
	}
	
	/// <summary>
	/// A time-limited bundle of products, keyed by campaignKey.
	/// </summary>
	public class CommerceProductOffer{
		
		public CommerceProductOffer(){
		}
		
		/// <summary>
		/// Reference of header_<campaignKey> and img_<campaignKey>
		/// </summary>
		public string campaignKey{
			get; set;
		}
			
		/// <summary>
		/// A list of product names that is included in the offer
		/// </summary>
		[JsonConverter(typeof(StringSingleOrArrayConverter))]
		public List<String> productNames{
			// Accepts a single string or an array and always gives a list.
			get; set;
		}
		
		/// <summary>
		/// Number of items available of the offer
		/// </summary>
		public int availableItems{
			get; set;
		}
		
		/// <summary>
		/// Timestamp for when the offer ends
		/// </summary>
		public long offerEnds{
			get; set;
		}
		
		/// <summary>
		/// True if the number to offer is limited otherwise false
		/// </summary>
		public int limitedSupply{
			get; set;
		}

		public override string ToString(){
			return string.Format("[CommerceProductOffer: campaignKey={0}, productNames={1}, availableItems={2}, offerEnds={3}, limitedSupply={4}]", campaignKey, productNames, availableItems, offerEnds, limitedSupply);
		}
	}
	
}
