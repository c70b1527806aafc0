/*
 * Loads an XML item configuration file into a title and a list of ItemOpts, one for each Option
 * element. Each option holds a key, a caption, a description, a file filter, references and a
 * '|'-separated product list. ItemConfigHelper reads the file only on the first access to title or
 * optionDictionary, and later accesses return the cached results. ItemOpts.IsProductApplicable
 * lets callers filter that list by the current ArcGIS product.
 */
using System;
using System.Collections;
using System.Xml;
using System.Diagnostics;

namespace ESRI.ArcGIS.Integration.VS2005
{
	#region ItemOpts
	// Wrapper class to read in the item config's options
	class ItemOpts
	{
		private string _caption;
        private string _key;
		private string _refs;
        private string _prods;
        private string _desc;
        private string _fileFilter;

        public string caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

        public string key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string fileFilter
        {
            get { return _fileFilter; }
            set { _fileFilter = value; }
        }
        public string description
        {
            get { return _desc; }
            set { _desc = value; }
        }

        public string refs
        {
            get { return _refs; }
            set { _refs = value; }
        }
        /// <summary>
        /// Write-only. The raw string is kept for IsProductApplicable, and products splits it on
        /// each read.
        /// </summary>
        public string prods
        {
            set { _prods = value.Trim(); }
        }

        /// <summary>
        /// Pieces are not trimmed, so "A | B" yields "A " and " B". An empty string yields one
        /// empty element, not an empty array.
        /// </summary>
        public string[] products
        {
            get 
            { 
                if (_prods == null) 
                    return new string[0] ;
                return _prods.Split("|".ToCharArray()); 
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the enum name from ToString. With _prods
        /// "A|B", a product named B matches the second piece, but with "A| B" it matches nothing.
        /// </summary>
        public bool IsProductApplicable(ArcGISProduct arcgisProd)
        {
            // item is visible to all products if there is none specified 
            // or if the product is Unknown (design-time configuration)
            if (_prods == null || _prods == string.Empty || Equals(arcgisProd, ArcGISProduct.Unknown))
                return true;

            string[] applicableProds = _prods.Split("|".ToCharArray());
            string product = arcgisProd.ToString();
            foreach (string applicableProd in applicableProds)
            {
                if (applicableProd.Equals(product))
                    return true;
            }
            return false;
        }
    }
	#endregion
	#region ItemConfigHelper

	// To encapsulate resource creation.
	// Access point through optionDictionary.
	class ItemConfigHelper
	{
		/// <summary>
		/// Holds ItemOpts instances. Callers receive this same list, so any change they make is
		/// visible to later reads.
		/// </summary>
		private ArrayList _options = new ArrayList();
		private string _config;
		/// <summary>
		/// Besides caching the parsed file, a non-null value tells processOptions the file has
		/// already been read.
		/// </summary>
		private XmlDocument _xmlconfig;
		private string _xmlTitle;

        /// <summary>
        /// Title and Option are matched from the document root. Refs and Products use descendant
        /// paths relative to each Option node, so the first matching element at any depth below
        /// that option is used.
        /// </summary>
        private const string XML_TITLE = "//ItemOptions/Title";
        private const string XML_OPTION = "//ItemOptions/Option";
        private const string XML_REFS = "descendant::Refs";
        private const string XML_PRODS = "descendant::Products";

        public ItemConfigHelper(string configFile)
		{
			_config = configFile;
		}

        /// <summary>
        /// Any failure to read or parse the file is swallowed and reported as false, so
        /// processOptions then leaves the title and the options untouched.
        /// </summary>
        private bool setupXMLdoc() 
        {
            try
            {
                if (_xmlconfig == null)
                {
                    _xmlconfig = new XmlDocument();
                    _xmlconfig.Load(_config);
                }
                return true;
            }
            catch 
            {
                return false; 
            }
        }

        private void processOptions()
        {
            if (_xmlconfig != null)
                return;

            // must first load the xml file
            if (setupXMLdoc())
            {
                // Get XML contents
                // Get the title
                try
                {
                    // A missing Title makes SelectSingleNode return null, and reading InnerText on
                    // it throws. The catch then supplies the resource default.
                    _xmlTitle = _xmlconfig.DocumentElement.SelectSingleNode(XML_TITLE).InnerText;
                }
                catch 
                {
                    _xmlTitle = ArcGISIntegration.GetResourceString("LabelOptionDefault"); 
                }

                // Get the options
                XmlNodeList xOpts = _xmlconfig.DocumentElement.SelectNodes(XML_OPTION);

                _options.Clear();

                // Leave dictionary empty if there are no options.
                if (xOpts.Count == 0) 
                    return;

                // An Option without a name or caption attribute throws on .Value. That option is
                // skipped with a trace message, while the others are still read.
                foreach (XmlNode xOpt in xOpts)
                {
                    ItemOpts curOpt = new ItemOpts();
                    try
                    {
                        // name is the  src/template path
                        curOpt.key = xOpt.Attributes["name"].Value.Trim();
                        // caption is for the item listbox
                        curOpt.caption = xOpt.Attributes["caption"].Value.Trim();
                        // Get any resources, if any.
                        curOpt.refs = string.Empty;
                        if (xOpt.Attributes["description"] != null)
                            curOpt.description = xOpt.Attributes["description"].Value.Trim();
                        if (xOpt.Attributes["fileFilter"] != null)
                            curOpt.fileFilter = xOpt.Attributes["fileFilter"].Value.Trim();
                        // An absent or empty fileFilter falls back to the key, so every added
                        // option has a filter.
                        if (string.IsNullOrEmpty(curOpt.fileFilter))
                            curOpt.fileFilter = curOpt.key;

                        XmlNode xRefs = xOpt.SelectSingleNode(XML_REFS);
                        if (xRefs != null)
                            curOpt.refs = xRefs.InnerText.Trim();

                        XmlNode xProds = xOpt.SelectSingleNode(XML_PRODS);
                        if (xProds != null)
                            curOpt.prods = xProds.InnerText.Trim();

                        _options.Add(curOpt);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message, "itemConfigHelper - read xml error");
                    }
                }
            }
        }

        public string title
        {
            get 
            {
                // Every read calls processOptions, but the file is parsed only once.
                processOptions();
                return _xmlTitle; 
            }
        }

        public ArrayList optionDictionary
		{
			get 
			{
                processOptions();
                return _options;
			}
		}
	}
	#endregion
}
