/*
 * Shows either the regular price or an old and new offer price, depending on whether a discounted
 * product is given; every display field is optional.
 */
using ZalviZo;
using UnityEngine;

public class ShowOfferPrice : MonoBehaviour 
{
	[SerializeField] private GameObject m_regularHierarchy;
	[SerializeField] private GameObject m_onOfferHierarchy;
	[SerializeField] private tk2dTextMesh m_oldPrice;
	[SerializeField] private tk2dTextMesh m_newPrice;
	[SerializeField] private tk2dTextMesh m_regularPrice;
	public void SetUp(IAPOfferType originalProduct, IAPOfferType offerProduct)
	{
		if(m_regularHierarchy != null)
            m_regularHierarchy.SetActive(offerProduct == null);
		
		if(m_onOfferHierarchy != null)
            m_onOfferHierarchy.SetActive(offerProduct != null);

		if( offerProduct != null && m_newPrice != null)
        {
            m_newPrice.text = offerProduct.GetPriceString();
        }
        
        // The old and regular prices both come from originalProduct, which must be non-null when
        // either mesh is assigned.
        if(m_oldPrice != null)
        {
            m_oldPrice.text = originalProduct.GetPriceString();
        }
		
        if(m_regularPrice != null)
        {
            m_regularPrice.text = originalProduct.GetPriceString();
        }
	}
}
