/*
 * Lets the property grid show a chosen subset of an object's properties while edits still reach
 * the object. The wrapper answers the grid's ICustomTypeDescriptor calls. Its constructor builds
 * the property list once: it wraps each listed property of the object in a descriptor that
 * forwards to the wrapped object, then adds the wrapper class's own listed properties.
 * FieldWrapper and SectionWrapper only supply the name lists, and FieldWrapper.Create wraps a
 * field array item by item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.C1Report;

namespace GaldaBex
{
	/// <summary>
	/// Shows an object in the property grid with only the listed properties (those it has);
	/// values are read from and written to the object itself.
	/// </summary>
	public class PropertyFilterWrapper : ICustomTypeDescriptor
	{
		private readonly object _wrapped;
		private readonly PropertyDescriptorCollection _properties;

		protected PropertyFilterWrapper(object wrapped, string[] propertyNames)
			: this(wrapped, propertyNames, null)
		{
		}

		/// <summary>ownPropertyNames: properties of the wrapper class itself shown after the wrapped ones.</summary>
		protected PropertyFilterWrapper(object wrapped, string[] propertyNames, string[] ownPropertyNames)
		{
			_wrapped = wrapped;
			// Queried per instance, so the list comes from the wrapped object's actual type.
			PropertyDescriptorCollection all = TypeDescriptor.GetProperties(wrapped);
			List<PropertyDescriptor> shown = new List<PropertyDescriptor>();
			// The listed order becomes the collection order; names the object lacks or marks
			// non-browsable are skipped silently.
			foreach (string name in propertyNames)
			{
				PropertyDescriptor pd = all[name];
				if (pd != null && pd.IsBrowsable)
					shown.Add(new WrappedPropertyDescriptor(pd, GetType()));
			}
			if (ownPropertyNames != null)
			{
				PropertyDescriptorCollection own = TypeDescriptor.GetProperties(GetType());
				foreach (string name in ownPropertyNames)
				{
					if (own[name] != null)
						shown.Add(own[name]);
				}
			}
			// A read-only collection, built once and returned for every GetProperties call
			// whatever the attribute filter.
			_properties = new PropertyDescriptorCollection(shown.ToArray(), true);
		}

		public object Wrapped
		{
			get { return _wrapped; }
		}

		private class WrappedPropertyDescriptor : PropertyDescriptor
		{
			private readonly PropertyDescriptor _inner;
			private readonly Type _componentType;

			/// <summary>
			/// base(inner) copies the inner property's name and attributes, so the grid shows the
			/// same name, category and description.
			/// </summary>
			public WrappedPropertyDescriptor(PropertyDescriptor inner, Type componentType)
				: base(inner)
			{
				_inner = inner;
				_componentType = componentType;
			}

			/// <summary>
			/// The grid passes the wrapper, since GetPropertyOwner returns it; this unwraps it to
			/// the real object, and any other object goes through unchanged.
			/// </summary>
			private static object Target(object component)
			{
				PropertyFilterWrapper wrapper = component as PropertyFilterWrapper;
				return wrapper == null ? component : wrapper._wrapped;
			}

			public override Type ComponentType { get { return _componentType; } }
			public override bool IsReadOnly { get { return _inner.IsReadOnly; } }
			public override Type PropertyType { get { return _inner.PropertyType; } }
			public override bool CanResetValue(object component) { return _inner.CanResetValue(Target(component)); }
			public override object GetValue(object component) { return _inner.GetValue(Target(component)); }
			public override void ResetValue(object component) { _inner.ResetValue(Target(component)); }
			public override void SetValue(object component, object value) { _inner.SetValue(Target(component), value); }
			public override bool ShouldSerializeValue(object component) { return _inner.ShouldSerializeValue(Target(component)); }
		}

		#region ICustomTypeDescriptor

		/// <summary>
		/// Attributes, class name, converter and editor come from the wrapped object, so the grid
		/// treats the wrapper like that object.
		/// </summary>
		AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(_wrapped); }
		string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(_wrapped); }
		string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(_wrapped); }
		TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(_wrapped); }
		/// <summary>
		/// No events are shown: there is no default event and both event lists are empty.
		/// </summary>
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return null; }
		/// <summary>
		/// The first listed property found becomes the default.
		/// </summary>
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return _properties.Count > 0 ? _properties[0] : null; }
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(_wrapped, editorBaseType); }
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return EventDescriptorCollection.Empty; }
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return EventDescriptorCollection.Empty; }
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return _properties; }
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) { return _properties; }
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

		#endregion
	}

	/// <summary>A report field with the properties a report author sets (the properties filter).</summary>
	public class FieldWrapper : PropertyFilterWrapper
	{
		/// <summary>
		/// Names the wrapped object lacks are dropped by the base constructor, so this list need
		/// not match Field exactly.
		/// </summary>
		private static readonly string[] s_names =
		{
			"Name", "Text", "Calculated", "Visible", "Left", "Top", "Width", "Height", "CanGrow",
			"Font", "Align", "ForeColor", "BackColor", "BorderColor", "BorderStyle", "LineSlant",
			"LineWidth", "CheckBox", "BarCode", "RTF", "Picture", "PictureAlign", "ForcePageBreak", "Subreport"
		};

		public FieldWrapper(Field field)
			: base(field, s_names)
		{
		}

		public Field Field
		{
			get { return (Field)Wrapped; }
		}

		/// <summary>
		/// One wrapper per field, in the same order; an empty array gives an empty result.
		/// </summary>
		public static object[] Create(Field[] fields)
		{
			object[] wrappers = new object[fields.Length];
			for (int i = 0; i < fields.Length; i++)
				wrappers[i] = new FieldWrapper(fields[i]);
			return wrappers;
		}
	}

	/// <summary>A report section with the properties a report author sets.</summary>
	public class SectionWrapper : PropertyFilterWrapper
	{
		private static readonly string[] s_names = { "Visible", "CanShrink", "CanGrow", "Height", "BackColor", "Repeat", "OnFormat", "OnPrint" };

		public SectionWrapper(Section section)
			: base(section, s_names)
		{
		}
	}
}
