using MesaUtilities;

namespace MesaUI.MobileLayout
{
    /// <summary>An entry of the mobile settings menu: the settings view it opens.</summary>
    public class MenuOption
    {
        public MenuOption(string viewID, string text)
        {
            ViewID = viewID;
            Text = text;
        }

        public string ViewID { get; private set; }
        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>An object type as the mobile settings list it: whether mobile devices show it.</summary>
    public class MobileSchemaObject : SchemaObject
    {
        public bool Selected { get; set; }
    }

    /// <summary>
    /// The mobile settings window's presenter: the chosen menu entry's view is shown, and Apply is
    /// enabled while the settings have unsaved changes.
    /// </summary>
    public class OptionsPresenter
    {
        public OptionsPresenter(IOptionsView view)
        {
            View = view;
        }

        public IOptionsView View { get; private set; }

        public void OptionSelected()
        {
            MenuOption option = View.GetSelectedOption();
            if (option != null)
            {
                View.DisplayView(option.ViewID);
            }
        }

        public void SettingsChanged(ISettingsPresenter settings)
        {
            View.EnableApply(settings != null && settings.Dirty);
        }
    }
}
