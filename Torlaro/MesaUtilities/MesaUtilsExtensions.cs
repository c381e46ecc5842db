/*
 * Wraps the MesaUtilsBase and MesaUtils helpers so data sets, strings, enums, integers and loose
 * values can call them as instance methods, for example cell.ParseInteger(0). Each wrapper passes
 * its arguments straight through and returns the helper's result unchanged. Because extension
 * methods are static, the ones on object and string can be called on a null receiver without the
 * call itself throwing. DateMethods writes plain and nullable dates as invariant ISO 8601 text and
 * builds a stretched copy of an image.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Globalization;

namespace MesaUtilities
{
	/// <summary>
	/// The MesaUtilsBase parsing helpers as extension methods.
	/// </summary>
	public static class MesaUtilsExtensions
	{
		public static string DataSetToXmlWithSchema(this DataSet ds)
		{
			return MesaUtils.DataSetToXmlWithSchema(ds);
		}

		public static bool DSHasTableAndRowCount(this DataSet ds, int tableIndex, int minColumns)
		{
			return MesaUtilsBase.DSHasTableAndRowCount(ds, tableIndex, minColumns);
		}

		public static string ParseName(this string name, out string firstName, out string middleName, out string lastName)
		{
			return MesaUtilsBase.ParseName(name, out firstName, out middleName, out lastName);
		}

		public static string GetEnumDescription(this Enum value)
		{
			return MesaUtilsBase.GetEnumDescription(value);
		}

		/// <summary>
		/// The receiver is typed object, so this and the other object-based parsers appear on every
		/// value, boxed cells included.
		/// </summary>
		public static int ParseInteger(this object value)
		{
			return MesaUtilsBase.ParseInteger(value);
		}

		public static int ParseInteger(this object value, int defaultValue)
		{
			return MesaUtilsBase.ParseInteger(value, defaultValue);
		}

		/// <summary>
		/// A null string can be the receiver here, and string.IsNullOrEmpty then gives true.
		/// </summary>
		public static bool IsNullOrEmpty(this string value)
		{
			return string.IsNullOrEmpty(value);
		}

		public static string ParseString(this object value)
		{
			return MesaUtilsBase.ParseString(value);
		}

		public static string ParseString(this object value, bool nullIfEmpty)
		{
			return MesaUtilsBase.ParseString(value, nullIfEmpty);
		}

		public static Guid ParseGuid(this object value)
		{
			return MesaUtilsBase.ParseGuid(value);
		}

		public static bool ParseBoolean(this object value)
		{
			return MesaUtilsBase.ParseBoolean(value);
		}

		public static bool ParseBoolean(this object value, bool defaultValue)
		{
			return MesaUtilsBase.ParseBoolean(value, defaultValue);
		}

		public static DateTime ParseDate(this object value)
		{
			return MesaUtilsBase.ParseDate(value);
		}

		public static decimal ParseDecimal(this object value)
		{
			return MesaUtilsBase.ParseDecimal(value);
		}

		/// <summary>
		/// T is inferred from defaultValue, so no explicit type argument is needed, as in
		/// cell.ParseEnumerator(PaymentOptions.PayInFull).
		/// </summary>
		public static T ParseEnumerator<T>(this object value, T defaultValue)
		{
			return MesaUtilsBase.ParseEnumerator(value, defaultValue);
		}

		public static bool IsGuidValid(this object value, bool emptyIsInvalid)
		{
			return MesaUtilsBase.IsGuidValid(value, emptyIsInvalid);
		}

		public static bool CollectionIsNullOrEmpty(this IEnumerable collection)
		{
			return MesaUtilsBase.CollectionIsNullOrEmpty(collection);
		}

		/// <summary>
		/// An int receiver lets a stored ARGB integer be converted with argb.GetSafeColor().
		/// </summary>
		public static Color GetSafeColor(this int argb)
		{
			return MesaUtils.GetSafeColor(argb);
		}
	}

	/// <summary>
	/// Dates as ISO 8601 text.
	/// </summary>
	public static class DateMethods
	{
		/// <summary>
		/// The ':' separator and the calendar follow the culture, which is why the invariant
		/// culture is used. The format writes no offset or Z, so the text has no time zone.
		/// </summary>
		private const string ISOFORMAT = "yyyy-MM-ddTHH:mm:ss.fff";

		public static string ToIsoString(this DateTime date)
		{
			return date.ToString(ISOFORMAT, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A missing date gives null, or "" when nullIfMissing is false.
		/// </summary>
		public static string ToIsoString(this DateTime? date, bool nullIfMissing = false)
		{
			if (!date.HasValue)
			{
				return nullIfMissing ? null : string.Empty;
			}
			// The value is formatted by the plain DateTime overload, so both overloads write the
			// same text.
			return ToIsoString(date.Value);
		}

		/// <summary>
		/// A new bitmap of the given size with the image drawn stretched into it; the image itself is left as it is.
		/// </summary>
		public static Image ResizeImage(this Image image, int width, int height)
		{
			// The caller owns the returned bitmap and must dispose it. The source image is only
			// read.
			Bitmap resized = new Bitmap(width, height);
			// Disposing the Graphics when the using block ends completes the drawing before the
			// bitmap is returned.
			using (Graphics g = Graphics.FromImage(resized))
			{
				// Bicubic interpolation gives better quality than speed when the image is scaled.
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, 0, 0, width, height);
			}
			return resized;
		}
	}
}
