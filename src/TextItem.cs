using System; 

[System.Serializable]
public class TextItem
{
    public string key;
    public string value;
    public string tag;
    public string notes;
	
	public bool dirty;
	public bool keyLocked;

	public bool isDuplicate;

	/// <summary>
	/// Generic code to clean any text sent to the translatees and any text coming back in.
	/// </summary>
	public void CleanUpFormattingBeforeSave()
	{
		// Turns a literal backslash-n pair into a real newline. value must not be null.
		value = value.Replace( "\\n", "\n" );
	
		char correctApostrophe = '\'';
		char apostrophe1 = '‘';
		char apostrophe2 = '’';
		
		// Curly single quotes become straight apostrophes.
		value =  value.Replace( apostrophe1, correctApostrophe );
		value =  value.Replace( apostrophe2, correctApostrophe );
	}
}
