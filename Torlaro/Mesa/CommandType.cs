namespace Mesa
{
    /// <summary>
    /// The actions a command line can ask of the client (CommandLineAction): /open &lt;id&gt; opens a record.
    /// </summary>
    public enum CommandType
    {
        Open
    }
}
