/*
 * CompCategory holds a category's fixed identity (GUID, CATIDs text, caption, description, name),
 * set once in the constructor, plus the editable desktop, engine and server flags and groups, and
 * presents them to property browsing through ICustomTypeDescriptor. GetProperties builds the
 * visible list from the reflected properties, dropping the "Edit" category unless IsEditing is
 * set, and adds one CategoryPropertyDescriptor per key in CustomProperties. Results are cached in
 * two places: one for the unfiltered request and one for the last attribute filter used. Clone
 * produces an independent copy for editing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Reflection;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ESRI.ArcGIS.Integration.VS2005
{
    internal class CompCategory : ICustomTypeDescriptor
    {
        /// <summary>
        /// Decides whether the "Edit" properties (Groups and the three flags) appear in
        /// GetProperties; it is read only when a property list is built, not when a cached one is
        /// returned.
        /// </summary>
        public bool IsEditing = false;
        private string m_name = String.Empty;
        private System.Guid m_guid;
        private string m_utilClass;
        private string m_description;
        private string m_caption;
        private bool m_desktop = false;
        private bool m_engine = false;
        private bool m_server = false;
        private string[] m_groups;
        /// <summary>
        /// Unfiltered result of GetProperties; only this class sets it and nothing here clears it,
        /// so the first unfiltered list is the one returned afterwards.
        /// </summary>
        private PropertyDescriptorCollection m_propCache;
        /// <summary>
        /// Holds only the most recent filtered result; a request with a different filter replaces
        /// it.
        /// </summary>
        private FilterCache m_filterCache;

        /// <summary>
        /// Only the keys are read here: each key's ToString() names one extra
        /// CategoryPropertyDescriptor.
        /// </summary>
        public Hashtable CustomProperties = new Hashtable();

        public CompCategory(System.Guid g, string utilClass, string caption, string desc, string name)
        {
            m_guid = g;
            m_utilClass = utilClass;
            m_caption = caption;
            m_description = desc;
            m_name = name;	
        }

        /// <summary>
        /// The caches are not copied, so the clone builds its own property lists on first request.
        /// </summary>
        public CompCategory Clone()
        {
            CompCategory obj = new CompCategory(m_guid, m_utilClass, m_caption, m_description, m_name);
            obj.IsDesktop = this.IsDesktop;
            obj.IsEditing = this.IsEditing;
            obj.IsEngine = this.IsEngine;
            obj.IsServer = this.IsServer;
            // Groups is copied into a new array so the clone and the source can edit their groups
            // separately. A null Groups stays null.
            if (this.Groups != null)
            {
                string[] tmpGroups = new string[this.Groups.Length];
                this.Groups.CopyTo(tmpGroups, 0);
                obj.Groups = tmpGroups;
            }
            // Hashtable.Clone is shallow: the clone gets its own table, but the key and value
            // objects are shared with the source.
            obj.CustomProperties = (Hashtable)this.CustomProperties.Clone();
            return obj;
        }

        [
        Category("General")
        ]
        public System.Guid GUID
        {
            get
            {
                return m_guid;
            }
        }

        [
        Category("General")
        ]
        public string CATIDs
        {
            get
            {
                return m_utilClass;
            }
        }

        [
        Category("General")
        ]
        public string Description
        {
            get
            {
                return m_description;
            }
        }

        [
        Category("General")
        ]
        public string Caption
        {
            get
            {
                return m_caption;
            }
        }

        [
        Category("General"),
        DisplayName("(Name)")
        ]
        public string Name
        {
            get
            {
                // Falls back to the caption when no name was given, e.g. name "" and caption
                // "Tools" give "Tools".
                if (m_name == null || m_name == String.Empty)
                    return m_caption;
                else
                    return m_name;
            }
        }

        [
        Category("Edit")
        ]
        public string[] Groups
        {
            get
            {
                return m_groups;
            }

            set
            {
                m_groups = value;
            }
        }

        [
        Category("Edit")
        ]
        public bool IsDesktop
        {
            get
            {
                return m_desktop;
            }

            set
            {
                m_desktop = value;
            }
        }

        [
        Category("Edit")
        ]
        public bool IsEngine
        {
            get
            {
                return m_engine;
            }

            set
            {
                m_engine = value;
            }
        }

        [
        Category("Edit")
        ]
        public bool IsServer
        {
            get
            {
                return m_server;
            }

            set
            {
                m_server = value;
            }
        }

        //
        // Implementation of ICustomTypeDescriptor. This is the stuff that
        // does the actual work of returning custom properties for this class.
        //
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        /// <summary>
        /// Every descriptor, including the custom ones, reads and writes its value on this
        /// instance.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        public AttributeCollection GetAttributes()
        { return TypeDescriptor.GetAttributes(this, true); }

        private class FilterCache
        {
            public System.Attribute[] Attributes;
            public PropertyDescriptorCollection FilteredProperties;

            /// <summary>
            /// The filter counts as the same only if both arrays are non-null, equal in length and
            /// match element by element with Attribute.Match in the same order, so [A, B] and [B,
            /// A] are treated as different filters.
            /// </summary>
            public bool IsValid(System.Attribute[] other)
            {
                if (other == null || Attributes == null)
                    return false;

                if (Attributes.Length != other.Length)
                    return false;

                for (int i = 0; i < other.Length; i++)
                {
                    if (!Attributes[i].Match(other[i]))
                        return false;
                }

                return true;
            }
        }

        public PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            // A null array and an empty array are both treated as "no filter" and share
            // m_propCache.
            bool filtering = (attributes != null && attributes.Length > 0);
            PropertyDescriptorCollection cachedProps = this.m_propCache;
            FilterCache cachedFilter = this.m_filterCache;

            // Use the cached set of properties if we can...
            if (filtering && cachedFilter != null && cachedFilter.IsValid(attributes))
                return cachedFilter.FilteredProperties;
            else if (!filtering && cachedProps != null)
                return cachedProps;

            // We have to do the work ourselves.  First, we create our
            // own list that contains design time properties that 
            // match the given filter.
            PropertyDescriptorCollection props = new PropertyDescriptorCollection(null);

            // Passing true for noCustomTypeDesc makes TypeDescriptor reflect the class directly
            // instead of calling back into this method, which would recurse.
            foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(this, attributes, true))
            {
                if (this.IsEditing)
                {
                    props.Add(p);
                }
                else
                {
                    // Reflected properties without a Category attribute report the default
                    // category, not "Edit", so they are always listed.
                    if (!p.Category.Equals("Edit"))
                        props.Add(p);
                }
            }

            CategoryPropertyDescriptor pd;
            foreach (DictionaryEntry p in CustomProperties)
            {
                pd = new CategoryPropertyDescriptor(this, p.Key.ToString());

                // Without a filter every custom descriptor is added; with one, only those whose
                // attributes contain all the requested attributes.
                if (!filtering || pd.Attributes.Contains(attributes))
                    props.Add(pd);
            }

            // Cache the filtered properties, if we have to
            if (filtering)
            {
                FilterCache newFilter = new FilterCache();
                newFilter.Attributes = attributes;
                newFilter.FilteredProperties = props;
                this.m_filterCache = newFilter;
            }
            else
                this.m_propCache = props;

            return props;
        }

        /// <summary>
        /// Forwards a null filter, so the parameterless form hits the unfiltered cache.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        { return ((ICustomTypeDescriptor)this).GetProperties(null); }

        public object GetEditor(Type editorBaseType)
        { return TypeDescriptor.GetEditor(this, editorBaseType, true); }

        public PropertyDescriptor GetDefaultProperty()
        { return TypeDescriptor.GetDefaultProperty(this, true); }

        public EventDescriptor GetDefaultEvent()
        { return TypeDescriptor.GetDefaultEvent(this, true); }

        public string GetClassName()
        { return TypeDescriptor.GetClassName(this, true); }
    }
}
