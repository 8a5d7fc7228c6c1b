/*
 * Maps names to int values; Draw keeps aux bit numbers and colours in it. Add throws on a
 * duplicate key.
 */
using System;
using System.Collections;
using System.Text;


public class BitmapDictionary : DictionaryBase
{
	public bool ContainsKey(string key)
	{
		return Dictionary.Contains(key);
	}

	/// <summary>
	/// Returns the first key whose value equals val, in the hashtable's unspecified enumeration
	/// order, or "?" if none matches. When values repeat, which key is returned is not fixed.
	/// </summary>
	public string ReverseLookup(int val)
	{
		foreach(DictionaryEntry j in this) {
			if((int)j.Value==val){
				return (string)j.Key;
			}
		}
		return "?";
	}

	/// <summary>
	/// Reading a missing key unboxes null and throws NullReferenceException.
	/// </summary>
	public int this[string key]
	{
		get { return (int)Dictionary[key]; }
		set { Dictionary[key] = value; }
	}

	public override string ToString() 
	{
		StringBuilder builder = new StringBuilder();
		foreach( DictionaryEntry entry in this ) {
			builder.Append( entry.Key + " : " + entry.Value).Append(Environment.NewLine);
		}
		return builder.ToString();
	}

	public void Add(string key,int val)
	{
		Dictionary.Add(key,val);
	}

	public ICollection Keys
	{
		get { return Dictionary.Keys; }
	}
}
