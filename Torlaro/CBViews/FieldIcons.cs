/*
 * Builds one Icon per FieldType from resource bitmaps when constructed, plus a default icon, and
 * picks one of them for a CBFieldInfo. Items with ItemType 0 get their ObjectType's small image
 * from the MesaApiUi image manager once Initialize has supplied one, and the Lookup icon before
 * that. Other items get the icon for their FieldType, or the default when that type has no entry
 * in the table.
 */
using System.Collections.Generic;
using System.Drawing;
using CBPresenter;
using Mesa;
using MesaUtilities;
using Properties = CBViews.Properties;

namespace CBViews
    {
    public class FieldIcons
        {
        private Icon _iconDefault;
        MesaApiUi _mesaApiUi;
        private Dictionary<FieldType, Icon> _icons = new Dictionary<FieldType, Icon>();
        public FieldIcons()
            {
            Init();
            }

        public void Initialize(MesaApiUi mesaApiUi)
            {
            _mesaApiUi = mesaApiUi;
            }

        private void Init()
            {
            // GetHicon makes a separate icon handle, so the bitmap can be disposed here while the
            // Icon built from that handle stays usable.
            using (Bitmap bitmap = Properties.Resources.Default)
                _iconDefault = Icon.FromHandle(bitmap.GetHicon());

            TypeBitmapPair[] iconList = {
                new TypeBitmapPair(FieldType.Address, Properties.Resources.AddressField),
                new TypeBitmapPair(FieldType.Text, Properties.Resources.TextField),
                new TypeBitmapPair(FieldType.Label, Properties.Resources.LabelField),
                new TypeBitmapPair(FieldType.Date, Properties.Resources.DateField),
                new TypeBitmapPair(FieldType.Lookup, Properties.Resources.LookupT),
                new TypeBitmapPair(FieldType.Numeric, Properties.Resources.NumericField),
                new TypeBitmapPair(FieldType.EmailAddress, Properties.Resources.EmailField),
                new TypeBitmapPair(FieldType.PhoneNumber, Properties.Resources.PhoneField),
                new TypeBitmapPair(FieldType.Selector, Properties.Resources.SelectorField)
                };

            foreach (TypeBitmapPair pair in iconList)
                CreateIcon(pair.FieldType, pair.Bitmap);
            }

        private void CreateIcon(FieldType fieldType, Bitmap bitmap)
            {
            // If a FieldType appeared twice in the list, the first bitmap would win and later ones
            // would be skipped.
            if (!_icons.ContainsKey(fieldType))
                _icons.Add(fieldType, Icon.FromHandle(bitmap.GetHicon()));
            }

        public Icon GetIcon(CBFieldInfo fieldInfo)
            {
            // ItemType is checked before FieldType, so an ItemType 0 item never uses its FieldType
            // icon.
            if (fieldInfo.ItemType == 0)
                {
                if (_mesaApiUi != null)
                    {
                    return _mesaApiUi.ImageManager.GetIcon(fieldInfo.ObjectType, ImageSize.Small);
                    }

                // The Lookup entry is always present because Init adds it in the constructor.
                return _icons[FieldType.Lookup];
                }

            if (_icons.ContainsKey(fieldInfo.FieldType))
                return _icons[fieldInfo.FieldType];

            return _iconDefault;
            }

        /// <summary>
        /// Pairs a FieldType with its resource bitmap, used only to build the table in Init.
        /// </summary>
        private struct TypeBitmapPair
            {
            #region private fields

            private FieldType _fieldType;
            private Bitmap _bitmap;

            #endregion

            #region public properties

            public FieldType FieldType { get { return _fieldType; } }
            public Bitmap Bitmap { get { return _bitmap; } }

            #endregion

            #region constructor

            public TypeBitmapPair(FieldType fieldType, Bitmap bitmap)
                {
                _fieldType = fieldType;
                _bitmap = bitmap;
                }

            #endregion
            }
        }
    }
