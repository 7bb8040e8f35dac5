using UnityEngine;

//used to log events that have more than a counter. 

public class SmartCounter {
	private int m_value;
	
    public delegate void SmartCounterValueChange(int newValue, int change, bool reset, Transform origin);
    
	public SmartCounter(){
	}
	
	public SmartCounter(int startValue){
		m_value = startValue;
	}
	
	public event SmartCounterValueChange OnValueChange;	

	//inform of a new value
	public void Set(int newValue, bool reset, Transform origin){
		// Listeners fire only on a real change or a forced reset; change is new minus old, e.g. 5
		// to 8 gives 3.
		if(m_value != newValue || reset){
			if(OnValueChange != null)
				OnValueChange(newValue, newValue - m_value, reset, origin);
		}

        // Stored even when nothing is listening.
        m_value = newValue;
	}
    
    //return the current value
    public int Get(){
    	return m_value;
    }
}
