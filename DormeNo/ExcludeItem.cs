namespace DormeNo
{
    /// <summary>
    /// One address of the user's exclude list: mail from it is not filed automatically.
    /// </summary>
    public class ExcludeItem
    {
        public ExcludeItem(string desc, string email)
        {
            Desc = desc;
            Email = email;
        }

        public string Desc { get; set; }

        public string Email { get; set; }
    }
}
