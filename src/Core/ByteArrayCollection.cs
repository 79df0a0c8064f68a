/*
 * Keeps named ByteArray values in a Hashtable keyed by string. Assigning null removes the name, so
 * the table never stores null, and reading an absent name yields null. Two collections are equal
 * when they hold the same number of names and each value equals, byte by byte, the other's value
 * under the same name.
 */
using System;
using System.Collections;

namespace Galsabex.Payments.Core
{
	/// <summary>
	/// Wrapper for other collections
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerStepThrough]
	public class ByteArrayCollection
	{
		private Hashtable collection_ = new Hashtable();

		//constructors
		public ByteArrayCollection()
		{
		}

		//gets/sets
		public ByteArray this[string name]
		{
			get
			{
				return (ByteArray)collection_[name];
			}
			set
			{
				if (value != null)
				{
					collection_[name] = value;
				}
				else
				{
					collection_.Remove(name);
				}
			}

		}

		public override bool Equals(object obj)
		{
			bool b = false;
			ByteArrayCollection bcollection = obj as ByteArrayCollection;
			if (bcollection != null)
			{
				if (collection_.Count == bcollection.collection_.Count)
				{
					b = true;
					foreach (string key in collection_.Keys)
					{
						if (!(collection_[key]).Equals(bcollection.collection_[key])) b = false;
					}
				}
			}
			return b;
		}
		/// <summary>
		/// Equal collections always share a count, so this stays consistent with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return collection_.Count;
		}

		public override string ToString()
		{
			string res = "(";
			bool first = true;
			foreach (string key in collection_.Keys)
			{
				if (!first) res += ", ";
				res += key + ":";
				res += ((ByteArray)collection_[key]).ToString ();
				first = false;
			}
			res += ")";
			return res;
		}

	}
}
