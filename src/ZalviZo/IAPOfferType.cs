/*
 * Describes one purchasable offer with a product ID for each store and prices it from whichever
 * store data is attached. The serialized, JSON opt-in fields hold the configured IDs, and
 * providers attach store data at runtime after validation. GetPrice checks Google data, then
 * Amazon, then Facebook. GetPriceString formats that price as currency for the culture tied to the
 * main currency code, except with Amazon data, whose store string is returned as is.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalviZo
{
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public sealed class IAPOfferType
	{        
        [SerializeField][JsonProperty]
        public bool isConsumable;
        
        [SerializeField][JsonProperty]
        public string UniqueProductID;
        
        [SerializeField][JsonProperty]
        public string iOSProductID;
        [SerializeField][JsonProperty]
        public string AndroidProductID;
        [SerializeField][JsonProperty]
        public string AmazonProductID;
        [SerializeField][JsonProperty]
        public string MAGProductID;
        [SerializeField][JsonProperty]
        public string FacebookProductURL;

		/// <summary>
		/// Not marked for JSON, so these are left out of serialization.
		/// </summary>
		public GoogleSkuInfo AndroidProductInfo;
		public com.amazon.device.iap.cpt.ProductData AmazonProductData;
		public FacebookProductData FacebookProduct;
        
		/// <summary>
		/// Built once and shared by every instance. It maps an ISO currency code to the first
		/// specific culture found that uses it.
		/// </summary>
		static Dictionary<string, System.Globalization.CultureInfo> m_cultureMap;

		public double GetPrice()
		{
			if(AndroidProductInfo != null)
			{
				double microUnits = 0;
				double.TryParse(AndroidProductInfo.priceAmountMicros, out microUnits);
				// Google gives prices in millionths, so "990000" gives 0.99. A string that fails
				// to parse gives 0.
				return microUnits / 1000000.0f;
			}
			else if(AmazonProductData != null)
			{
				// Hack: Amazon appear to format their price string with 
				// a string and a space (for the store) (e.g. "US$ 0.99")
				double parsedPrice = 0;
				// Takes the first run of digits, any one character, then digits. "US$ 0.99" gives
				// 0.99, and no match gives 0.
				var m = System.Text.RegularExpressions.Regex.Match(AmazonProductData.Price, @"\d+.\d+");
				if(m.Success)
				{
					double.TryParse(m.Value, out parsedPrice);				
				}
				return parsedPrice;
			}
			else if(FacebookProduct != null)
			{
				return FacebookProduct.GetPriceForCurrencyCode();
			}
			
			// With no store data attached, the price is 0.
			return 0;
            
		}

		public string GetPriceString()
		{   
			if(AmazonProductData == null)
			{
				// assume is google for moment
				return GetPrice().ToString("C", GetCulture());
			}
			else
			{
				return AmazonProductData.Price;
			}
		}

		public override string ToString()
		{
			return string.Format("[IAPOfferType: isConsumable={0}, iOSProductID={1}, AndroidProductID={2}]", isConsumable, iOSProductID, AndroidProductID);
		}
		
		static System.Globalization.CultureInfo GetCulture()
		{
			if(m_cultureMap == null)
			{
				m_cultureMap = new Dictionary<string, System.Globalization.CultureInfo>();
				
				var cultureInfos = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures);
				foreach(System.Globalization.CultureInfo cultureInfo in cultureInfos)
				{
					if (!cultureInfo.IsNeutralCulture)
					{
						// Cultures whose region can't be built are skipped.
						try
						{
							System.Globalization.RegionInfo r = new System.Globalization.RegionInfo(cultureInfo.LCID);
							// When several cultures share a currency, the first one listed is
							// kept.
							if(!m_cultureMap.ContainsKey(r.ISOCurrencySymbol))
							{
								m_cultureMap.Add(r.ISOCurrencySymbol, cultureInfo);
							}
						}
						catch
						{
						}
					}
				}
			}
			
			System.Globalization.CultureInfo info = System.Globalization.CultureInfo.InvariantCulture;
			// The key is the main currency type reported by the IAPOffers singleton.
			m_cultureMap.TryGetValue(Singleton<IAPOffers>.Instance.GetMainCurrencyType(), out info);
			return info;
		}
	}
}
