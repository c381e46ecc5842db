/*
 * Delegate types and argument structs passed between UI code and handlers. Two handler types take
 * an ArrayList of show types; one of them also reports through a ref string and returns bool.
 * MesaInvokeHandler_ShowInTreeview takes a ShowInTreeArgs. The three structs are value types, so
 * each assignment or by-value call passes a copy, and changes a handler makes to its copy do not
 * reach the caller.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

namespace MesaUtilities
{
    public delegate void RunProcessEventHandler(BackgroundProcess process, DoWorkEventArgs e);

    public delegate void MesaApiEventHandler(object sender, EventArgs e);

    public delegate string MesaInvokeHandler_String();  
    
    public delegate void MesaInvokeHander2();

    public delegate void MesaInvokeHander(ArrayList arLstShowTypes); 

    public delegate void MesaInvokeHandler_ShowInTreeview(ShowInTreeArgs args);

    public delegate void MesaObjectActionEventHandler(object sender, EventArgs e);
    
    public delegate void SelectedObjectEventHandler(object sender, EventArgs e);

    public delegate void ShowErrorMsgCallback(string err);

    /// <summary>
    /// The err parameter is passed by ref, so the handler can set a message the caller reads after
    /// the call.
    /// </summary>
    public delegate bool MessageObjectParmsEventHandler(ArrayList arLstShowTypes, ref string err);

    public struct MenuCommandArgs
    {
        public bool InvokeRequired; 
        public  object Sender; 
        public Infragistics.Win.UltraWinToolbars.ToolEventArgs ToolEventArgs; 
        public string Command;
    }

    public struct ShowObjectArgs 
    {
        public bool InvokeRequired;
        public object Sender;
        public NameGuidType Ngt;
    }

    /// <summary>
    /// All fields are public and have no initializers, so a default instance holds Guid.Empty, null
    /// references, false and 0.
    /// </summary>
    public struct ShowInTreeArgs
    {
        public Guid ObjectIdToList;
        public NameGuidType_List NameGuidTypeList;
        public bool ExpandFirstNode;   //If true, will expand first node of objectype
        public Form Form;
        public string context;
        public Guid ResultSetId;
        public int ResultSetObjectType;
    }
}
