using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
	/// <summary>
	/// This class represents a single alias lookup and the global alias name it is linked to.
	/// </summary>
	[ComVisible(true), ComDefaultInterface(typeof(AliasName))]
	internal class CAliasName : AliasName
	{
		#region Fields
		/// <summary>
		/// Property Lookup string
		/// </summary>
		private string mLookupString;
		/// <summary>
		/// Alias of the look up string
		/// </summary>
		private string mAliasName;
		/// <summary>
		/// Complete Lookup string after expanding all aliases inside lookup string.
		/// </summary>
		private string	mCompleteLookupString;
		/// <summary>
		/// Cahed lookupString in Lower case for faster operation
		/// </summary>
		private string	mLookupStringLowerCase;
		/// <summary>
		/// Cached mAliasName in Lower case for faster operation.
		/// </summary>
		private string	mAliasNameLowerCase;
		/// <summary>
		/// Cached mCompleteLookupString in Lower case for Faster operation.
		/// </summary>
		private string  mCompleteLookupStringLowerCase;
		/// <summary>
		/// Reference to the alias names collection this alias belongs to.
		/// </summary>
		private CAliasNames mAliasNames;
		#endregion

		#region Constructors
		/// <summary>
		/// The collection is stored before the expansion because the expansion resolves inner
		/// aliases through it.
		/// </summary>
		internal CAliasName(string lookupString, string aliasName, CAliasNames aliasNames)
		{
			mLookupString = lookupString;
			mAliasName = aliasName;
			mAliasNames = aliasNames;
			this.CalculateCompleteLookupString();
			mAliasNameLowerCase = mAliasName.ToLower(CultureInfo.CurrentCulture);
			mLookupStringLowerCase = mLookupString.ToLower(CultureInfo.CurrentCulture);
			mCompleteLookupStringLowerCase = mCompleteLookupString.ToLower(CultureInfo.CurrentCulture);
		}
		#endregion

		#region AliasName Interface Implementation

		public string Lookup
		{
			get
			{
				return mLookupString;
			}
		}

		public string Alias
		{
			get
			{
				return mAliasName;
			}
		}

		internal string CompleteLookupString
		{
			get
			{
				return mCompleteLookupString;
			}
		}

		internal string LookupLowerCase
		{
			get
			{
				return mLookupStringLowerCase;
			}
		}

		internal string AliasLowerCase
		{
			get
			{
				return mAliasNameLowerCase;
			}
		}

		internal string CompleteLookupStringLowerCase
		{
			get
			{
				return mCompleteLookupStringLowerCase;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Replaces leading bracketed aliases with their lookups, e.g. "[Outer].X", where Outer's
		/// lookup is "Locals.Y", becomes "Locals.Y.X", provided the result starts with a prefix
		/// that RemoveStartPrefixInAlias strips.
		/// </summary>
		private void CalculateCompleteLookupString()
		{
			string completeLookupString = mLookupString;
			string expandedLookup = mAliasNames.RemoveStartPrefixInAlias(completeLookupString, false);
			bool lookupStartsWithPrefix = !NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase(expandedLookup, completeLookupString);
			// The loop only ends when prefix removal changes the string, so a lookup must
			// eventually start with a known prefix.
			while (!lookupStartsWithPrefix)
			{
				// Aliases would always appear at the beginning of the lookup string. The following code
				// fills out the interior alias
				int closingBracketIndex = completeLookupString.IndexOf(']');
				// Presumes the string starts with "[" and contains "]"; the name is the text
				// between them.
				string innerAliasName = completeLookupString.Substring(1, closingBracketIndex - 1);
				// The inner alias must already be in the collection, so an alias that is
				// referenced by others has to be added before them.
				AliasName innerAlias = mAliasNames.GetItemByAlias(innerAliasName);
				string innerLookupString = innerAlias.Lookup;
				// Replace swaps every occurrence of the bracketed name, not only the leading one.
				completeLookupString = completeLookupString.Replace("[" + innerAliasName + "]", innerLookupString);
				// Rechecked each pass because the inserted lookup may itself start with another
				// bracketed alias.
				expandedLookup = mAliasNames.RemoveStartPrefixInAlias(completeLookupString, false);
				lookupStartsWithPrefix = !NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase(expandedLookup, completeLookupString);
			}
			mCompleteLookupString = completeLookupString;
		}
		#endregion
	}
}
