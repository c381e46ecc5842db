namespace Mesa
{
	using System;

	//-------------------------------------
	public delegate void ClassChangeEventHandler(object sender, EventArgs e);

	//-------------------------------------
	public delegate void DateChangeEventHandler(object sender, EventArgs e);

	//-------------------------------------
	public delegate void DateRangeSelectedEventHandler(object sender, DateRangeSelectedEventArgs e);

	//-------------------------------------
	public delegate void SubTypeSelectedEventHandler(object sender, int selectedSubType);

}
