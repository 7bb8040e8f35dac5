using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.adjust.sdk;
using UnityEngine;
using ZalviZo;

namespace ZalviZo
{
	/// <summary>
	/// Class to manage the IAP server components
	/// </summary>
	public class IAPOffers : Singleton<IAPOffers>
	{
		/// <summary>
		/// Passed as the first argument of the callback given to PurchaseItem.
		/// </summary>
		public enum IAPResult
		{
			Success,
			Failure,
			Cancelled,
		}

		[SerializeField]
		List<IAPOfferProvider> m_providers;

		[SerializeField]
		GameObject m_purchaseInProgressPrefab;
		
		/// <summary>
		/// Filled in Start. Until then GetCurrencySymbol returns every code unchanged.
		/// </summary>
		Dictionary<String, String> m_currencyCodeToSymbol = new Dictionary<string, string>();

		//Stores the provider that is used for the current platform
		IAPOfferProvider m_currentProvider;

		//Stores the callback that has been passed in by the purchase offer to tell the buyer download the content
		Action<IAPResult, IAPOfferType, IAPReceiptData> m_currentPurchaseCallback;

		//Stores the game object that is instantiated for the duration of the purchase
		GameObject m_currentPurchaseObject;
		
		/// <summary>
		/// Set on each accepted PurchaseItem call and read in OnSuccess, so it always refers to the
		/// purchase that most recently started.
		/// </summary>
		TorroVel.CommerceProduct m_currentMagProduct;
		
		//Prevents multiple purchases being made concurrently
		bool m_purchaseInProgress = false;

		#region Interface

		/// <summary>
		/// Advert that is passed up to the presentation layer if a purchase was successful
		/// </summary>
		public event Action<IAPOfferType, IAPReceiptData> OnSuccessfulPurchaseMade
		{
			// Subscribers are attached to the provider itself, not to this class. They therefore
			// also receive events that arrive while no purchase started here is running.
			add
			{
				CurrentProvider.OnSuccessfulPurchaseMade += value;
			}
			
			remove
			{
				CurrentProvider.OnSuccessfulPurchaseMade -= value;
			}
		}

		/// <summary>
		/// Advert that is passed up to the presentation layer if a purchase failed
		/// </summary>
		public event Action<IAPOfferType, Dictionary<String, object>> OnPurchaseFailure
		{
			add
			{
				CurrentProvider.OnPurchaseFailure += value;
			}
			
			remove
			{
				CurrentProvider.OnPurchaseFailure -= value;
			}
		}
		
		public event Action<IAPOfferType, Dictionary<String, object>> OnPurchaseCancelled
		{
			add
			{
				CurrentProvider.OnPurchaseCancelled += value;
			}
			
			remove
			{
				CurrentProvider.OnPurchaseCancelled -= value;
			}
		}

		IAPOfferProvider CurrentProvider
		{
			get
			{
				// The first provider in m_providers that reports support for this platform wins,
				// so list order sets priority. If none matches, the field stays null, the search
				// repeats on every access, and callers throw NullReferenceException.
				if( m_currentProvider == null )
				{
					foreach( var provider in m_providers )
					{
						if( provider.IsSupportedForCurrentPlatform() )
						{
							m_currentProvider = provider;
							break;
						}
					}
					
					DebugLog.Log("[IAPOffers] Using Provider: " + m_currentProvider);
				}
				
				return m_currentProvider;
			}
		}

		/// <summary>
		/// Returns whether or not we have received item information from the platform IAP provider
		/// </summary>
		/// <returns><c>true</c>, if received item data was hased, <c>false</c> otherwise.</returns>
		public bool HasReceivedItemData()
		{
			return CurrentProvider.HasItems();
		}

		/// <summary>
		/// Returns whether or not the IAPController is currently processing a purchase
		/// </summary>
		/// <returns><c>true</c>, if purchase was in progress, <c>false</c> otherwise.</returns>
		public bool IsPurchaseInProgress()
		{
			return m_purchaseInProgress;
		}

