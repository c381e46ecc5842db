using MesaUtilities;

namespace CBPresenter
{
    /// <summary>
    /// The presenter behind a record form's view (a plugin's Controller): it holds the shown
    /// record's values by item type and carries out the form's record commands.
    /// </summary>
    public interface IFormPresenter
    {
        /// <summary>Value of an item of the shown record (5 is the owner, 10 the access level).</summary>
        object GetValue(int itemType);

        void SetValue(int itemType, object value);

        AccessLevel AccessLevel { get; }

        string Name { get; set; }

        int SubType { get; set; }

        bool Inactive { get; set; }

        /// <summary>Takes a name, sub type or state change of the shown record.</summary>
        void Update(NameGuidTypeChange nameTypeChange);

        void Open();

        void Save();

        void Delete();

        void Reset();

        void UserOptionsChanged();

        /// <summary>Runs the form's action with the ribbon key; false when the form has none.</summary>
        bool DoActionByKey(string actionKey);
    }
}
