/*
 * Converts between a number field's Country and the culture name shown in the property grid. Typed
 * text is matched against the specific cultures by Name or DisplayName, ignoring case, and a
 * CultureInfo is written back as its Name. GetStandardValues fills the drop-down with the specific
 * cultures sorted by name. Other names typed by hand still go through ConvertFrom.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace WelnoDex
{
	/// <summary>
	/// Shows a number field's Country (an IFormatProvider) as its culture name in the property
	/// grid and offers the specific cultures to choose from.
	/// </summary>
	public class CountryTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string name = value as string;
			if (name == null)
				return base.ConvertFrom(context, culture, value);
			name = name.Trim();
			// Blank or whitespace-only text clears the setting to null instead of throwing.
			if (name.Length == 0)
				return null;
			foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
			{
				if (string.Equals(ci.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(ci.DisplayName, name, StringComparison.OrdinalIgnoreCase))
					return ci;
			}
			// No specific culture matched, as with a neutral name such as "fr". GetCultureInfo
			// resolves such a name, or throws CultureNotFoundException for an unknown one.
			return CultureInfo.GetCultureInfo(name);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				CultureInfo ci = value as CultureInfo;
				// A null or non-culture value shows as an empty string, which ConvertFrom turns
				// back into null.
				return ci == null ? string.Empty : ci.Name;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
			// The order is ordinal by Name, so "de-AT" comes before "de-DE", and the list does not
			// follow the display names.
			Array.Sort(cultures, delegate(CultureInfo a, CultureInfo b) { return string.CompareOrdinal(a.Name, b.Name); });
			return new StandardValuesCollection(cultures);
		}
	}
}
