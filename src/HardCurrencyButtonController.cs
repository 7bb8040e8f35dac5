/*
 * Supplies the hard-currency smart counter from the save data model and opens the hard-currency
 * popup on click.
 */
using System.Collections;
using UnityEngine;

public class HardCurrencyButtonController : SmartCounterFetch {


    [SerializeField] private tk2dUIItem m_uiItem;


    public override SmartCounter[] GetSmartCounters()
    {
		return new SmartCounter[]{ SaveDataManager.Instance.GetSaveDataModel().GetHardCurrencySmartCounter() };
    }
	
	override public bool ReadyToFetch()
	{
		if( SaveDataManager.Instance.GetSaveDataModel() != null	)
		{
			return true;
		}
		return false;
	}
	
	private IEnumerator Start()
	{
		// The click handler is attached only after the system loader reports it is initialised, so
		// earlier taps do nothing.
		while (!SystemLoader.Instance.IsInitialised())
		{
			yield return null;
		}
		m_uiItem.OnClick += OpenPopup;
	}
	
	private void OpenPopup () {
		CurrencyManager.Instance.ShowHardCurrencyPopup();
	}
}
