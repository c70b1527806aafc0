using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// Reads the custom parameters of a project template ($LicenseInit$, $AddReference$,
	/// $AutoReference$, $RegisterForCOM$, $SetDebugApp$, $FixNativeLinks$, $ArcGISProduct$ and
	/// $ArcGISApp$).
	/// </summary>
	internal static class WizardParameterHelper
	{
		public const string ProductParameter = "$ArcGISProduct$";
		public const string AppParameter = "$ArcGISApp$";

		/// <summary>True only when the parameter is present with the value true.</summary>
		public static bool ParseCustomParam(Dictionary<string, string> replacementsDictionary, string key)
		{
			string value;
			bool result;
			return replacementsDictionary.TryGetValue(key, out value) && bool.TryParse(value, out result) && result;
		}

		public static ArcGISProduct ParseArcGISProduct(Dictionary<string, string> replacementsDictionary)
		{
			return ParseEnum(replacementsDictionary, ProductParameter, ArcGISProduct.Unknown);
		}

		public static ArcGISApp ParseArcGISApp(Dictionary<string, string> replacementsDictionary)
		{
			return ParseEnum(replacementsDictionary, AppParameter, ArcGISApp.Unknown);
		}

		private static T ParseEnum<T>(Dictionary<string, string> replacementsDictionary, string key, T defaultValue) where T : struct
		{
			string value;
			T result;
			if (replacementsDictionary.TryGetValue(key, out value) && Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result))
				return result;
			return defaultValue;
		}
	}
}
