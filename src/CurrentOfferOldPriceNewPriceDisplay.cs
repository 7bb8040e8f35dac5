/*
 * Shows the current priority sale's prices. On start it looks up the sale's original and new
 * in-app purchase offers by their unique IDs and writes each offer's price string into its own
 * text mesh.
 */
using UnityEngine;
using Newtonsoft.Json;
using ZalviZo;


public class CurrentOfferOldPriceNewPriceDisplay : MonoBehaviour
{
    [SerializeField]tk2dTextMesh m_oldPriceTextMesh;
    [SerializeField]tk2dTextMesh m_newPriceTextMesh; 

	/// <summary>
	/// This runs once, so the texts keep the prices from when the object started and do not follow
	/// later sale changes.
	/// </summary>
	void Start()
    {
        EventSaleData.EventSale sale = EventSaleManager.Instance.CurrentPrioritySale;

        // Old price
        string oldPriceID = sale.GetOriginalIAPReference();
        IAPOfferType oldOffer = IAPOffers.Instance.OfferForUniqueID(oldPriceID);
        m_oldPriceTextMesh.text = oldOffer.GetPriceString();

        // New price
        string newPriceID = sale.GetNewIAPReference();
        IAPOfferType newOffer = IAPOffers.Instance.OfferForUniqueID(newPriceID);
        m_newPriceTextMesh.text = newOffer.GetPriceString();
	}
}
