using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinDataSource;
using MesaUtilities;
using Infragistics.Win;


using System.Xml.XPath;
using System.Xml.Xsl;




namespace Mesa
{
	/// <summary>
	/// Manages the data-bound controls of a plug-in view.
	/// </summary>
	public class MesaControlMgr
	{
		private WinViewBase mesaPlugInBase;
		private ArrayList arlstMesaCtrls = new System.Collections.ArrayList(32);
		private MesaApiUi mesaApiUi = null;

		private bool initOnce = false;
	
		/// <summary>
		/// Initializes a new instance of the <see cref="MesaControlMgr"/> class.
		/// </summary>
		/// <param name="mesaPlugInBase">The mesa plug in base.</param>
		/// <param name="initialSize">Initial size.</param>
		public MesaControlMgr(WinViewBase mesaPlugInBase, int initialSize)
		{
			this.mesaPlugInBase = mesaPlugInBase;

			if(initialSize < 1) 
			{
				initialSize = 10;
			}
		}//end MesaControlMgr

		/// <summary>
		/// Sets the API.
		/// </summary>
		/// <param name="mesaApiUi">The mesa API UI.</param>
		public void SetApi(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
		}//end SetApi


		/// <summary>
		/// Clears the controls.
		/// </summary>
		private void ClearControls()
		{
			MesaControlBase baseCtrl = null;

			for(int i = 0; i < arlstMesaCtrls.Count; i++)
			{
				baseCtrl = arlstMesaCtrls[i] as MesaControlBase;

				if(baseCtrl != null) 
				{
					baseCtrl.ResetData();
				}
				//end if
			}//end outer for
		}//end ClearControls

		/// <summary>
		/// Populates the control table.
		/// </summary>
		/// <param name="parentCtrl">The parent CTRL.</param>
		public void PopulateControlTable(System.Windows.Forms.Control parentCtrl) 
		{
			MesaControlBase baseCtrl;
		
			for (int i = 0; i < parentCtrl.Controls.Count; i++)
			{
				baseCtrl = parentCtrl.Controls[i] as MesaControlBase;

				if (baseCtrl != null) 
				{
					// The API is handed over as it stands now, so SetApi should run before the
					// first Show.
					baseCtrl.SetApi(mesaApiUi);
					// The Contains check keeps a control from being listed and hooked twice when the
					// table is filled again.
					if (!arlstMesaCtrls.Contains(baseCtrl)) 
					{
						baseCtrl.MesaDataWork += new MesaDataEventHandler(baseCtrl_MesaDataWork);
						arlstMesaCtrls.Add(baseCtrl);
					}
					//end if 

				}
				else 
				{
					// Only containers that are not Mesa controls are searched, so controls nested
					// inside a Mesa control are never collected on their own.
					PopulateControlTable(parentCtrl.Controls[i]);
				}
			}//end for
		}//end PopulateControlTable

		/// <summary>
		/// Forwards a control's data work request to the plug-in.
		/// </summary>
		/// <param name="mesaArgs">Mesa args.</param>
		private void baseCtrl_MesaDataWork(MesaWorkEventArgs mesaArgs) 
		{
			mesaPlugInBase.PluginToMesa(ref mesaArgs);
		}

		/// <summary>
		/// Setups for first show.
		/// </summary>
		/// <param name="mesaObj">Mesa obj.</param>
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		public void InitOnce(MesaObject mesaObj)
		{
			if (mesaApiUi == null | mesaObj == null)
			{
				return;
			}
			initOnce = true;
		}

