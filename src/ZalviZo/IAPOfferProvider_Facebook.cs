/*
 * Sells offers through Facebook canvas payments on web builds. Setup keeps the offers that have a
 * Facebook product URL and starts a coroutine that waits for login, then validates each offer with
 * a Facebook API request; only offers that pass can be looked up or bought. DoPurchase opens the
 * payment dialog and hands the result to HandlePaymentResponse, which verifies completed payments
 * through a cloud call, waits on initiated ones, and reports success or failure to the base class.
 * m_purchaseInProgress is shared by these coroutines and by CompleteAsyncTransaction, which
 * settles payments reported later by a realtime update; each flow clears it when done. Start
 * separately fetches the user's currency once the user is logged in and the profile is ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Facebook.Unity;

namespace ZalviZo
{
	public class IAPOfferProvider_Facebook : IAPOfferProvider
	{
		/// <summary>
		/// Stays "UNKNOWN" until Start reads the user's currency from Facebook; GetMainCurrencyType
		/// returns it as is.
		/// </summary>
		string m_currencyCode = "UNKNOWN";

		/// <summary>
		/// Named text keys sent as named_text_replacement in failure data, one each for an
		/// unverified payment, an unknown error, and a payment still waiting for its realtime
		/// update.
		/// </summary>
		[NamedText][SerializeField] string m_failureTextUnverified;
		[NamedText][SerializeField] string m_failureTextUnknownError;
		[NamedText][SerializeField] string m_failureTextWaitForUpdate;

		bool m_initialised; // means the plugin is ready, not the provider is ready

		/// <summary>
		/// Candidates are the offers with a Facebook URL; valid offers are the candidates whose
		/// validation succeeded, in the same order. m_validOffers is null until validation starts,
		/// so HasItems is false until then.
		/// </summary>
		List<IAPOfferType> m_candidateOffers;
		List<IAPOfferType> m_validOffers;

		/// <summary>
		/// Non-null while a payment flow runs; IsProcessingPurchase reports this, and verification
		/// reads the product URL from it.
		/// </summary>
		IAPOfferType m_purchaseInProgress;

		public override void Setup(List<IAPOfferType> withOffers)
		{
			if(withOffers != null && withOffers.Count > 0)
			{
				DebugLog.Log("[IAPOfferProvider] Setup");

				m_candidateOffers = new List<IAPOfferType>();
				foreach(IAPOfferType ot in withOffers)
				{
					// Offers without a Facebook URL are dropped here and never reach validation.
					if(!string.IsNullOrEmpty(ot.FacebookProductURL))
					{
						DebugLog.Log("Add Candidate: " + ot.FacebookProductURL);
						m_candidateOffers.Add(ot);
					}
				}

				// Validation runs across frames and fills m_validOffers one offer at a time, so
				// lookups and purchases made meanwhile see only the offers validated so far.
				StartCoroutine(ValidateOffers());
			}
		}

		public override void DoPurchase(IAPOfferType offer)
		{
			// Looks the offer up among validated offers by URL. If the offer failed validation, or
			// validation has not reached it yet, this stays null and no payment dialog opens.
			m_purchaseInProgress = OfferForProductID(offer.FacebookProductURL);
			if(m_purchaseInProgress != null)
			{
				// The plugin calls back with the result, and handling runs as a coroutine so it
				// can wait on cloud calls across frames.
				Facebook.Unity.FacebookDelegate<Facebook.Unity.IPayResult> callback = delegate(Facebook.Unity.IPayResult result) {
					StartCoroutine(HandlePaymentResponse(result));
				};
				
				// Requests a quantity of one and leaves the other optional payment parameters
				// unset.
				FB.Canvas.Pay(
					offer.FacebookProductURL, //product (object or consumable URL)
					"purchaseitem", //action
					1, //quantity
					null, //quantity_min
					null, //quantity_max
					null, //request_id
					null, //pricepoint_id
					null, //test_currency
					callback);
			}
		}

		public override IAPOfferType OfferForProductID(string productId)
		{
			// Matches on the Facebook product URL, which serves as the product ID for this
			// provider. Returns null before any offer is validated.
			if(HasItems())
				return m_validOffers.Find(delegate(IAPOfferType ot) {return ot.FacebookProductURL == productId; });
			return null;
		}

		public override bool HasItems()
		{
			return (m_validOffers != null) && (m_validOffers.Count > 0);
		}

		public override bool IsProcessingPurchase()
		{
			return m_purchaseInProgress != null;
		}

		public override string GetMainCurrencyType()
		{
			return m_currencyCode;
		}

		public override List<IAPOfferType> GetAllProducts()
		{
			return m_validOffers;
		}
		
		public override bool IsSupportedForCurrentPlatform()
		{
			return ((Application.platform == RuntimePlatform.WebGLPlayer) || 	// Web
					(Application.platform == RuntimePlatform.OSXWebPlayer) || 	// Web player (Mac)
					(Application.platform == RuntimePlatform.WindowsWebPlayer) ); 	// Web player (Windows)
		}

		IEnumerator ValidateOffers()
		{
            // Nothing is validated until the user logs in. If that never happens, m_validOffers
            // stays null and HasItems stays false.
            while (!FB.IsLoggedIn)
            {
                yield return null;
            }

			m_validOffers = new List<IAPOfferType>();

			foreach(IAPOfferType ot in m_candidateOffers)
			{
				DebugLog.Log("[IAPOfferProvider] Validating: " + ot.FacebookProductURL);
				// Each product is checked with a POST request carrying its escaped URL. Offers are
				// checked one at a time, and each waits for its response before the next starts.
				FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter("?id=" + WWW.EscapeURL(ot.FacebookProductURL), HttpMethod.POST, false);
                while (!apiWaiter.IsDone())
                {
                    yield return null;	//don't do any work here
                }

				// Only offers whose response passes IsValidProductData get parsed product data
				// attached and become purchasable. The rest are logged and left out.
				if(FacebookProductData.IsValidProductData(apiWaiter.GetGraphResponse()))
				{
					DebugLog.Log("[IAPOfferProvider] Validated!");

					FacebookProductData data = new FacebookProductData(apiWaiter.GetGraphResponse());
					ot.FacebookProduct = data;
					m_validOffers.Add(ot);
				}
				else
				{
					DebugLog.Log("[IAPOfferProvider] Could not Validate :(");
				}
			}
		}

		public void CompleteAsyncTransaction(RealtimeUpdateData rtud)
		{
			StartCoroutine(DoCompleteAsyncTransaction(rtud));
		}
		
		IEnumerator DoCompleteAsyncTransaction(RealtimeUpdateData rtud)
		{
			// Resolves the offer again from the update's product ID, so verification and failure
			// reports use the right offer even when this runs after the original purchase flow has
			// ended.
			m_purchaseInProgress = OfferForProductID(rtud.ProductID);
			
			// Only completed updates are verified and awarded. Updates with any other status are
			// still dismissed below.
			if(rtud.Status == RealtimeUpdateStatus.COMPLETED)
			{
				// this cleans up any updates still sitting in the realtime update system
				yield return StartCoroutine(VerifyAndFinalizeCurrentTransaction(rtud.TransactionID));
			}
			
			// The "dismissTransactionUpdate" cloud call is made for every update, whatever its
			// status. Messages are refreshed only when the call succeeds and its result holds
			// "dismissed" as true.
			Dictionary<string,object> cloudParams = new Dictionary<string, object>();
			cloudParams.Add("paymentId", rtud.TransactionID);
			ParseCloudCallWaiter<Dictionary<string, object>> callWaiter = new ParseCloudCallWaiter<Dictionary<string, object>>("dismissTransactionUpdate", cloudParams);
			while(!callWaiter.IsDone())
				yield return null;
			
			bool didDismissMessage = false;
			if(!callWaiter.IsError() && callWaiter.GetResult().TryGetValue("dismissed", out didDismissMessage) && didDismissMessage)
			{
				yield return StartCoroutine(Singleton<ParseMessageManager>.Instance.RefreshMessages());
			}
			
			// Clears the purchase state once the update is settled, so IsProcessingPurchase turns
			// false.
			m_purchaseInProgress = null;
		}

		IEnumerator HandlePaymentResponse(IPayResult result)
		{
			// Give the UI a frame to show the processing indicator before kicking off validation/error handling
			// Validation uses cloud code - which causes the UI to freeze behind the "processing" indicator until the 
			// cloud call returns
			yield return null; 

			// The branch below runs only when both status and a payment_id are read from the
			// result dictionary and status is not empty. Otherwise the payment is reported as
			// failed, with the raw result as the reason.
			string status = null;
			long paymentId = 0;

			// HACK need to parse out status...
			// No nice dictionary from unity facebook plugin
			if(result.ResultDictionary.TryGetValue<string>("status", out status) && !String.IsNullOrEmpty(status) &&
				result.ResultDictionary.TryGetValue<long>("payment_id", out paymentId))
			{
				DebugLog.Log("[IAPOfferProvider] HandlePaymentResponse- status: " + status);
				// Status is lowered before comparing, so "COMPLETED" and "completed" both go to
				// server verification.
				if(status.ToLower() == "completed")
				{
					yield return StartCoroutine(VerifyAndFinalizeCurrentTransaction(paymentId));
				}
				else if(status.ToLower() == "initiated")
				{
					// Response only passed back to UI after our backend has processed the payment. If we get an initiated 
					// message then our payment didn't process within the 90sec timeout (Google seems a bit slow)
					// This is 'OK' since we will get a realtime update when the payment completes(watchForPaymentUpdates).
					// We wait for this to process, the, refresh and clear messages.

					Dictionary<string, object> cloudParams = new Dictionary<string, object>();
					// The product URL comes from m_purchaseInProgress, which DoPurchase set, and
					// is sent with the payment ID to the waitForPaymentCompletion cloud call.
					cloudParams.Add("productId", m_purchaseInProgress.FacebookProductURL);
					cloudParams.Add("paymentId", paymentId);

					ParseCloudCallWaiter<Dictionary<string, object>> parseMessageCreator 
						= new ParseCloudCallWaiter<Dictionary<string, object>>("waitForPaymentCompletion", cloudParams);

					// BLOCKS until message is realtime pushed.. 
					while(!parseMessageCreator.IsDone())
						yield return null;

					if(!parseMessageCreator.IsError())
					{
						yield return StartCoroutine(Singleton<ParseMessageManager>.Instance.RefreshMessages());				
						// After a successful wait, messages are refreshed and the purchase is
						// reported as cancelled, not successful, using the wait-for-update text.
						HandlePurchaseCancelled(m_purchaseInProgress, GetDataDictionary(null, m_failureTextWaitForUpdate));	
					}
					else  
					{
						var data = GetDataDictionary("waitForPaymentCompletion failed: " + parseMessageCreator.GetError(), m_failureTextUnknownError);
						HandlePurchaseFailure(m_purchaseInProgress, data);
					}
				}
				else
				{
					var data = GetDataDictionary("Unexpected IPayResult status: " + status, m_failureTextUnknownError);
					HandlePurchaseFailure(m_purchaseInProgress, data);
				}
			}
			else
			{
				var data = GetDataDictionary("Unexpected IPayResult (no status/payment_id): " + result.RawResult, m_failureTextUnknownError);
				HandlePurchaseFailure(m_purchaseInProgress, data);

			}

			// Every branch ends here, so the purchase state is cleared whether the payment
			// succeeded, failed or is still pending.
			m_purchaseInProgress = null;
		}

		/// <summary>
		/// Asks the "verifyFacebookPayment" cloud function to check the payment ID against the
		/// in-progress offer's URL. A "verified" value of true reports success with an empty
		/// receipt, false reports an unverified failure, and a call error reports an unknown error.
		/// Both the direct payment response and the realtime update path call this, and it leaves
		/// m_purchaseInProgress for the caller to clear.
		/// </summary>
		IEnumerator VerifyAndFinalizeCurrentTransaction(long paymentId)
		{
			if(m_purchaseInProgress != null)
			{
				var cloudParams = new Dictionary<string, object>();
				cloudParams.Add("paymentId", paymentId);
				cloudParams.Add("productUrl", m_purchaseInProgress.FacebookProductURL);
				
				ParseCloudCallWaiter<Dictionary<string, object>> verificationWaiter 
					= new ParseCloudCallWaiter<Dictionary<string, object>>("verifyFacebookPayment", cloudParams);
				
				while(!verificationWaiter.IsDone())
					yield return null;
				
				if(!verificationWaiter.IsError())
				{
					// Reads "verified" with a cast, so the result must contain that key as a
					// boolean.
					bool success = (bool)verificationWaiter.GetResult()["verified"]; 															
					if(success)
					{
						var rd = new IAPReceiptData();						
						HandlePurchaseSuccess(m_purchaseInProgress, rd);
					}
					else
					{
						var data = GetDataDictionary("Unverified Payment", m_failureTextUnverified);
						HandlePurchaseFailure(m_purchaseInProgress, data);
					}
				}
				else
				{
					var data = GetDataDictionary("Verification failed: " + verificationWaiter.GetError(), m_failureTextUnknownError);
					HandlePurchaseFailure(m_purchaseInProgress, data);
				}
			}
			else
			{
				// With no offer in progress, nothing is sent to the server and the failure is
				// reported with a null offer.
				var data = GetDataDictionary("No Purchase in Progress", m_failureTextUnknownError);
				HandlePurchaseFailure(m_purchaseInProgress, data);
			}
		}

		/// <summary>
		/// Waits for login and a loaded profile, then requests the currency field and stores
		/// user_currency from the returned currency object. If the response is empty or lacks that
		/// field, m_currencyCode stays "UNKNOWN".
		/// </summary>
		IEnumerator Start()
		{    
            // Wait till logged in and user params are available
            while (!FB.IsLoggedIn || !Singleton<FacebookManager>.Instance.HasInitialisedProfile())
                yield return null;

            FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter("me?fields=currency&access_token=" + AccessToken.CurrentAccessToken.TokenString, HttpMethod.GET, true);
            while (!apiWaiter.IsDone())
            {
                yield return null;  //don't do any work here
            }

            if (!String.IsNullOrEmpty(apiWaiter.GetResult()))
            {
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(apiWaiter.GetResult());
                JObject currencyInfo;
                JToken currencyCode;

                if (data.TryGetValue<JObject>("currency", out currencyInfo) && currencyInfo != null && currencyInfo.TryGetValue("user_currency", out currencyCode))
                {
                    m_currencyCode = currencyCode.ToObject<string>();

                    DebugLog.Log("[IAPOfferProvider] Got User Currency: '" + m_currencyCode + "'");
                }
            }
            else
            {
                DebugLog.Log("[IAPOfferProvider] Couldn't perform get User Currency request...");
            }
        }		

		/// <summary>
		/// Builds the failure data for HandlePurchaseFailure. "reason" holds a log-style message
		/// and "named_text_replacement" holds a text key, and each is added only when non-empty;
		/// "facebook_payment" is always true. For example, GetDataDictionary(null, key) yields only
		/// the text key and the flag.
		/// </summary>
		Dictionary<string, object> GetDataDictionary(string failReason, string namedTextReplacement)
		{
			var data = new Dictionary<string, object>();
			if(!String.IsNullOrEmpty(failReason))
				data.Add("reason", failReason);
			if(!String.IsNullOrEmpty(namedTextReplacement))
				data.Add("named_text_replacement", namedTextReplacement);
			// Add indicator that this dictionary came from facebook
			data.Add("facebook_payment", true);
			
			return data;
		}
	}
}
