/*
 * Holds one phone number in two forms, formatted text and a cleaned form, along with its
 * extension, mask id, mask and country code. It moves these values between the object and a
 * DataRow. The DataRow constructor reads whichever of the phonevalue, phonenumber, extension and
 * maskid columns exist, and ToDataRow writes the same columns back. IsEmpty and the equality
 * methods both treat a blank formatted number as an empty phone number.
 */
using System;
using System.Data;
using MesaUtilities;

namespace Mesa
{
	[Serializable]
	public class PhoneNumber : IEquatable<PhoneNumber>
	{
		#region Private Data Members

		private string _formattedPhoneNumber = String.Empty;
		private string _cleanPhoneNumber = String.Empty;
		private string _extension = String.Empty;
		private int _maskId = 0;
		private string _phoneMask = String.Empty;
		private string _countryCode = String.Empty;
		#endregion

		#region Public Properties

		//these are the props that should be setable 
		public string FormattedPhoneNumber
		{
			get 
			{
				return _formattedPhoneNumber;
			}
			set
			{
				_formattedPhoneNumber = value;
			}
		}

		public string CleanPhoneNumber
		{
			get 
			{
				return _cleanPhoneNumber;
			}
			set
			{
				_cleanPhoneNumber = value;
			}
		}
		

		public string Extension
		{
			get 
			{
				return _extension;
			}
			set 
			{
				_extension = value;
			}
		}

		public int MaskId
		{
			get
			{
				return _maskId;
			}
			set 
			{
				_maskId = value;
			}
		}
		

		public string PhoneMask 
		{
			get 
			{
				return _phoneMask;
			}
			set
			{
				_phoneMask = value;
			}
		}
		
		public string CountryCode
		{
			get 
			{
				return _countryCode;
			}
			set
			{
				_countryCode = value;
			}
		}

		#endregion

		#region Public Methods

		public PhoneNumber() {}

		/// <summary>
		/// Each column is read only if the row's table has it, so an absent column leaves its
		/// String.Empty or zero default. Mask id, mask and country code are filled only when a
		/// schema is passed, and a null row leaves every field at its default.
		/// </summary>
		public PhoneNumber(DataRow row, MesaSchema schema)
		{
			if (row != null)
			{
				if (row.Table.Columns.Contains("phonevalue"))
					_formattedPhoneNumber = MesaUtilsBase.ParseString(row["phonevalue"], false);
				if (row.Table.Columns.Contains("phonenumber"))
					_cleanPhoneNumber = MesaUtilsBase.ParseString(row["phonenumber"], false);
				if (row.Table.Columns.Contains("extension"))
					_extension = MesaUtilsBase.ParseString(row["extension"], false);
				
				//if we want mask info as well
				if (schema != null)
				{
					if (row.Table.Columns.Contains("maskid"))
						_maskId = MesaUtilsBase.ParseInteger(row["maskid"], 0);

					// The mask and country code come from a new SchemaMask, not from the row or
					// from the schema argument.
					SchemaMask smask = new SchemaMask();

					if (smask != null)
					{
						_phoneMask = smask.Mask;
						_countryCode = smask.CountryCode;
					}
				}
			}
		}

		/// <summary>
		/// Copies the fields into whichever of the four columns exist, and writes a column only
		/// when its stored value differs. For example, a DBNull cell is replaced by the empty
		/// string, while a cell already holding the same string is left alone. Returns true when
		/// the formatted number, clean number or extension is non-empty in a column that exists.
		/// Mask id never affects the result, and a null row returns false.
		/// </summary>
		public bool ToDataRow(ref DataRow row)
		{
			bool hasNumber = false;
			if (row != null)
			{
				if (row.Table.Columns.Contains("phonevalue"))
				{
					if(!object.Equals(row["phonevalue"], _formattedPhoneNumber))
						row["phonevalue"] = _formattedPhoneNumber;
					if (!String.IsNullOrEmpty(_formattedPhoneNumber))
					{
						hasNumber = true;
					}
				}
				if (row.Table.Columns.Contains("phonenumber"))
				{
					if(!object.Equals(row["phonenumber"], _cleanPhoneNumber))
						row["phonenumber"] = _cleanPhoneNumber;
					if (!String.IsNullOrEmpty(_cleanPhoneNumber))
					{
						hasNumber = true;
					}
				}
				if (row.Table.Columns.Contains("extension"))
				{
					if(!object.Equals(row["extension"], _extension))
						row["extension"] = _extension;
					if (!String.IsNullOrEmpty(_extension))
					{
						hasNumber = true;
					}
				}
				if (row.Table.Columns.Contains("maskid") && !object.Equals(row["maskid"], _maskId))
				{
					if(!object.Equals(row["maskid"], _maskId))
						row["maskid"] = _maskId;
				}
			}
			return hasNumber;
		}

		#endregion

		#region public static methods

		/// <summary>
		/// Emptiness rests on FormattedPhoneNumber alone, so a number with only a clean number or
		/// extension set still counts as empty.
		/// </summary>
		public static bool IsEmpty(PhoneNumber number)
		{
			return ( (number == null) || (String.IsNullOrEmpty( number.FormattedPhoneNumber)) );

		}
		#endregion
		#region IEquatable - necessary for Contains(...) to work in lists

		/// <summary>
		/// Used to determine uniqueness in lists returned by datacapture - comparing another phone number to this one
		/// </summary>
		/// <param name="other">The other PhoneNumber being checked for equality</param>
		/// <returns></returns>
		public bool Equals(PhoneNumber other)
		{
			// Two empty numbers are equal even when their other fields differ. PhoneMask and
			// CountryCode never take part in the comparison.
			if (IsEmpty(this))
				return IsEmpty(other);
			if (IsEmpty(other))
				return false;

			return _formattedPhoneNumber == other.FormattedPhoneNumber
				&& _cleanPhoneNumber == other.CleanPhoneNumber 
				&& _maskId == other.MaskId
				&& _extension == other.Extension;
		}

		/// <summary>
		/// FxCop made to implement by implementing Equals
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// An obj that is not a PhoneNumber becomes null here, and null equals this instance
			// only when this instance is empty.
			return Equals(obj as PhoneNumber);
		}


		/// <summary>
		/// Fixes another FxCop complaint
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return base.GetHashCode(); //do not really need this to be implemented anywhere
		}
		#endregion

		/// <summary>
		/// With country code 44 and formatted number 555 0100 the result is "[44]   555 0100", with
		/// three spaces after the bracket. With an empty country code only the formatted number is
		/// returned.
		/// </summary>
		public override string ToString()
		{
			if (_countryCode.Length == 0)
			{
				return _formattedPhoneNumber;
			}
			return String.Format("[{0}]   {1}", _countryCode, _formattedPhoneNumber);
		}
	}
}