		/// <summary>
		/// Shows the specified parent CTRL.
		/// </summary>
		/// <param name="parentCtrl">The parent CTRL.</param>
		/// <param name="mesaObj">Mesa obj.</param>
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		public void Show(WinViewBase parentCtrl, MesaObject mesaObj) 
		{
			// The control table is filled on the first Show only; later Shows reuse the collected
			// controls and just reset their data.
			if (this.arlstMesaCtrls.Count == 0)
			{
				PopulateControlTable(parentCtrl);
			}
			else 
			{
				ClearControls();
			}
			// InitOnce sets the flag only when both the API and the object are present, so this is
			// retried on every Show until it succeeds.
			if (!initOnce)
			{
				InitOnce(mesaObj);
			}
			if (arlstMesaCtrls.Count > 0)
			{
				MesaControlBase baseCtrl = null;
				StringBuilder relatedGuidIds = new StringBuilder();

				for (int i = 0; i < arlstMesaCtrls.Count; i++)
				{
					baseCtrl = arlstMesaCtrls[i] as MesaControlBase;

					if (baseCtrl != null)
					{
						baseCtrl.ResetData();
					}
				}//end outer for

				if (mesaObj != null) 
				{
					LookupData lkpData = null;
					string mesaObjectGuidId;
					
					mesaObjectGuidId = mesaObj.ObjectId.ToString();
					string err = mesaApiUi.MesaObjectGetRelatedObjects(ref lkpData, mesaObjectGuidId, relatedGuidIds.ToString(),0, false);
					// A null or empty error string means the lookup succeeded.
					if (!String.IsNullOrEmpty(err))
					{
						CustomExceptionHandler.HandleException(err);
					}

					// Each control shows the object's value of its item (a record it refers to
					// by the related record's name).
					for (int i = 0; i < arlstMesaCtrls.Count; i++)
					{
						((MesaControlBase)arlstMesaCtrls[i]).ShowData(mesaObj, lkpData);
					}
				}//end if mesaObj != null
			}
		}//end Show

		/// <summary>
		/// Updates the mesa object from ctrls.
		/// </summary>
		/// <param name="mesaObj">Mesa obj.</param>
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		public void UpdateMesaObjectFromCtrls(Control parentControl, ref MesaObject mesaObj) 
		{
			MesaControlBase baseCtrl = null;
			StringBuilder relationIds = new StringBuilder(255);

			if(arlstMesaCtrls.Count == 0) 
			{
				return;
			}//end if

			// Every control applies its pending edits first, so the Modified flags and ItemValue
			// read in the next loop reflect the latest input.
			for (int i = 0; i < arlstMesaCtrls.Count; i++)
			{
				baseCtrl = arlstMesaCtrls[i] as MesaControlBase;
				if (baseCtrl != null) 
				{
					baseCtrl.ApplyChanges();
				}
			}//end outer for

			for(int i = 0; i < arlstMesaCtrls.Count; i++)
			{
				baseCtrl = arlstMesaCtrls[i] as MesaControlBase;

				if(baseCtrl != null && baseCtrl.Modified) 
				{
					// A value that already matches the object is skipped, so no set is made and no
					// relation is added for it.
					if(MesaObjectWorker.ItemEquals(mesaObj, baseCtrl.ItemValueType, baseCtrl.ItemValue)) 
					{
						continue;
					}//end if
					
					MesaObjectWorker.SetItem(ref mesaObj, baseCtrl.ItemValueType, baseCtrl.ItemValue);
					
					//LookupData only has single Mesa Object/ Id
					if(baseCtrl.RelateSelection && MesaUtilsBase.IsGuidValid(baseCtrl.Value.GuidId, true)) 
					{
						// Ids are joined with a trailing comma, for example "a,b," for two
						// selections.
						relationIds.Append(baseCtrl.Value.GuidId + ",");
					}//end if

				}
				
				// The flag is cleared even when the value matched, so the same edit is not handled
				// again on the next update.
				baseCtrl.Modified = false;
				
			}//end for - update MesaObj from controls
			
			string err;

			// The relate call is made only when at least one selection was collected.
			if(relationIds.Length > 0) 
			{
				err = mesaApiUi.MesaObjectRelateManyToMany(mesaObj.ObjectId.ToString(), relationIds.ToString(), true);
				// An empty error string means the call succeeded.
				if(err.Length > 0) 
				{
					MesaUtils.ShowErrMsg(err);
				}//end if
			}//end if
			
		}//end UpdateMesaObjectFromCtrls
        
    }//end class
}//end namespace
