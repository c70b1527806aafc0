namespace ESRI.ArcGIS.Conversion
{
	// Imported by AddinSymbols and PackageSymbols; no type of it is used.
}
