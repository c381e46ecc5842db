using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MesaUtilities
{
	/// <summary>
	/// A property of an object as the XML serializer sees it: the wrapped property plus whether it is written out.
	/// </summary>
	public class CBPropertyDescriptor : PropertyDescriptor
	{
		private readonly PropertyDescriptor _inner;

		public CBPropertyDescriptor(PropertyDescriptor inner) : base(inner)
		{
			_inner = inner;
		}

		/// <summary>
		/// Writable properties are written unless marked XmlIgnore or hidden from designer serialization.
		/// </summary>
		public bool IsSerializable
		{
			get
			{
				if (_inner.IsReadOnly || _inner.Attributes[typeof(XmlIgnoreAttribute)] != null)
				{
					return false;
				}
				DesignerSerializationVisibilityAttribute visibility = (DesignerSerializationVisibilityAttribute)_inner.Attributes[typeof(DesignerSerializationVisibilityAttribute)];
				return visibility == null || visibility.Visibility != DesignerSerializationVisibility.Hidden;
			}
		}

		public override Type ComponentType { get { return _inner.ComponentType; } }
		public override bool IsReadOnly { get { return _inner.IsReadOnly; } }
		public override Type PropertyType { get { return _inner.PropertyType; } }
		public override bool CanResetValue(object component) { return _inner.CanResetValue(component); }
		public override object GetValue(object component) { return _inner.GetValue(component); }
		public override void ResetValue(object component) { _inner.ResetValue(component); }
		public override void SetValue(object component, object value) { _inner.SetValue(component, value); }
		public override bool ShouldSerializeValue(object component) { return _inner.ShouldSerializeValue(component); }
	}

	/// <summary>
	/// The properties of objects wrapped as CBPropertyDescriptors.
	/// </summary>
	public static class CBTypeConverter
	{
		/// <summary>
		/// The value's properties (only the browsable ones when browsableOnly), each as a CBPropertyDescriptor.
		/// </summary>
		public static PropertyDescriptorCollection GetProperties(CBPropertyDescriptor owner, object value, bool browsableOnly)
		{
			PropertyDescriptorCollection source = browsableOnly
				? TypeDescriptor.GetProperties(value, new Attribute[] { BrowsableAttribute.Yes })
				: TypeDescriptor.GetProperties(value);
			PropertyDescriptor[] wrapped = new PropertyDescriptor[source.Count];
			for (int i = 0; i < source.Count; i++)
			{
				wrapped[i] = source[i] as CBPropertyDescriptor ?? new CBPropertyDescriptor(source[i]);
			}
			return new PropertyDescriptorCollection(wrapped);
		}
	}
}
