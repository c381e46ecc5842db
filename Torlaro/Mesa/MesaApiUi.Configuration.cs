using MesaUtilities;

namespace Mesa
{
    public partial class MesaApiUi
    {
        /// <summary>Saves the user settings changed by SetUserSetting; returns the error text, empty on success.</summary>
        public string SaveUserSettings()
        {
            return SaveUserSettings(SettingsType.Miscellaneous);
        }
    }
}
