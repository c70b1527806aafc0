namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// The ArcGIS products. The names are used as XML element names, parsed back from text and
	/// matched inside license product codes, so they must not change.
	/// </summary>
	public enum ArcGISProduct
	{
		Unknown,
		Desktop,
		Engine,
		Server
	}

	/// <summary>
	/// The Desktop applications. A name is both the application's executable name in the install's
	/// Bin folder and its Desktop feature name in assemblyGroups_Extension.xml.
	/// </summary>
	public enum ArcGISApp
	{
		None,
		Unknown,
		ArcMap,
		ArcCatalog,
		ArcScene,
		ArcGlobe
	}

	/// <summary>Where a searched text must stand in the text it is searched in.</summary>
	public enum StringMatchingOptions
	{
		Anywhere,
		Start,
		End,
		Complete
	}
}

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>What registration code a class holds, as ComponentCategoryPicker writes it and AddRegistration reads it.</summary>
	public enum IntegrationVersion
	{
		/// <summary>No COM registration functions.</summary>
		None,
		/// <summary>COM registration functions that this package did not write.</summary>
		Custom,
		/// <summary>The component category registration region this package writes.</summary>
		VS2005
	}
}
