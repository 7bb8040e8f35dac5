/*
 * Stores letter weights for biased random letters and a table of letter counts indexed by word
 * length.
 */
using UnityEngine;

public class WordLetterSettings : ScriptableObject
{
	[System.Serializable]
	public class LetterFrequency
	{
		[SerializeField]
		public char m_letter;

		[SerializeField]
		public int m_bias;
	}

	public int[] m_numberOfLetters;
	public LetterFrequency[] m_letterFrequency;

	public int GetNumberOfLetters( int wordLength )
	{
		// Lengths past the end of the table use its last entry; with 6 entries, a length of 9
		// reads index 5.
		return m_numberOfLetters[Mathf.Min( wordLength, m_numberOfLetters.Length - 1 )];
	}

	/// <summary>
	/// Picks a letter with chance proportional to its bias: with a=3 and b=1 the total is 4,
	/// targets 0 to 2 give 'a' and 3 gives 'b'. An empty table returns 'a', and all-zero biases
	/// return the last letter.
	/// </summary>
	public char GetRandomLetterBiased( System.Random rand )
	{
		int biasTotal = 0;

		foreach( var lf in m_letterFrequency )
		{
			biasTotal += lf.m_bias;
		}

		int targetBias = rand.Next( biasTotal );

		char targetLetter = 'a';

		biasTotal = 0;
		
		foreach( var lf in m_letterFrequency )
		{
			targetLetter = lf.m_letter;
			biasTotal += lf.m_bias;

			if( biasTotal > targetBias )
			{
				break;
			}
		}

		return targetLetter;
	}
}
