/*
 * Single shared cache that tracks two sets of forms: MesaUIForm plugin windows hosted as MDI tabs
 * in a FenriNor parent, and a list of non-modal forms. Load must run first to set the parent.
 * Until then, removal returns -1 and loading returns false. Reload closes the tabs of one plugin
 * type and builds a fresh hidden form for it. Non-modal forms are registered with AddNonModalForm,
 * dropped from the list by the FormClosed handler, found by exact type and closed together by
 * CloseAllNonModalForms. Only the MDI methods are Synchronized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabbedMdi;
using MesaUtilities;

namespace Mesa
{
    public class MesaUIFormCache
	{
        #region Fields (4)

        /// <summary>
        /// May still hold disposed forms. Type lookups skip them.
        /// </summary>
        private List<Form> _nonModalForms = new List<Form>();

        private FenriNor _parent;

		/// <summary>
		/// A private constructor, so _singleton is the only instance.
		/// </summary>
		private MesaUIFormCache()
		{
		}

		public static MesaUIFormCache Singleton { get { return _singleton; } }

        #endregion Fields

		/// <summary>
		/// Load cache
		/// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
		internal void Load(FenriNor parent)
		{
			_parent = parent;

			// The parent is set first because ClearAll does nothing while _parent is null.
			this.ClearAll();
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Reload(int objType)
		{
			this.RemoveMesaFormUI(objType);
			this.LoadMesaUIForm(objType);
		}

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void ClearAll(FenriNor parent)
        {
            _parent = parent;
            // -1 matches every plugin type.
            this.RemoveMesaFormUI(-1);
        }

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void ClearAll()
		{
			this.RemoveMesaFormUI(-1);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		private int RemoveMesaFormUI(int objType)
		{
			// Returns -1 without a parent. Otherwise returns the number of tabs closed.
			if(_parent == null)
            {
                return -1;
            }
            else
            {
				// This runs for every objType before the matching tabs are collected.
				_parent.CloseAllDocuments();

				int fired = 0;

				// Tabs are gathered first and closed after the loop, so MdiChildren is not changed
				// while it is being walked.
				ArrayList tabsToRemove = new ArrayList();

				for(int i = 0; i < _parent.MdiChildren.Length; i++)
				{
					MesaUIForm childForm = _parent.MdiChildren[i] as MesaUIForm;
					if(childForm != null)
					{
						MdiTab tab = _parent.TabbedMdiMgr.TabFromForm(childForm as System.Windows.Forms.Form); 
						if(tab != null)
						{
							// A child counts only if it is a MesaUIForm with a tab in
							// TabbedMdiMgr.
							if(childForm.PluginType == objType || objType == -1)
							{
								tabsToRemove.Add(tab);
							}
						}
					}
				}
				foreach(Object obj in  tabsToRemove)
				{
					((MdiTab)obj).Close();
					fired++;
				}
				

				return fired;
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		private bool LoadMesaUIForm(int objType)
		{
			if(_parent == null)
				return false;

			if(FenriNor.ExitingApp)
				return false;

			// Type 0 is rejected before the schema lookup.
			if(objType == 0)
				return false;

			PluginInfo pii = ((MesaApi)	_parent.MesaApiUi).Schema.GetPluginInfoById(objType);

			MesaUIForm uip  = new MesaUIForm(_parent);

			if(uip == null)
				return false;
		
			// For objType 12 the tag becomes "12_objectsecurityid".
			uip.Tag = string.Format("{0}_{1}",objType, "objectsecurityid");

			// If LoadUI fails, the form is closed before it gets an MDI parent.
			if(!uip.LoadUI(pii, _parent.GetIntialMdiChildSize()))
			{
				uip.Close();
				return false;
			}

			uip.MdiParent = _parent;
			uip.Visible = false;
			

			// Empty name, with objType as the type.
			NameGuidType ngt = new NameGuidType("", objType); // use type info as Name
			uip.ShowingNameType = ngt;

			uip.Init(_parent.MesaApiUi);
			_parent.SetKeyChangeEvent(uip.newPlugIn);

			return true;
		}

        public void CloseAllNonModalForms()
        {
            Form control = null;

            // remove all the non modal forms
            for (int i = (_nonModalForms.Count - 1); i >= 0; i--)
            {
                control = _nonModalForms[i];
                _nonModalForms.RemoveAt(i);
               
                if (control != null && !control.IsDisposed)
                {
                    control.FormClosed -= new FormClosedEventHandler(openForm_FormClosed);                    
                    control.Close();
                }
            }
        }

        public T GetExistingForm<T>() where T : Form
        {
            // Returns the first live form whose runtime type is exactly T (subclasses don't
            // match), or null.
            int index = GetFormIndex(typeof(T));

            if (index >= 0)
            {
                return (_nonModalForms[index] as T);
            }
 
            return default(T);
        }

        private int GetFormIndex(Type formType)
        {
            Form control = null;
            for (int i = 0; i < _nonModalForms.Count; i++)
            {
                control = _nonModalForms[i];

                if (control != null && !control.IsDisposed)
                {
                    if (control.GetType() == formType)
                        return i;
                }
            }

            return -1;
        }

        private int GetFormIndex(Form formToFind)
        {
            Form control = null;
            for (int i = 0; i < _nonModalForms.Count; i++)
            {
                control = _nonModalForms[i];
                // Compares by reference and does not skip disposed forms.
                if (formToFind == control)
                {
                    return i;
                }
            }

            return -1;
        }

        public void AddNonModalForm(Form openForm)
        {
            // Null or disposed forms are ignored. Adding the same form twice stores it twice.
            if (openForm != null && !openForm.IsDisposed)
            {
                _nonModalForms.Add(openForm);
                openForm.FormClosed += new FormClosedEventHandler(openForm_FormClosed);
            }
        }

        private void openForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (sender != null)
            {
                Form form = sender as Form;

                if (form != null)
                {
                    // Drops the closed form so lookups no longer return it.
                    int index = GetFormIndex(form);
                    if (index >= 0)
                        _nonModalForms.RemoveAt(index);
                }
            }
        }

        #region Fields (1)

        private static MesaUIFormCache _singleton = new MesaUIFormCache();

        #endregion Fields (1)
	}
}
