/*
 * Parses a Graph API product response into currency code and amount pairs, then looks up the
 * amount for the store's main currency. The constructor reads data.price as a list of dictionaries
 * and keeps the entries that have both currency and amount; a response without data or price
 * leaves the list empty.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace ZalviZo
{
    public class FacebookProductData
    {
        private class PriceData
        {
            public string CurrencyCode;
            public double Amount;

            public PriceData(string currencyCode, double amount)
            {
                CurrencyCode = currencyCode;
                Amount = amount;
            }
        }

        private List<PriceData> m_prices;

        public FacebookProductData(IGraphResult graphResponse)
        {
            m_prices = new List<PriceData>();

            var resultDict = graphResponse.ResultDictionary;
            object priceData = null;
            object dataData = null;

            // Nested values are cast directly, so a data or price of another shape throws an
            // invalid cast instead of being skipped.
            if (resultDict.TryGetValue("data", out dataData))
            {
                if (((Dictionary<string, object>)dataData).TryGetValue("price", out priceData))
                {
                    string currencyType = Singleton<IAPOffers>.Instance.GetMainCurrencyType();

                    foreach (var price in (List<object>)priceData)
                    {
                        object currency = null;
                        object amount = null;

                        // Grab the two pieces we care about
                        if ((((Dictionary<string, object>)price).TryGetValue("currency", out currency)) &&
                            (((Dictionary<string, object>)price).TryGetValue("amount", out amount)))
                        {
                            // We only care about one currency per Transaction, but let's store it all the same...
                            var convertedAmount = Convert.ToDouble(amount);
                            m_prices.Add(new PriceData(((string)currency), convertedAmount));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only checks for a data key, not for price entries inside it.
        /// </summary>
        public static bool IsValidProductData(IGraphResult graphResponse)
        {
            return graphResponse.ResultDictionary.ContainsKey("data");
        }

        public double GetPriceForCurrencyCode()
        {
            var myPrice = m_prices.Find(pd => pd.CurrencyCode == Singleton<IAPOffers>.Instance.GetMainCurrencyType());
            // Returns 0 when no stored price matches, e.g. prices in USD and EUR with a main
            // currency of JPY give 0, the same value a zero price gives.
            return myPrice != null ? myPrice.Amount : 0;
        }
    }
}
