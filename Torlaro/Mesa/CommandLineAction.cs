using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using MesaUtilities;

namespace Mesa
{
  /// <summary>
  /// Represents an action to be taken by an application based upon parameters
  /// passed to CaseBase via command line arguments
  /// </summary>
  internal class CommandLineAction
  {
    #region Properties

    /// <summary>
    /// Indicates the type of action to be taken
    /// </summary>
    public CommandType CommandType
    {
      get { return _commandType; }
      set { _commandType = value; }
    }
    private CommandType _commandType;
    
    /// <summary>
    /// Contains ID of a CaseBase object associated with the action
    /// </summary>
    public Guid ObjectId
    {
      get { return _objectId; }
      set { _objectId = value; }
    }
    private Guid _objectId = Guid.Empty;

    #endregion

    #region Initialization

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="type"></param>
    public CommandLineAction(CommandType type)
    {
      _commandType = type;
    }

    #endregion

    #region Argument Parsing

    /// <summary>
    /// Parse arguments passed in to the application and create a CommandLineAction that indicates an action to be taken
    /// </summary>
    /// <param name="arguments"></param>
    /// <returns></returns>
    public static CommandLineAction ParseArguments(ReadOnlyCollection<string> arguments)
    {
      CommandLineAction result = null;
      if (arguments != null)
      {
        // The collection is copied into an array so the string[] overload does the parsing. A null
        // collection gives null.
        string[] args = new string[arguments.Count];
        for (int i = 0; i < arguments.Count; i++)
        {
          args[i] = arguments[i];
        }
        result = ParseArguments(args);
      }
      return result;
    }

    /// <summary>
    /// Parse arguments passed in to the application and create a CommandLineAction that indicates an action to be taken
    /// </summary>
    /// <param name="arguments"></param>
    /// <returns></returns>
    public static CommandLineAction ParseArguments(string[] arguments)
    {
      CommandLineAction result = null;
      // Null or empty arguments mean no action, and null is returned.
      if (arguments != null && arguments.Length > 0)
      {
        // When the first argument is an existing file, the command is read from the next one. For
        // example, "settings.cblx /open ID" gives offset 1.
        int offset = 0;

        // check for direct file open, in form "path\Mysettings.cblx /open ID"
        if (File.Exists(arguments[0]))
          offset = 1;

        if (arguments.Length > offset)
        {
          string command = arguments[offset];
          if (!string.IsNullOrEmpty(command) && command.ToLower() == "/open")
          {
            result = new CommandLineAction(CommandType.Open);

            // there should be an additional argument that contains the item's ID
            if (arguments.Length > offset + 1)
            {
              // A missing or unparsable ID still yields an Open action, with ObjectId left as
              // Guid.Empty.
              result.ObjectId = ProcessIdArgument(arguments[offset + 1]);
            }
          }
        }
      }

      return result;
    }

    #endregion

    #region ID Handling

    /// <summary>
    /// Convert a string ID to a Guid
    /// </summary>
    /// <param name="argument"></param>
    /// <returns></returns>
    private static Guid ProcessIdArgument(string argument)
    {
      try
      {
        if (!string.IsNullOrEmpty(argument))
        {
          // Whitespace is trimmed first and then single quotes, so " 'id' " parses as id. Any
          // parse failure returns Guid.Empty.
          argument = argument.Trim().Trim("'".ToCharArray());
          return new Guid(argument);
        }
      }
      catch
      {
      }
      return Guid.Empty;
    }

    #endregion

    #region File Handling

    private const string BASEFILENAME = "itemqueue";
    private const string EXTENSION = "cmdm";

    /// <summary>
    /// Get a unique file path for an action to open an item's data
    /// </summary>
    /// <returns></returns>
    public static string GetNextFilePath()
    {
      string dirPath = MesaUtilsBase.GetAssemblyDirectory();
      // Every field is fixed-width and zero-padded, down to ten-thousandths of a second, so
      // sorting the names sorts them by time.
      string timestamp = DateTime.Now.ToString("yyyy_MM_dd_HHmmss_ffff");
      string fileName = string.Format("{0}_{1}.{2}", BASEFILENAME, timestamp, EXTENSION);
      
      return Path.Combine(dirPath, fileName);
    }

    /// <summary>
    /// Check if the application has any file based actions to process
    /// </summary>
    /// <returns></returns>
    public static List<CommandLineAction> GetCommandLineActionFiles()
    {
      string dirPath = MesaUtilsBase.GetAssemblyDirectory();
      string filter = string.Format("{0}_*.{1}", BASEFILENAME, EXTENSION);
      string[] mdbFiles = Directory.GetFiles(dirPath, filter, SearchOption.TopDirectoryOnly);
      if (mdbFiles != null && mdbFiles.Length > 0)
      {
        // The ordinal timestamp order makes queued actions come back oldest first.
        Array.Sort(mdbFiles);
        
        List<CommandLineAction> results = new List<CommandLineAction>(mdbFiles.Length);
        CommandLineAction command = null;
        string filePath = string.Empty;
        for (int i = 0; i < mdbFiles.Length; i++)
        {
          filePath = mdbFiles[i];
          // A file that does not deserialize is skipped, but it is still deleted like the others.
          command = MesaUtilsBase.DeSerializeFromFile<CommandLineAction>(filePath);
          if (command != null)
          {
            results.Add(command);
          }
          // delete processed files
          if (File.Exists(filePath))
            File.Delete(filePath);
        }
        return results;
      }
      // With no queued files the result is null, not an empty list.
      return null;
    }

    #endregion
  }
}
