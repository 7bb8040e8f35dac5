/*
 * Holds a serialized prefab reference and a SpecialEvent field for a popup component.
 */
using UnityEngine;

public class EventLevelsPopup : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_levelSelectPrefab;

    private SpecialEvent m_eventToShow;

    public void SetUp(SpecialEvent eventToShow)
    {

    }
	
	void Start () 
    {
	    
	}
	
	void Update () 
    {
	
	}
}
