/*
 * Defines contracts that pair settings views with a presenter: each ISettingsView holds an
 * ISettingsPresenter, which is initialized with an API object and an object type, reports unsaved
 * changes through Dirty, and persists them through Save, which returns a bool. The object type and
 * form field views extend the base view with list loading and selection.
 */
using MesaUtilities;
using FindObject;
using System.Collections.Generic;

namespace MesaUI.MobileLayout
{
    public interface ISettingsPresenter
    {
        OptionsPresenter OptionsPresenter { get; set; }
        bool Dirty { get; }
        void Initialize(object mesaApi, int objectType);
        void Reload();
        bool Save();
        bool SingleAddressField { get; }
        bool SingleSelection { get; }
        bool SelectAtLeastOne { get; }
        void ObjectTypeDidChange(int objectType);
        List<Field> GetObjectFields(Field field);
        /// <summary>
        /// Identifies the field by its string ID rather than by a Field object, passing its
        /// selected flag and position.
        /// </summary>
        void UpdateField(string fieldID, bool selected, int position);
        void SortOrderDidChange();
    }
    public interface ISettingsView
    {
        ISettingsPresenter Presenter { get; set; }
        string Title { get; set; }
        void Display(int objectType);
        void Dismiss();
    }
    public interface IOptionsView
    {
        MenuOption GetSelectedOption();
        void DisplayView(string viewID);
        void EnableApply(bool enabled);
        void ConfirmSaving();
        bool IsDirty();
        void ExpandSelectedOption();
    }
    public interface IObjectTypesView : ISettingsView
    {
        void LoadTypeList(List<MobileSchemaObject> list);
        /// <summary>
        /// Loading takes MobileSchemaObject items, but the selection comes back as SchemaObject
        /// items.
        /// </summary>
        List<SchemaObject> GetSelectedTypes();
    }
    public interface IFormFieldsView : ISettingsView
    {
        int SortAscDesc { get; set; }
        void LoadItemTypes(List<SchemaObject> objectList);
        void SelectItemType(int objectType);
        void LoadFields(List<Field> fields);
        void ShowButtons(bool onOff);
        void ShowHideShowButtons(bool onOff);
        void ShowAscDesc(bool onOff);
    }
}
