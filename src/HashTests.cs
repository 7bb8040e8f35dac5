/*
 * Measures how evenly a salted sum of character products spreads random strings. On Start it
 * hashes one million random 32-letter strings, then logs the odd and even counts and the lowest,
 * highest and average deviation of the counts in 100 buckets taken by hash modulo 100.
 */
using UnityEngine;

public class HashTests : MonoBehaviour {

	public HashTests()
	{
	}
	
	private int GenerateRandomHash()
	{
		string data = string.Empty;
		for ( int i = 0; i < 32; i++ )
		{
			char c = (char) ( 'A' + Random.Range( 0, 26 ) );
			data += c;
		}

		string salt = "AB_Mix_Test";
		int hashcode = 0;
		for ( int i = 0; i < 32; i++ )
		{
			// Each letter code is multiplied by the salt character at the same position modulo the
			// salt length, and the products are summed.
			hashcode += data[ i ] * salt[ i % salt.Length ];

		}

		return hashcode;
	}

	// Use this for initialization
	void Start () 
	{
		int oddTotal = 0;
		int evenTotal = 0;

		int[] outcomes = new int[ 100 ];
		int totalTrials = 1000000;
		for ( int i = 0; i < totalTrials; i++ )
		{
			int hash = GenerateRandomHash();

			// Letter and salt codes are positive and 32 terms stay far below int range, so the
			// hash is positive and hash % 100 indexes 0 to 99.
			outcomes[ hash % 100 ]++;

			if ( hash % 2 == 1 ) 
			{
				oddTotal++;
			}
			else
			{
				evenTotal++;
			} 
		}

		DebugLog.Log( "ODDS: " + oddTotal );
		DebugLog.Log( "EVENS: " + evenTotal );

		int max = 0;
		int min = int.MaxValue;
		int variationTotal = 0;
		for ( int i = 0; i < 100; i++ )
		{
			max = Mathf.Max( outcomes[ i ], max );
			min = Mathf.Min( outcomes[ i ], min );

			variationTotal += Mathf.Abs( outcomes[ i ] - ( totalTrials / 100 ) );
		}

		DebugLog.Log( "MIN: " + min + " MAX: " + max + " VARIATION AVERAGE: " + ( (float) variationTotal / totalTrials ) );
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
