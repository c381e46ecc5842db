/*
 * Holds contact, subtype, company and phone strings, fixed at construction and exposed through
 * getter-only properties.
 */
namespace Mesa
{
  /// <summary>
  /// Contact, company and phone details used as a prefix
  /// </summary>
  internal class PrefixInfo
  {
    private string _companyname;
    private string _contactname;
    private string _subtype;
    private string _companyphone;
    private string _phonenbr;

    /// <summary>
    /// The arguments are five strings with contact first and company third, so a swapped argument
    /// compiles without error.
    /// </summary>
    public PrefixInfo(string contactname, string subtype, string companyname, string companyphone, string phonenbr)
    {
      _companyname = companyname;
      _contactname = contactname;
      _subtype = subtype;
      _companyphone = companyphone;
      _phonenbr = phonenbr;
    }

    public string ContactName
    {
      get { return _contactname; }
    }

    public string CompanyName
    {
      get { return _companyname; }
    }

    public string SubType
    {
      get { return _subtype; }
    }

    public string CompanyPhone
    {
      get { return _companyphone; }
    }

    public string PhoneNbr
    {
      get { return _phonenbr; }
    }

    /// <summary>
    /// A shared instance whose five values are all string.Empty. These values cannot change after
    /// construction.
    /// </summary>
    public static PrefixInfo Empty = new PrefixInfo(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
  }
}
