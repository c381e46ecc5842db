using MesaUI;

namespace Mesa
{
	/// <summary>
	/// A class that allows you to call back and forth between
	/// the Mesa UI projects and the Main Application.
	/// </summary>
    public sealed class AuxAppMain : IAuxAppMain
    {
        // This is a singleton pattern class
        static AuxAppMain _instance = new AuxAppMain();

        #region Constructors

        /// <summary>
        /// Private so Instance is the only way to obtain the object.
        /// </summary>
        AuxAppMain()
        {
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// This static method returns a reference to the singleton.
        /// </summary>
        public static AuxAppMain Instance
        {
            get { return _instance; }
        }

        TabularVirtualTree _tabularVirtualTree;

        /// <summary>
        /// This function creates a TabularVirtualTree control ahead of time,
        /// if it has not been created yet.
        /// </summary>
        public void PreCreateVirtualTreeCtrl()
        {
            // Creates the control at most once; later calls keep the existing tree.
            if (_tabularVirtualTree == null)
            {
                _tabularVirtualTree = new TabularVirtualTree();
            }
        }

        #endregion Member Functions
    }
}
