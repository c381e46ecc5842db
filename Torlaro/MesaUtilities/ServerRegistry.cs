/*
 * Keeps string values in memory under a two-level key, section then subkey, as a Hashtable of
 * Hashtables. It can copy every pair into a DataTable with key, subkey and value columns.
 */
using System.Collections;
using System.Data;

namespace MesaUtilities
{
    public class ServerRegistry
    {
        private Hashtable _sections = new Hashtable();

        public ServerRegistry() { }

        /// <summary>
        /// Creates the section on first use and overwrites an existing subkey, so the last Set
        /// wins.
        /// </summary>
        public void Set(string key, string subkey, string value)
        {
            if (this._sections.Contains(key))
            {
                Hashtable values = (Hashtable)this._sections[key];
                if (!values.Contains(subkey))
                {
                    values.Add(subkey, value);
                }
                else
                {
                    values[subkey] = value;
                }
            }
            else
            {
                Hashtable values = new Hashtable();
                this._sections.Add(key, values);
                values.Add(subkey, value);
            }
        }

        public bool Get(string key, string subkey, ref string value)
        {
            // value is reset to empty first, so a false result always leaves it empty.
            value = string.Empty;
            if (!this._sections.Contains(key))
            {
                return false;
            }
            if (!((Hashtable)this._sections[key]).Contains(subkey))
            {
                return false;
            }
            value = (string)((Hashtable)this._sections[key])[subkey];
            return true;
        }

        public void ClearAll()
        {
            _sections.Clear();
        }

        public static string EncodeSpecialChars(string value)
        {
            // Escapes commas and semicolons; for example, "a,b;c" becomes "a%2Cb%3Bc". A null
            // value throws.
            return value.Replace(",", "%2C").Replace(";", "%3B");
        }

        /// <summary>
        /// The table must already have key, subkey and value columns. Its rows are cleared and
        /// refilled in Hashtable order, which is unspecified. Returns false only for a null table.
        /// </summary>
        public bool PopulateTable(ref DataTable dtRegistry)
        {
            if (dtRegistry == null)
            {
                return false;
            }
            dtRegistry.Clear();
            DataRow dr = null;
            IDictionaryEnumerator sectionenmu = _sections.GetEnumerator();
            string sk = string.Empty;
            while (sectionenmu.MoveNext())
            {
                sk = (string)sectionenmu.Key;
                IDictionaryEnumerator subenmu = ((Hashtable)sectionenmu.Value).GetEnumerator();
                while (subenmu.MoveNext())
                {
                    dr = dtRegistry.NewRow();
                    dr["key"] = sk;
                    dr["subkey"] = subenmu.Key;
                    dr["value"] = subenmu.Value;
                    dtRegistry.Rows.Add(dr);
                }
            }
            return true;
        }
    }
}
