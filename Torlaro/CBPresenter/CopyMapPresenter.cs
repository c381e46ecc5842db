using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using CBMailMerge;
using Mesa;
using MesaUtilities;

namespace CBPresenter
    {
    /// <summary>
    /// The copy map dialog as its presenter sees it.
    /// </summary>
    public interface ICopyMapView
        {
        int GetTargetObjectType();
        int GetSourceObjectType();
        void LoadTargetObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo);
        void LoadSourceObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo);
        void SetColumnHeaderSource(string text);
        void SetColumnHeaderTarget(string text);
        void LoadGrid();
        }

    /// <summary>
    /// One field of an object type as the copy map shows it. ItemType 0 stands for the object
    /// itself (a link to the record rather than one of its fields).
    /// </summary>
    public class CBFieldInfo
        {
        /// <summary>
        /// What a field list entry stands for: the object itself or one of its fields.
        /// </summary>
        public enum CBFieldInfoType
            {
            @object = 0,
            field
            }

        public static readonly CBFieldInfo Empty = new CBFieldInfo(0, 0, string.Empty, FieldType.None, 0);

        public CBFieldInfo(int objectType, int itemType, string label, FieldType fieldType, int lookupType)
            {
            ObjectType = objectType;
            FieldItemType = itemType;
            Label = label;
            FieldType = fieldType;
            LookupType = lookupType;
            // Stored in the map as "[objectType],itemType", the form the server looks fields up by.
            FieldID = string.Format("[{0}],{1}", objectType, itemType);
            }

        public int ObjectType { get; private set; }
        /// <summary>The schema item type of the field (0 for the object itself).</summary>
        public int FieldItemType { get; private set; }
        public CBFieldInfoType ItemType
            {
            get { return FieldItemType == 0 ? CBFieldInfoType.@object : CBFieldInfoType.field; }
            }
        public string Label { get; private set; }
        public FieldType FieldType { get; private set; }
        public int LookupType { get; private set; }
        public string FieldID { get; set; }

        public override string ToString()
            {
            return Label;
            }
        }

    /// <summary>
    /// Loads the copy map of a target/source object type pair, offers the target fields that
    /// match each source field, and saves the picks.
    /// </summary>
    public class CopyMapPresenter
        {
        /// <summary>
        /// Separates the field ids in the target and source lists sent to the server (the ids
        /// themselves contain commas).
        /// </summary>
        private const char FieldSeparator = ';';

        private ICopyMapView _view;
        private MesaApiUi _mesaApiUi;
        private bool _loading;
        private bool _mapExists;
        // The type pair the shown map was loaded for; its picks are saved under it.
        private int _targetType = -1;
        private int _sourceType = -1;
        private List<FieldMapItem> _fieldMap = new List<FieldMapItem>();

        public CopyMapPresenter(ICopyMapView view)
            {
            _view = view;
            }

        public List<FieldMapItem> FieldMap
            {
            get { return _fieldMap; }
            }

        public void Initialize(object mesaApiUi)
            {
            _mesaApiUi = mesaApiUi as MesaApiUi;
            List<ObjectTypeInfo> objTypes = GetObjectTypes();
            int first = objTypes.Count > 0 ? objTypes[0].ObjectType : -1;

            // Selecting the defaults raises the views' changed events; the map is loaded once
            // both lists are filled.
            _loading = true;
            try
                {
                _view.LoadSourceObjectTypes(objTypes, first);
                _view.LoadTargetObjectTypes(GetObjectTypes(), first);
                }
            finally
                {
                _loading = false;
                }

            // With no object types nothing is selected, and the view's lists can't be read.
            if (first != -1)
                LoadMap();
            }

        public void TargetDidChange()
            {
            if (!_loading)
                LoadMap();
            }

        public void SourceDidChange()
            {
            if (!_loading)
                LoadMap();
            }

        /// <summary>
        /// The target fields a source field may be copied to: Empty (no copy) first, then the
        /// target fields of the same type; the object itself goes to lookups of its type.
        /// </summary>
        public BindingList<CBFieldInfo> GetTargetFields(CBFieldInfo source)
            {
            BindingList<CBFieldInfo> list = new BindingList<CBFieldInfo>();
            list.Add(CBFieldInfo.Empty);
            if (source == null)
                return list;

            foreach (CBFieldInfo target in GetFields(_view.GetTargetObjectType(), false))
                {
                if (Matches(source, target))
                    list.Add(target);
                }
            return list;
            }

        /// <summary>
        /// The parts of an address (lines, city, state, zip, country) as child rows; each part is
        /// copied from the same part of the source address.
        /// </summary>
        public List<FieldMapItem> GetAddressFields(FieldMapItem fieldMapItem)
            {
            List<FieldMapItem> parts = new List<FieldMapItem>();
            if (_mesaApiUi == null)
                return parts;

            foreach (SchemaItem item in _mesaApiUi.Schema.GetObjectFormItems(AddressFields.ObjectType))
                {
                CBFieldInfo source = MakePart(fieldMapItem.Source, item);
                CBFieldInfo target = fieldMapItem.Target == CBFieldInfo.Empty ? CBFieldInfo.Empty : MakePart(fieldMapItem.Target, item);
                parts.Add(new FieldMapItem(source, target));
                }
            return parts;
            }

        public void Save()
            {
            int targetType = _targetType;
            int sourceType = _sourceType;
            List<string> targets = new List<string>();
            List<string> sources = new List<string>();
            foreach (FieldMapItem item in _fieldMap)
                {
                if (item.Target == null || item.Target == CBFieldInfo.Empty || item.Source == null)
                    continue;
                targets.Add(item.Target.FieldID);
                sources.Add(item.Source.FieldID);
                }

            string target = string.Join(FieldSeparator.ToString(), targets);
            string source = string.Join(FieldSeparator.ToString(), sources);
            string error = _mapExists
                ? _mesaApiUi.CopyMapUpdate(targetType, sourceType, false, target, source)
                : _mesaApiUi.CopyMapCreate(targetType, sourceType, false, target, source);
            if (!string.IsNullOrEmpty(error))
                throw new ApplicationException(error);
            _mapExists = true;
            }

        private void LoadMap()
            {
            int targetType = _view.GetTargetObjectType();
            int sourceType = _view.GetSourceObjectType();
            _targetType = targetType;
            _sourceType = sourceType;
            _view.SetColumnHeaderSource(ObjectName(sourceType));
            _view.SetColumnHeaderTarget(ObjectName(targetType));

            // Saved picks: target field id by source field id.
            Dictionary<string, string> saved = new Dictionary<string, string>();
            _mapExists = false;
            if (_mesaApiUi != null && targetType != -1 && sourceType != -1)
                {
                DataSet ds = null;
                _mesaApiUi.CopyMapRead(targetType, sourceType, ref ds);
                if (ds != null && ds.Tables.Count > 0)
                    {
                    DataTable table = ds.Tables[0];
                    _mapExists = table.Rows.Count > 0;
                    if (table.Columns.Contains("sourcefieldid") && table.Columns.Contains("targetfieldid"))
                        {
                        foreach (DataRow row in table.Rows)
                            saved[MesaUtilsBase.ParseString(row["sourcefieldid"])] = MesaUtilsBase.ParseString(row["targetfieldid"]);
                        }
                    }
                }

            List<CBFieldInfo> targets = GetFields(targetType, false);
            _fieldMap = new List<FieldMapItem>();
            foreach (CBFieldInfo source in GetFields(sourceType, true))
                {
                CBFieldInfo target = CBFieldInfo.Empty;
                string targetId;
                if (saved.TryGetValue(source.FieldID, out targetId))
                    target = targets.Find(t => t.FieldID == targetId) ?? CBFieldInfo.Empty;
                _fieldMap.Add(new FieldMapItem(source, target));
                }
            _view.LoadGrid();
            }

        private static bool Matches(CBFieldInfo source, CBFieldInfo target)
            {
            if (source.ItemType == CBFieldInfo.CBFieldInfoType.@object)
                return target.FieldType == FieldType.Lookup && target.LookupType == source.ObjectType;
            if (source.FieldType == FieldType.Lookup)
                return target.FieldType == FieldType.Lookup && target.LookupType == source.LookupType;
            return target.ItemType == CBFieldInfo.CBFieldInfoType.field && target.FieldType == source.FieldType;
            }

        private List<CBFieldInfo> GetFields(int objectType, bool withObject)
            {
            List<CBFieldInfo> fields = new List<CBFieldInfo>();
            if (_mesaApiUi == null || objectType == -1)
                return fields;

            MesaSchema schema = _mesaApiUi.Schema;
            if (withObject)
                fields.Add(new CBFieldInfo(objectType, 0, schema.ObjectSingularNameGet(objectType), FieldType.Lookup, objectType));
            foreach (SchemaItem item in schema.GetObjectFormItems(objectType))
                {
                fields.Add(new CBFieldInfo(objectType, item.ItemType, item.Label,
                    schema.FieldTypeGet(objectType, item.ItemType), item.LookupType));
                }
            return fields;
            }

        private static CBFieldInfo MakePart(CBFieldInfo address, SchemaItem part)
            {
            CBFieldInfo info = new CBFieldInfo(part.ObjectType, part.ItemType, part.Label, MesaSchema.Instance.FieldTypeGet(part.ObjectType, part.ItemType), part.LookupType);
            // The part's path continues its address field's id.
            info.FieldID = address.FieldID + "," + part.ItemType;
            return info;
            }

        private string ObjectName(int objectType)
            {
            if (_mesaApiUi == null || objectType == -1)
                return string.Empty;
            return _mesaApiUi.Schema.ObjectNameGet(objectType);
            }

        private List<ObjectTypeInfo> GetObjectTypes()
            {
            List<ObjectTypeInfo> list = new List<ObjectTypeInfo>();
            if (_mesaApiUi == null)
                return list;

            foreach (SchemaObject obj in _mesaApiUi.Schema.ObjectListGet())
                {
                ObjectTypeInfo info = new ObjectTypeInfo();
                info.Name = obj.Name;
                info.ObjectType = obj.Id;
                info.Image = _mesaApiUi.ImageManager.GetImage(obj.Id, ImageSize.Small);
                list.Add(info);
                }
            return list;
            }
        }
    }

namespace CBMailMerge
    {
    using CBPresenter;

    /// <summary>
    /// One row of a field map: the field copied from and the field it is copied to.
    /// </summary>
    public class FieldMapItem
        {
        public FieldMapItem(CBFieldInfo source, CBFieldInfo target)
            {
            Source = source;
            Target = target;
            }

        public CBFieldInfo Source { get; set; }
        public CBFieldInfo Target { get; set; }
        }
    }
