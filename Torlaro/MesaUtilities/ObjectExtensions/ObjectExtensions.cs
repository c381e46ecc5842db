using System;

namespace MesaUtilities.ObjectExtensions
{
	/// <summary>
	/// Small conversions the payment code uses on strings and amounts.
	/// </summary>
	public static class ObjectExtensions
	{
		/// <summary>"us bank account" gives "Us bank account".</summary>
		public static string CapitalizeFirstLetter(this string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;
			return char.ToUpper(value[0]) + value.Substring(1);
		}

		/// <summary>Cuts the amount down to the given number of decimals (12.349 to 2 gives 12.34).</summary>
		public static decimal RoundDecimalDown(this decimal value, int decimals)
		{
			decimal factor = (decimal)Math.Pow(10, decimals);
			return Math.Floor(value * factor) / factor;
		}

		/// <summary>Raises the amount to the given number of decimals (12.341 to 2 gives 12.35).</summary>
		public static decimal RoundDecimalUp(this decimal value, int decimals)
		{
			decimal factor = (decimal)Math.Pow(10, decimals);
			return Math.Ceiling(value * factor) / factor;
		}

		/// <summary>
		/// The Stripe payment method type of a permitted tender name: "eCheckACH" is a US bank account,
		/// anything else a card.
		/// </summary>
		public static string ToStripePaymentMethodType(this string permittedTender)
		{
			return permittedTender == Mesa.PermittedTender.eCheckACH.ToString() ? "us_bank_account" : "card";
		}
	}
}
