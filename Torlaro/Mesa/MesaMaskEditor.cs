using System.Text;
using Infragistics.Win.UltraWinEditors;

namespace Mesa
{
	/// <summary>
	/// Phone number editor of the mask forms: the text set into it is shown through InputMask (its
	/// digit places '#', '0', '9' take the text's digits in turn, any-character places '&amp;', 'C', 'A', 'a' its
	/// letters and digits; other mask characters are shown as they are). An empty mask shows the text as given.
	/// The country code is shown on the first left button unless HideCountryCode is set.
	/// </summary>
	public class MesaMaskEditor : UltraTextEditor
	{
		private string _inputMask = string.Empty;
		private string _countryCode = string.Empty;
		private bool _hideCountryCode;

		public string InputMask
		{
			get { return _inputMask; }
			set
			{
				// Digits already typed are kept and re-shown through the new mask.
				string current = base.Text;
				_inputMask = value ?? string.Empty;
				Text = current;
			}
		}

		public string CountryCode
		{
			get { return _countryCode; }
			set { _countryCode = value ?? string.Empty; ShowCountryCode(); }
		}

		public bool HideCountryCode
		{
			get { return _hideCountryCode; }
			set { _hideCountryCode = value; ShowCountryCode(); }
		}

		public override string Text
		{
			get { return base.Text; }
			set { base.Text = ApplyMask(_inputMask, value ?? string.Empty); }
		}

		private void ShowCountryCode()
		{
			if (ButtonsLeft.Count == 0)
				return;
			ButtonsLeft[0].Text = "+" + _countryCode;
			ButtonsLeft[0].Visible = !_hideCountryCode && _countryCode.Length > 0;
		}

		/// <summary>The text as the mask shows it; places left without input are dropped from the end.</summary>
		public static string ApplyMask(string mask, string text)
		{
			if (string.IsNullOrEmpty(mask))
				return text;
			StringBuilder input = new StringBuilder();
			foreach (char c in text)
				if (char.IsLetterOrDigit(c))
					input.Append(c);
			StringBuilder shown = new StringBuilder();
			int next = 0;
			int lastFilled = 0;
			foreach (char m in mask)
			{
				bool digitPlace = m == '#' || m == '0' || m == '9';
				bool anyPlace = m == '&' || m == 'C' || m == 'A' || m == 'a';
				if (!digitPlace && !anyPlace)
				{
					shown.Append(m);
					continue;
				}
				while (next < input.Length && digitPlace && !char.IsDigit(input[next]))
					next++;
				if (next >= input.Length)
					break;
				shown.Append(input[next++]);
				lastFilled = shown.Length;
			}
			if (next < input.Length)
				return shown.ToString() + input.ToString(next, input.Length - next);
			return shown.ToString(0, lastFilled);
		}
	}
}
