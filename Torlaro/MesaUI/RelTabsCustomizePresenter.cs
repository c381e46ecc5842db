using System.Collections.Generic;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// Reads and saves the related tabs of a record form (by the form's object type). The options
    /// given to the view are the saved tabs, checked and in their saved order, followed by the other
    /// types a tab can show, unchecked.
    /// </summary>
    public class RelTabsCustomizePresenter
    {
        /// <summary>Types that always get a tab, even when hidden from search.</summary>
        private static readonly int[] AlwaysShownTypes = { 14, 17 };

        private readonly int _formObjectType;
        private readonly IRelTabsCustomizeView _view;
        private MesaApiUi _mesaApi;

        public RelTabsCustomizePresenter(int formObjectType, IRelTabsCustomizeView view)
        {
            _formObjectType = formObjectType;
            _view = view;
        }

        public void Initialize(MesaApiUi mesaApi)
        {
            _mesaApi = mesaApi;
            Read();
        }

        /// <summary>Reads the saved tabs again and gives the view its options.</summary>
        public void Read()
        {
            if (_mesaApi == null)
            {
                return;
            }

            List<ItemTypeOption> options = new List<ItemTypeOption>();
            _mesaApi.RelatedTabsRead(_formObjectType, options);
            options.Sort((a, b) => a.Position.CompareTo(b.Position));

            List<int> listed = new List<int>();
            foreach (ItemTypeOption option in options)
            {
                listed.Add(option.ObjectType);
            }

            // Types not saved follow, in name order.
            foreach (SchemaObject obj in MesaSchema.Instance.ObjectListGet(HideModes.Default, ShowModes.All))
            {
                bool tabType = !MesaUtilsBase.EnumHasSetting<HideModes>(obj.HideMode, HideModes.Search)
                    || System.Array.IndexOf(AlwaysShownTypes, obj.Id) >= 0;
                if (tabType && !listed.Contains(obj.Id))
                {
                    options.Add(new ItemTypeOption(obj.Id, options.Count, false));
                    listed.Add(obj.Id);
                }
            }

            _view.LoadOptions(options);
        }

        /// <summary>Saves the checked options of the view, in the view's order.</summary>
        public void Save()
        {
            if (_mesaApi == null)
            {
                return;
            }

            List<ItemTypeOption> options = new List<ItemTypeOption>();
            _view.GetOptionList(options);
            List<ItemTypeOption> tabs = options.FindAll(o => o.Checked);
            _mesaApi.RelatedTabsSave(_formObjectType, tabs);
        }
    }
}
