/*
 * Holds what is known about one class in the code model: the EnvDTE CodeClass, the categories
 * registered to it, a start and end TextPoint bounding its replaceable range, a version, and a
 * deletion-warning flag. It also keeps custom property tables per category ID. These map a
 * category ID to a Hashtable of property name to value.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Drawing.Drawing2D;
using EnvDTE;
using System.Windows;
using System.Windows.Forms ;
using System.ComponentModel;
using textmgr = Microsoft.VisualStudio.TextManager.Interop;
using shellinterop = Microsoft.VisualStudio.Shell.Interop;

namespace ESRI.ArcGIS.Integration.VS2005
{
	internal class CodeClassCategory
	{
		private EnvDTE.CodeClass m_codeclass = null;
		private EnvDTE.TextPoint m_startPt = null;
		private EnvDTE.TextPoint m_endPt = null;
		
		// store custom registered properties
		// <cat id, <property, object> >
		private Hashtable m_propertySets = new Hashtable();

		// categories registered to the class
		private StringCollection m_checkedCategories = null;

		private IntegrationVersion m_codeVersion;
		// if floating license existing, need to warn when replacing implementation code
		private bool m_deleteWarning = false;

		// use CodeElements to query class
		public CodeClassCategory(EnvDTE.CodeClass inClass)
		{
			m_codeclass = inClass;
			m_codeVersion = IntegrationVersion.None;
			m_deleteWarning = false;
		}

		/// <summary>
		/// Stores the caller's Hashtable itself, replacing any earlier table for this ID, so later
		/// edits to that table by the caller show up here.
		/// </summary>
		public void SetCustomProperties(string CatID, Hashtable props)
		{
			if(m_propertySets.ContainsKey(CatID))
			{
				m_propertySets[CatID] = props;
			}
			else
			{
				m_propertySets.Add(CatID, props);
			}
		}

		/// <summary>
		/// Creates the ID's table on first use; an existing name is overwritten, so repeated calls
		/// keep one entry per name.
		/// </summary>
		public void SetCustomProperty(string CatID, string propName, bool propVal)
		{
			if(!m_propertySets.ContainsKey(CatID))
			{
				Hashtable props = new Hashtable();
				props.Add(propName, propVal);
				m_propertySets.Add(CatID, props);
			}
			else
			{
				Hashtable props = (Hashtable)m_propertySets[CatID];
				if( props.ContainsKey(propName) )
				{
					props[propName] = propVal;
				}
				else
				{
					props.Add(propName, propVal);
				}
			}
		}

		/// <summary>
		/// Returns the stored table itself, or null when the ID has none.
		/// </summary>
		public Hashtable GetCustomProperties(string CatID)
		{
			if( m_propertySets.ContainsKey(CatID))
			{
				return (Hashtable)m_propertySets[CatID];
			}
			return null;
		}

		/// <summary>
		/// Null means either the ID or the property name is missing; the two cases are not told
		/// apart.
		/// </summary>
		public object GetCustomProperty(string CatID, string propName)
		{
			if( m_propertySets.ContainsKey(CatID))
			{
				Hashtable props = (Hashtable)m_propertySets[CatID];
				if(props.ContainsKey(propName)) return props[propName];
			}
			return null;
		}

		public EnvDTE.CodeClass CodeClass
		{
			get
			{
				return m_codeclass;
			}
			set
			{
				m_codeclass = value;
			}
		}

		/// <summary>
		/// Empty rather than null when no class is attached.
		/// </summary>
		public string DisplayName
		{
			get
			{
				if( m_codeclass == null )
					return string.Empty;

				return m_codeclass.FullName;
			}
		}

		/// <summary>
		/// Null until a caller assigns a collection; the assigned collection is kept by reference.
		/// </summary>
		public StringCollection CheckedCategories
		{
			set
			{
				m_checkedCategories = value;
			}
			get
			{
				return m_checkedCategories;
			}
		}

		public EnvDTE.TextPoint ReplaceStartPoint
		{
			get
			{
				return m_startPt;
			}
			set
			{
				m_startPt = value;
			}
		}

		public EnvDTE.TextPoint ReplaceEndPoint
		{
			get
			{
				return m_endPt;
			}
			set
			{
				m_endPt = value;
			}
		}	

		public CodeClassCategory Self
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Starts as IntegrationVersion.None until set.
		/// </summary>
		public IntegrationVersion CodeVersion
		{
			get
			{
				return m_codeVersion;
			}
			set
			{
				m_codeVersion = value;
			}
		}

		// whether warning on license floating or deleting code
		public bool CodeDeletionWarning
		{
			get
			{
				return m_deleteWarning;
			}
			set
			{
				m_deleteWarning = value;
			}
		}
	}
}