		/// <summary>
		/// Returns the main currency type for the provider - e.g. USD
		/// </summary>
		/// <returns>The main currency type.</returns>
		public string GetMainCurrencyType()
		{
			return CurrentProvider.GetMainCurrencyType();
		}

		/// <summary>
		/// Returns whether or not the provider is the editor provider
		/// </summary>
		/// <returns><c>true</c>, if editor provider was ised, <c>false</c> otherwise.</returns>
		public bool IsEditorProvider()
		{
			return CurrentProvider.IsEditorProvider();
		}

		/// <summary>
		/// Sets up the provider with the offers.
		/// </summary>
		/// <param name="withOffers">Offers.</param>
		public void SetUpFromJson(List<IAPOfferType> withOffers)
		{
			CurrentProvider.Setup(withOffers);
		}

		/// <summary>
		/// Purchases the item. 
		/// </summary>
		/// <param name="offer">Id.</param>
		/// <param name="onComplete">Action called on completion of purchase</param>
		public void PurchaseItem(IAPOfferType offer, Action<IAPResult, IAPOfferType, IAPReceiptData> onComplete, TorroVel.CommerceProduct magProductId)
		{
			//Ignore if a purchase is in progress so that we don't stack purchases
			if( m_purchaseInProgress )
			{
				// The rejected call gets Failure at once, and the stored callback is left alone,
				// so the purchase already running still reports to its own caller.
				onComplete( IAPResult.Failure, offer, null );
			}
			else
			{
				m_currentPurchaseCallback = onComplete;
				// The flag is set before DoPurchase because the handlers drop any result that
				// arrives while it is false. A provider that raises its event inside DoPurchase
				// would otherwise have its result ignored and leave the caller waiting.
				m_purchaseInProgress = true;
				m_currentMagProduct = magProductId;
				
				if( m_purchaseInProgressPrefab != null )
				{
					m_currentPurchaseObject = GameObject.Instantiate( m_purchaseInProgressPrefab ) as GameObject;
				}
				
				CurrentProvider.DoPurchase( offer );
			}
		}

		
		/// <summary>
		/// Restores purchase.
		/// </summary>
		public void RestorePurchases()
		{
			CurrentProvider.RestorePurchases();
		}

		/// <summary>
		/// Returns the IAPOfferType associated with the id
		/// </summary>
		/// <returns>The offer for unique.</returns>
		/// <param name="uniqueId">Unique id.</param>
		public IAPOfferType OfferForUniqueID( string uniqueId )
		{
			return CurrentProvider.OfferForUniqueID( uniqueId );
		}

		/// <summary>
		/// Returns the symbol for the passed in ISO 4217 currency code.
		/// 
		/// You can find the list here: http://en.wikipedia.org/wiki/ISO_4217
		/// </summary>
		/// <returns>The currency symbol.</returns>
		/// <param name="currencyCode">Currency code.</param>
		public string GetCurrencySymbol( string currencyCode )
		{
			String returnString = null;
			m_currencyCodeToSymbol.TryGetValue( currencyCode, out returnString );	
			
			//We've tried to get the symbol and it failed! Noo - use the code instead of nothing
			if( returnString == null )
			{
				returnString = currencyCode;
			}
			
			return returnString;
		}
		
		#endregion
		
