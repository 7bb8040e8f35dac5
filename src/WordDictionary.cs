/*
 * Keeps a word list that must be sorted in the order string.CompareTo gives, and searches it by
 * binary search for exact words and for prefixes. It also returns random words, trying up to 50
 * times for one of a wanted length.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using UnityEngine.SceneManagement;

public class WordDictionary : ScriptableObject
{
	public string[] words;

	public bool ContainsWord( string word )
	{
		return indexOf( word ) != -1;
	}

	public bool WordExistsBeginningWith( string startString )
	{
		// Compares the start string with the same-length prefix of the middle word; an empty array
		// leaves start 0 and end -1, so the result is false.
		int start = 0, end = words.Length - 1;

		while( start < end ) 
		{
			int mid = (start + end) >>  1;

			string before = words[ mid ].Substring( 0, Math.Min( startString.Length, words[ mid ].Length ) );

			if ( before == startString ) 
			{
				return true;
			}

			if( startString.CompareTo( before ) < 0 )
			{
				end = mid - 1;
			} 
			else 
			{
				start = mid + 1;
			}
		}

		if( start == end 
		    && words[ start ].StartsWith( startString ) )
		{
			return true;
		}

		return false;
	}

	public string GetRandomWord()
	{
		return words[UnityEngine.Random.Range( 0, words.Length )];
	}

	/// <summary>
	/// After 50 misses it returns a random word of any length, so callers cannot count on the
	/// length matching.
	/// </summary>
	public string GetRandomWord( int lengthAttempt )
	{
		for( int i = 0; i < 50; i++ )
		{
			var attempt = GetRandomWord();
			if( attempt.Length == lengthAttempt )
			{
				return attempt;
			}
		}

		return GetRandomWord();
	}

	/// <summary>
	/// Returns the word's position or -1; an empty array skips the loop and gives -1.
	/// </summary>
	int indexOf( string word )
	{
		int start = 0, end = words.Length - 1;

		while( start < end ) 
		{
			int mid = (start + end) >>  1;
			
			String s = words[ mid ];
			if (word == s) 
			{
				return mid;
			}

			if(word.CompareTo( s ) < 0) 
			{
				end = mid - 1;
			} 
			else 
			{
				start = mid + 1;
			}
		}
		
		if (start == end && words[start] == word) 
		{
			return start;
		}
		
		return -1;
	}
}
