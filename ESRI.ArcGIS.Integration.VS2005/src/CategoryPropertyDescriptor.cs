/*
 * Exposes one entry of a CompCategory's CustomProperties table as an editable property under the
 * "Custom Property" category. The value is captured when the descriptor is built and returned by
 * GetValue for any component. SetValue writes back only for the owning CompCategory, then re-reads
 * the stored value. PropertyType uses the captured value's runtime type, so the key must hold a
 * non-null value at construction.
 */
using System;
using System.Collections ;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using EnvDTE;

namespace ESRI.ArcGIS.Integration.VS2005
{
	//
	// Concrete PropertyDescriptor for 
	// manipulating CompCategory objects
	//
	internal class CategoryPropertyDescriptor : PropertyDescriptor 
	{
		object m_data;
		CompCategory m_owner;
		string m_key;

		public CategoryPropertyDescriptor(CompCategory compCat, string key) : 
			base(key, new System.Attribute[] {new CategoryAttribute("Custom Property")})
		{
			m_owner = compCat;
			m_key = key;

			Hashtable list = compCat.CustomProperties;
			if(list.ContainsKey(key))
			{
				m_data = list[key];
			}
		}

		public override bool Equals(object obj) 
		{
			return base.Equals (obj);
		}

		public override int GetHashCode () 
		{
			return base.GetHashCode();
		}

		public override bool IsReadOnly 
		{
			get { return false; }
		}

		public override void ResetValue(object component) {}

		public override bool CanResetValue(object component) 
		{
			return false;
		}

		public override bool ShouldSerializeValue(object component) 
		{ 
			return true; 
		}

		public override Type ComponentType 
		{
			get { return typeof(CompCategory); }
		}
		  
		public override Type PropertyType 
		{
			get { return m_data.GetType().UnderlyingSystemType; }
		}

		public override object GetValue(object component) 
		{
			return m_data;
		}

		/// <summary>
		/// Values for any component other than the owner are ignored, and no change event is raised
		/// for them.
		/// </summary>
		public override void SetValue(object component, object value) 
		{
			if(component == m_owner)
			{
				((CompCategory)component).CustomProperties[Name] = value;
				m_data = ((CompCategory)component).CustomProperties[Name];
				OnValueChanged(component, EventArgs.Empty);
			}
		}
	}
}