		void Start()
		{		
			//Populate the dictionary with our symbols.
			
			m_currencyCodeToSymbol[ "SAR" ] = @"ر.س.‏"; //Saudi Arabia
			m_currencyCodeToSymbol[ "BGN" ] = @"лв."; //Bulgaria
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Andorra
			m_currencyCodeToSymbol[ "TWD" ] = @"NT$"; //Taiwan
			m_currencyCodeToSymbol[ "CZK" ] = @"Kč"; //Czech Republic
			m_currencyCodeToSymbol[ "DKK" ] = @"kr"; //Denmark
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Finland
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //France
			m_currencyCodeToSymbol[ "USD" ] = @"$"; //United States
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Germany
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Greece
			m_currencyCodeToSymbol[ "ILS" ] = @"₪"; //Israel
			m_currencyCodeToSymbol[ "HUF" ] = @"Ft"; //Hungary
			m_currencyCodeToSymbol[ "ISK" ] = @"kr."; //Iceland
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Ireland
			m_currencyCodeToSymbol[ "JPY" ] = @"¥"; //Japan
			m_currencyCodeToSymbol[ "KRW" ] = @"￦"; //South Korea
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Luxembourg
			m_currencyCodeToSymbol[ "NOK" ] = @"kr"; //Norway
			m_currencyCodeToSymbol[ "PLN" ] = @"zł"; //Poland
			m_currencyCodeToSymbol[ "BRL" ] = @"R$ "; //Brazil
			m_currencyCodeToSymbol[ "ROL" ] = @"lei"; //Romania
			m_currencyCodeToSymbol[ "RUR" ] = @"р."; //Russia
			m_currencyCodeToSymbol[ "HRK" ] = @"Kn"; //Croatia
			m_currencyCodeToSymbol[ "SKK" ] = @"Sk"; //Slovakia
			m_currencyCodeToSymbol[ "ALL" ] = @"Lek"; //Albania
			m_currencyCodeToSymbol[ "SEK" ] = @"kr"; //Sweden
			m_currencyCodeToSymbol[ "THB" ] = @"฿"; //Thailand
			m_currencyCodeToSymbol[ "TRL" ] = @"TL"; //Turkey
			m_currencyCodeToSymbol[ "IDR" ] = @"Rp"; //Indonesia
			m_currencyCodeToSymbol[ "UAH" ] = @"грн."; //Ukraine
			m_currencyCodeToSymbol[ "BYR" ] = @""; //Belarus
			m_currencyCodeToSymbol[ "SIT" ] = @"SIT"; //Slovenia
			m_currencyCodeToSymbol[ "EEK" ] = @"kr"; //Estonia
			m_currencyCodeToSymbol[ "LVL" ] = @"Ls"; //Latvia
			m_currencyCodeToSymbol[ "LTL" ] = @"Lt"; //Lithuania
			m_currencyCodeToSymbol[ "IRR" ] = @"﷼"; //Iran
			m_currencyCodeToSymbol[ "VND" ] = @"đ"; //Vietnam
			m_currencyCodeToSymbol[ "AMD" ] = @""; //Armenia
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Italy
			m_currencyCodeToSymbol[ "MKD" ] = @"Den"; //Macedonia
			m_currencyCodeToSymbol[ "ZAR" ] = @"R"; //South Africa
			m_currencyCodeToSymbol[ "GEL" ] = @""; //Georgia
			m_currencyCodeToSymbol[ "DKK" ] = @"kr"; //Greenland
			m_currencyCodeToSymbol[ "INR" ] = @"रु"; //India
			m_currencyCodeToSymbol[ "KES" ] = @"KSh"; //Kenya
			m_currencyCodeToSymbol[ "INR" ] = @"રુ"; //Gujarat
			m_currencyCodeToSymbol[ "INR" ] = @"ரூ"; //Tamil Nadu
			m_currencyCodeToSymbol[ "INR" ] = @"రూ."; //Andhra Pradesh
			m_currencyCodeToSymbol[ "INR" ] = @"रु"; //Maharashtra
			m_currencyCodeToSymbol[ "INR" ] = @"रु"; //Karnataka
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Kosovo
			m_currencyCodeToSymbol[ "INR" ] = @"रु"; //West Bengal
			m_currencyCodeToSymbol[ "IQD" ] = @"د.ع.‏"; //Iraq
			m_currencyCodeToSymbol[ "CNY" ] = @"￥"; //China
			m_currencyCodeToSymbol[ "CHF" ] = @"SFr."; //Switzerland
			m_currencyCodeToSymbol[ "GBP" ] = @"£"; //United Kingdom
			m_currencyCodeToSymbol[ "MXN" ] = @"$"; //Mexico
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Austria
			m_currencyCodeToSymbol[ "CHF" ] = @"SFr."; //Liechtenstein
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Portugal
			m_currencyCodeToSymbol[ "NOK" ] = @"kr"; //Svalbard
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Netherlands
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Spain
			m_currencyCodeToSymbol[ "EGP" ] = @"ج.م.‏"; //Egypt
			m_currencyCodeToSymbol[ "HKD" ] = @"HK$"; //Hong Kong
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Cyprus
			m_currencyCodeToSymbol[ "AUD" ] = @"$"; //Australia
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Belgium
			m_currencyCodeToSymbol[ "CAD" ] = @"$"; //Canada
			m_currencyCodeToSymbol[ "LYD" ] = @"د.ل.‏"; //Libya
			m_currencyCodeToSymbol[ "SGD" ] = @"S$"; //Singapore
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Slovenia
			m_currencyCodeToSymbol[ "CAD" ] = @"$"; //French Guiana
			m_currencyCodeToSymbol[ "GTQ" ] = @"Q"; //Guatemala
			m_currencyCodeToSymbol[ "CHF" ] = @"sFr."; //Switzerland
			m_currencyCodeToSymbol[ "DZD" ] = @"د.ج.‏"; //Algeria
			m_currencyCodeToSymbol[ "MOP" ] = @"P"; //Macao
			m_currencyCodeToSymbol[ "NZD" ] = @"$"; //New Zealand
			m_currencyCodeToSymbol[ "CRC" ] = @"CRC"; //Costa Rica
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //Malta
			m_currencyCodeToSymbol[ "MAD" ] = @"د.م.‏"; //Morocco
			m_currencyCodeToSymbol[ "EUR" ] = @"€"; //San Marino
			m_currencyCodeToSymbol[ "PAB" ] = @"B/"; //Panama
			m_currencyCodeToSymbol[ "TND" ] = @"د.ت.‏"; //Tunisia
			m_currencyCodeToSymbol[ "ZAR" ] = @"R"; //Lesotho
			m_currencyCodeToSymbol[ "DOP" ] = @"RD$"; //Dominican Republic
			m_currencyCodeToSymbol[ "OMR" ] = @"ر.ع.‏"; //Oman
			m_currencyCodeToSymbol[ "VEB" ] = @"Bs"; //Venezuela
			
			// These handlers are attached once. Each one ignores events unless PurchaseItem has
			// started a purchase, so only results for purchases started here reach the stored
			// callback.
			CurrentProvider.OnPurchaseCancelled += OnCancelled;
			CurrentProvider.OnPurchaseFailure += OnFailure;
			CurrentProvider.OnSuccessfulPurchaseMade += OnSuccess;
		}
		
