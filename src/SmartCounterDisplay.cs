using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmartCounterDisplay : MonoBehaviour {
 
    [SerializeField] private tk2dTextMesh m_textMesh;					//textmesh to use

    [SerializeField] private float m_delay;								//wait so long after the change
    [SerializeField] private float m_rampToTime;						//delay between smooth counting
    [SerializeField] private string m_format;							//Format string e.g. {0}%

    [SerializeField] private SmartCounterFetch m_smartCounter;			//smart counters

    private int m_prevValue;											//current ramped value of counter
    private int m_lastCounter = 0;										//last update

    private List<SmartCounter> m_counters = new List<SmartCounter>();	//my copy of the counters in case we destroy the objects

    //call this
    public void SetDisplayFormat(string newFormat){
        m_format = newFormat;
    }
    
    private void OnEnable(){
        StartCoroutine(Initialise());
    }

	/// <summary>
	/// Stops callbacks into a disabled display; OnEnable resubscribes.
	/// </summary>
	private void OnDisable(){
		UnhookCounters();
	}
    
    //subscriber to smart counters (makes us independent from the target)
    private IEnumerator Initialise(){
        //wait
        while(!m_smartCounter.ReadyToFetch())
            yield return null;
        
        //assume zero to start off with
        int value = 0;
        
        //subscribe to counters and get total value of inputs
        UnhookCounters();

		m_lastCounter = 0;

		if(m_smartCounter.GetSmartCounters() != null){
	        foreach(SmartCounter sc in m_smartCounter.GetSmartCounters()){
	            sc.OnValueChange += ValueChanged;
				// With several counters, both values end as the last counter's current value.
				value = (m_prevValue = sc.Get());
                m_counters.Add(sc);
	        }
		}

		m_textMesh.text = string.Format(m_format, value);
		m_textMesh.Commit();
    }

	private void UnhookCounters()
	{
		foreach(SmartCounter counter in m_counters)
		{
			counter.OnValueChange -= ValueChanged;
		}
		m_counters.Clear();
	}
    
    //called when a counter changes
    //note if the object is disabled we can't start coroutines so we assume our changed item is modified
    public void ValueChanged(int value, int change, bool reset, Transform origin){
        // Changes while disabled are dropped; the next OnEnable reads the current value instead.
        if(enabled && gameObject.activeInHierarchy){
            if(reset){
                //if we're resetting, update immediately
                StopAllCoroutines();
                // A reset cancels pending delays and ramps, including an unfinished Initialise,
                // then starts from zero delay.
                StartCoroutine(WaitThenActivate(value, 0f, m_format));
            }else{
                //otherwies obey delay and ramp
                StartCoroutine(WaitThenActivate(value, m_delay, m_format));
            }           
        }
    }

	private string GenerateText(string format, int value)
	{
		string testString = string.Format (format, value);
		// Text longer than 100 characters is shown as empty.
		if(testString.Length > 100)
		{
			return string.Empty;
		}
		return testString;
	}

    //called after delay
    IEnumerator WaitThenActivate(int value, float delay, string format){
        yield return new WaitForSeconds(delay);

        m_lastCounter++;
        // Each ramp takes a ticket; a ramp that sees a newer ticket stops and leaves m_prevValue
        // at the number it last showed.
        int myCounter = m_lastCounter;

        if(m_rampToTime > 0){
    
            float timer = 0;
            while(timer < m_rampToTime){
                timer += Time.deltaTime;

                float param = Mathf.Clamp01(timer / m_rampToTime);
                // Truncates toward zero. Example: ramping 0 to 200 over 2 s shows 50 after 0.5 s.
                int nValue = (int)Mathf.Lerp(m_prevValue, value, param);

				m_textMesh.text = GenerateText(format, nValue);
				m_textMesh.Commit();

				yield return null;

                //someone else is counting that starts lower
                if(m_lastCounter != myCounter){
                    m_prevValue = nValue;
                    yield break;        //we've left our prevValue halfway
                }
            }

			m_textMesh.text = GenerateText(format, value);
			m_textMesh.Commit();
        }else{
			m_textMesh.text = GenerateText(format, value);
			m_textMesh.Commit();
        }
        
        // The next ramp starts from here.
        m_prevValue = value;
    }
}
