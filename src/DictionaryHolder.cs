/*
 * Singleton giving scene-wide access to one assigned word dictionary.
 */
using UnityEngine;
using ZalviZo;

public class DictionaryHolder : Singleton<DictionaryHolder> {

	[SerializeField] private WordDictionary m_wordDictionary;
	
	public WordDictionary Get () {
	
		return m_wordDictionary;
	
	}
	
}
