using System;
using System.Windows.Forms;
using Mesa;
using MesaApi;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// What the look-up dialog and the default value screen ask of a look-up field: the type of the
    /// records it refers to, its value set from a chosen record, the change of its value, and
    /// whether a record would refer to itself.
    /// </summary>
    public partial class LookupCtrl
    {
        private int lookupType = -1;
        private NameGuidType parentRecord;
        private bool settingValue;

        public event EventHandler ValueChanged;

        /// <summary>
        /// The object type of the records looked up: the field's look-up type, else the type given
        /// to Initialize.
        /// </summary>
        public int LookupType
        {
            get
            {
                if (!string.IsNullOrEmpty(FieldId))
                {
                    SchemaItem item = OutlookRequestManager.Instance.ItemGetFromFieldId(FieldId);
                    if (item != null && item.LookupType > 0)
                    {
                        return item.LookupType;
                    }
                }
                return lookupType;
            }
        }

        /// <summary>The field edits a value of parent (null for none) and looks up records of objectType.</summary>
        public void Initialize(NameGuidType parent, int objectType, MesaApiUi mesaApiUi)
        {
            parentRecord = parent;
            lookupType = objectType;
        }

        /// <summary>Shows the chosen record as the value.</summary>
        public void SetValue(NameGuidType value)
        {
            settingValue = true;
            try
            {
                NameGuidTypeValue = value;
            }
            finally
            {
                settingValue = false;
            }
            OnValueChanged();
        }

        /// <summary>The record would refer to the record whose field this is.</summary>
        public bool IsCircularReference(Guid objectId)
        {
            if (objectId == Guid.Empty)
            {
                return false;
            }
            if (parentRecord != null && parentRecord.GuidId == objectId)
            {
                return true;
            }
            for (Control parent = Parent; parent != null; parent = parent.Parent)
            {
                CBTableLayout layout = parent as CBTableLayout;
                if (layout != null && layout.Controller != null)
                {
                    return layout.Controller.ObjectId == objectId;
                }
            }
            return false;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            textBox.TextChanged += (s, e) =>
            {
                if (!settingValue)
                {
                    OnValueChanged();
                }
            };
        }

        protected virtual void OnValueChanged()
        {
            EventHandler handler = ValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
