using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// The base components of the add-class wizard, read from customizations.xml in
	/// PackageUtility.SDKPackageXMLDir:
	///   &lt;Customizations&gt;&lt;Base label group products="Desktop|Engine"&gt;&lt;Description/&gt;
	///   &lt;Interface name assembly required="true|false"/&gt;&lt;Category product id/&gt;&lt;/Base&gt;...
	/// Only the bases of the installed products are offered.
	/// </summary>
	internal class CustomizationHelper
	{
		public const string DataFile = "customizations.xml";
		private readonly List<CustomizationBase> m_bases = new List<CustomizationBase>();

		public CustomizationHelper(ArcGISProduct[] installedProducts)
		{
			string file = Path.Combine(PackageUtility.SDKPackageXMLDir, DataFile);
			if (!File.Exists(file))
				return;
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			foreach (XmlElement node in doc.SelectNodes("Customizations/Base"))
			{
				CustomizationBase item = new CustomizationBase(node);
				foreach (ArcGISProduct product in installedProducts)
				{
					if (item.ApplicableProduct(product))
					{
						m_bases.Add(item);
						break;
					}
				}
			}
		}

		/// <summary>The groups of the bases that apply to the product (all products for Unknown), sorted.</summary>
		public string[] Groups(ArcGISProduct product)
		{
			List<string> groups = new List<string>();
			foreach (CustomizationBase item in m_bases)
				if (item.ApplicableProduct(product) && !groups.Contains(item.Group))
					groups.Add(item.Group);
			groups.Sort();
			return groups.ToArray();
		}

		public StringCollection Bases(ArcGISProduct product, string group)
		{
			StringCollection labels = new StringCollection();
			foreach (CustomizationBase item in m_bases)
				if (item.Group == group && item.ApplicableProduct(product))
					labels.Add(item.Name);
			return labels;
		}

		/// <summary>The base with that label, or null.</summary>
		public CustomizationBase GetCustomization(string label)
		{
			return m_bases.Find(delegate(CustomizationBase item) { return item.Name == label; });
		}
	}

	/// <summary>A base component: what a new class of it implements, and the categories it registers in.</summary>
	internal class CustomizationBase
	{
		private readonly string[] m_products;
		private readonly Dictionary<string, string> m_interfaceAssemblies = new Dictionary<string, string>();
		private readonly List<string> m_required = new List<string>();
		private readonly List<string> m_optional = new List<string>();
		private readonly List<KeyValuePair<string, string>> m_categories = new List<KeyValuePair<string, string>>();

		public CustomizationBase(XmlElement node)
		{
			Name = node.GetAttribute("label");
			Group = node.GetAttribute("group");
			XmlNode description = node.SelectSingleNode("Description");
			Description = description == null ? string.Empty : description.InnerText.Trim();
			m_products = node.GetAttribute("products").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (XmlElement itf in node.SelectNodes("Interface"))
			{
				string name = itf.GetAttribute("name");
				m_interfaceAssemblies[name] = itf.GetAttribute("assembly");
				if (itf.GetAttribute("required") == "true")
					m_required.Add(name);
				else
					m_optional.Add(name);
			}
			foreach (XmlElement cat in node.SelectNodes("Category"))
				m_categories.Add(new KeyValuePair<string, string>(cat.GetAttribute("product"), cat.GetAttribute("id")));
		}

		public string Name { get; private set; }

		public string Group { get; private set; }

		public string Description { get; private set; }

		/// <summary>Full names of the interfaces every class of this base implements; never null.</summary>
		public string[] RequiredInterfaces
		{
			get { return m_required.ToArray(); }
		}

		public string[] OptionalInterfaces
		{
			get { return m_optional.ToArray(); }
		}

		/// <summary>True when the base applies to the product; every base applies to Unknown.</summary>
		public bool ApplicableProduct(ArcGISProduct product)
		{
			return product == ArcGISProduct.Unknown || Array.IndexOf(m_products, product.ToString()) > -1;
		}

		/// <summary>The compcat.xml IDs of the categories for the product (for Unknown, of every product).</summary>
		public string[] ComponentCategories(ArcGISProduct product)
		{
			List<string> ids = new List<string>();
			foreach (KeyValuePair<string, string> cat in m_categories)
				if ((product == ArcGISProduct.Unknown || cat.Key == product.ToString()) && !ids.Contains(cat.Value))
					ids.Add(cat.Value);
			return ids.ToArray();
		}

		/// <summary>The assemblies (names in the install's .NET folder) that define the interfaces.</summary>
		public string[] Assemblies(StringCollection interfaceNames)
		{
			List<string> assemblies = new List<string>();
			foreach (string name in interfaceNames)
			{
				string assembly;
				if (m_interfaceAssemblies.TryGetValue(name, out assembly) && !assemblies.Contains(assembly))
					assemblies.Add(assembly);
			}
			return assemblies.ToArray();
		}
	}
}
