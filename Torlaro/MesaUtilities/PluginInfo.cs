/*
 * Holds the description of a plugin object type: where its class lives, display names, grouping,
 * form ids, display modes and a color. It is filled either through the full constructor or by
 * Initialize from a DataRow. Both paths end in SetColors, which turns a stored integer into
 * Color1. Id and ObjectType read and write the same field.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Data;

namespace MesaUtilities
{
    [Serializable]
    public class PluginInfo
    {
        private int objectType;
        private string name;

        public PluginInfo()
        {
        }

        public PluginInfo(string location, string className, int mesaObjType, string friendlyName, string singularName, string newGroupName, int color1)
        {
            this.location = location;
            this.className = className;
            this.objectType = mesaObjType;
            this.groupName = newGroupName;
            this.name = friendlyName;
            this.singularName = singularName;

            this.SetColors(color1);
        }
        private string location = string.Empty;
        private string className = string.Empty;
        private string groupName = string.Empty;
        /// <summary>
        /// relatedListsMode and navBarMode start at 1 until they are set or read from a row.
        /// </summary>
        private int relatedListsMode = 1;
        private int navBarMode = 1;
        private int formDataHolderId;
        private int formDataId;
        private bool openMSG;
        /// <summary>
        /// singularName has no initializer, so it stays null after the parameterless constructor.
        /// </summary>
        private string singularName;

        /// <summary>
        /// Color1 remains Color.Empty until a nonzero color is applied.
        /// </summary>
        public Color Color1 = Color.Empty;

        public string Location
        {
            [DebuggerStepThrough]
            get { return location; }
            set { location = value; }
        }


        public string ClassName
        {
            [DebuggerStepThrough]
            get { return className; }
            set { className = value; }
        }

        /// <summary>
        /// Alias for ObjectType; both use objectType, so setting one changes the other.
        /// </summary>
        public int Id
        {
            get { return this.objectType; }
            set { this.objectType = value; }
        }

        public int ObjectType
        {
            get { return this.objectType; }
            set { this.objectType = value; }
        }

        public string GroupName
        {
            get { return this.groupName; }
            set { this.groupName = value; }

        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public int RelatedListsMode
        {
            get { return this.relatedListsMode; }
            set { this.relatedListsMode = value; }
        }

        public int NavBarMode
        {
            get { return this.navBarMode; }
            set { this.navBarMode = value; }
        }

        public int FormDataHolderId
        {
            get { return this.formDataHolderId; }
            set { this.formDataHolderId = value; }
        }

        public int FormDataId
        {
            get { return this.formDataId; }
            set { this.formDataId = value; }
        }

        public bool OpenMSG
        {
            get { return this.openMSG; }
            set { this.openMSG = value; }
        }

        public string SingularName
        {
            get { return this.singularName; }
            set { this.singularName = value; }
        }

        public override string ToString()
        {
            // Returns null for an instance built without a singular name.
            return this.singularName;
        }

        /// <summary>
        /// Copies known columns from the row and skips any the table lacks, so those fields keep
        /// their current values. Returns the resulting object type.
        /// </summary>
        public int Initialize(DataRow dr)
        {
            if (dr != null)
            {
                if (dr.Table.Columns.Contains("objecttype"))
                    this.objectType = MesaUtilsBase.ParseInteger(dr["objecttype"], 0);

                // Only a positive object type loads the rest; with 0 or a missing objecttype
                // column, the other fields are left as they were and the method returns that
                // non-positive value.
                if (objectType > 0)
                {
                    if (dr.Table.Columns.Contains("assembly"))
                        this.location = MesaUtilsBase.ParseString(dr["assembly"]);
                    if (dr.Table.Columns.Contains("classname"))
                        this.className = MesaUtilsBase.ParseString(dr["classname"]);
                    if (dr.Table.Columns.Contains("groupname"))
                        this.groupName = MesaUtilsBase.ParseString(dr["groupname"]);
                    if (dr.Table.Columns.Contains("formdataholderid"))
                        this.formDataHolderId = MesaUtilsBase.ParseInteger(dr["formdataholderid"], 0);
                    if (dr.Table.Columns.Contains("formdataid"))
                        this.formDataId = MesaUtilsBase.ParseInteger(dr["formdataid"], 0);
                    if (dr.Table.Columns.Contains("relatedlistsmode"))
                        relatedListsMode = MesaUtilsBase.ParseInteger(dr["relatedlistsmode"], 0);
                    if (dr.Table.Columns.Contains("navbarmode"))
                        navBarMode = MesaUtilsBase.ParseInteger(dr["navbarmode"], 0);

                    // A row without a color1 column passes 0, which SetColors treats as no color.
                    int color1 = 0;
                    if (dr.Table.Columns.Contains("color1"))
                        color1 = MesaUtilsBase.ParseInteger(dr["color1"], 0);

                    this.SetColors(color1);
                }
            }
            return this.objectType;
        }
        /// <summary>
        /// Converts a packed 32-bit ARGB value; for example, -16777216 (0xFF000000) gives opaque
        /// black. A value of 0 leaves Color1 unchanged rather than resetting it.
        /// </summary>
        private void SetColors(int color1)
        {
            try
            {
                if (color1 != 0)
                    this.Color1 = Color.FromArgb(color1);
            }
            catch
            {
                this.Color1 = Color.Empty;
            }
        }
    }
}