		void OnCancelled(IAPOfferType offer, Dictionary<string, object> errorData )
		{
			if( m_purchaseInProgress )
			{
				// The flag and overlay are cleared before the callback runs, so the callback can
				// start a new purchase without being rejected as concurrent.
				m_purchaseInProgress = false;
				
				if( m_currentPurchaseObject != null )
				{
					Destroy( m_currentPurchaseObject );
					m_currentPurchaseObject = null;
				}
				
				m_currentPurchaseCallback( IAPResult.Cancelled, offer, null );
			}
		}
		
		void OnFailure( IAPOfferType offer, Dictionary<String, object> errorData )
		{
			if( m_purchaseInProgress )
			{
				m_purchaseInProgress = false;
				
				if( m_currentPurchaseObject != null )
				{
					Destroy( m_currentPurchaseObject );
					m_currentPurchaseObject = null;
				}
				
				m_currentPurchaseCallback( IAPResult.Failure, offer, null );
			}
		}
		
		/// <summary>
		/// Only logs the result. The purchase has already been reported as successful by the time
		/// this runs.
		/// </summary>
		void VerifySuccess( bool success )
		{
			Debug.LogWarning( "Verify returned: " + success );
		}

		/// <summary>
		/// Returns the base 64 of the json and signature
		/// </summary>
		/// <returns>The verification string.</returns>
		/// <param name="originalJson">Original json.</param>
		/// <param name="signature">Signature.</param>
		string GetVerificationString( string originalJson, string signature )
		{
			// Builds a two-key JSON object, encodes it as UTF-8, and returns it as Base64 for the
			// verification request.
			var jsonOutput = new JSONClass();
			jsonOutput[ "SKPaymentTransactionReceiptSignedData" ] = originalJson;
			jsonOutput[ "SKPaymentTransactionReceiptSignature" ] = signature;
			
			byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes( jsonOutput.ToString() );
			string returnValue = System.Convert.ToBase64String( toEncodeAsBytes );
			return returnValue;
		}
		
