/*
 * Maps string names to double values on a DictionaryBase store, with typed adding, lookup, key
 * listing and a text dump of every entry.
 */
using System;
using System.Collections;

public class ParameterDictionary : DictionaryBase
  {
  public bool ContainsKey( string key)
    {
    return Dictionary.Contains(key);
    }

  public double this[ string key]
    {
    // A missing key returns null from the store, so this unboxing cast throws.
    get { return (double) Dictionary[key]; }
    set { Dictionary[key] = value; }
    }

  public override string ToString()
    {
    System.Text.StringBuilder Out = new System.Text.StringBuilder();
    foreach (DictionaryEntry d in this) {
      Out.Append(d.Key.ToString() + " : " + d.Value.ToString() + "\n");
      }
    return Out.ToString();
    }

  public void Add(string key, double val)
    { Dictionary.Add(key, val); }

  public ICollection Keys
    {
    get
      {
      return Dictionary.Keys;
      }
    }
  }
