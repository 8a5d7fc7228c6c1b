/*
 * Maps names to double weights. The indexer unboxes stored values as double, Add throws on a
 * duplicate key, and ToString writes one "key : value" line per entry.
 */
using System;
using System.Collections;
using System.Text;

public class BitWeightDictionary : DictionaryBase
{
	public double this[string key]
	{
		get { return (double)Dictionary[key]; }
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

	public void Add(string key,double val){
		Dictionary.Add(key,val);
	}
}