		void OnSuccess( IAPOfferType offer, IAPReceiptData receiptData )
		{
			if( m_purchaseInProgress )
			{
				// Stays empty when there is no receipt, so verification is still requested but
				// without receipt data.
				String verificationString = String.Empty;
				
				if( receiptData != null )
				{
					verificationString = GetVerificationString( receiptData.ReceiptInfo, receiptData.Signature );
				}
				
				var contextData = new Dictionary<String, System.Object>();

				// Any exception while building the analytics context is swallowed, so verification
				// and the callback still run, possibly with only some of these keys set.
				try
				{
					Singleton<AnalyticsInterface>.Instance.AddLevelDetailsToData( contextData );
					contextData[ "localPrice" ] = offer.GetPrice();
					contextData[ "localCurrency" ] = IAPOffers.Instance.GetMainCurrencyType();
					
					if( receiptData != null )
					{
						contextData[ "productId" ] = receiptData.ProductIdentifier;
					}
				}
				catch
				{
				}
				
				Spitfire.CommerceMethods.VerifyCoinsInAppPurchase( m_currentMagProduct, verificationString, VerifySuccess, contextData, IAPOffers.Instance.GetMainCurrencyType() );
				// The offer's price is cast to float and added as is, with no currency conversion.
				Singleton<SaveDataManager>.Instance.GetSaveDataModel().IncreaseSpentDollars( (float)offer.GetPrice() );
				
				// This is cleared only after the verification request and spend update, and before
				// the callback, so a callback that starts another purchase is accepted.
				m_purchaseInProgress = false;
				
				if( m_currentPurchaseObject != null )
				{
					Destroy( m_currentPurchaseObject );
					m_currentPurchaseObject = null;
				}
				
				m_currentPurchaseCallback( IAPResult.Success, offer, receiptData );
			}
		}
	}
}

public class IAPReceiptData
{
    public IAPReceiptData(GooglePurchase transaction)
    {
        ProductIdentifier = transaction.productId;
        TransactionIdentifier = transaction.orderId;

        var dict = new Dictionary<String, object>();

        // The keys are fixed, so ReceiptInfo is always a JSON object with exactly these seven
        // fields.
        dict.Add("orderId", transaction.orderId);
        dict.Add("packageName", transaction.packageName);
        dict.Add("productId", transaction.productId);
        dict.Add("purchaseTime", transaction.purchaseTime);
        dict.Add("purchaseState", transaction.purchaseState);
        dict.Add("developerPayload", transaction.developerPayload);
        dict.Add("purchaseToken", transaction.purchaseToken);

        ReceiptInfo = Newtonsoft.Json.JsonConvert.SerializeObject(dict);
        Signature = transaction.signature;
    }

    public IAPReceiptData(com.amazon.device.iap.cpt.PurchaseResponse pr)
    {
        ProductIdentifier = pr.PurchaseReceipt.Sku;
        TransactionIdentifier = pr.PurchaseReceipt.ReceiptId;
        var dict = pr.PurchaseReceipt.GetObjectDictionary();

        ReceiptInfo = Newtonsoft.Json.JsonConvert.SerializeObject(dict);
        // For this source, Signature holds the user id and not a signature.
        Signature = pr.AmazonUserData.UserId;
    }

    /// <summary>
    /// All properties stay null. The setters are private, so nothing outside the constructors can
    /// fill them in later.
    /// </summary>
    public IAPReceiptData()
	{
	}
	
	public String ProductIdentifier { get; private set; }
	public String TransactionIdentifier { get; private set; }
	public String ReceiptInfo { get; private set; }
	public String Signature { get; private set; }
	
	override public string ToString()
	{
		return string.Format( "[IAPReceiptData: Receipt: {0} Signature: {1}]", ReceiptInfo, Signature );
	}
}
