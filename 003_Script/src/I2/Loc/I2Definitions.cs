/*
 * Declares localization enums and an interface that returns a parameter's value from its name.
 * eLanguageDataFlags and TranslationFlag use power-of-two values, so they combine bitwise; for
 * example, KEEP_LOADED | NOT_LOADED = 6.
 */
using UnityEngine;

#pragma warning disable 0162 // unreachable code
#pragma warning disable 0429 // unreachable code

namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms }
	public enum ePluralType  { Zero, One, Two, Few, Many, Plural }
	public enum eLanguageDataFlags { DISABLED=1, KEEP_LOADED=2, NOT_LOADED= 4 }
	public enum TranslationFlag : byte { Normal=1, AutoTranslated=2 }

	public interface ILocalizationParamsManager
	{
		string GetParameterValue( string Param );
	}
}
