using MesaUtilities;
using System;
using System.Collections.Generic;

namespace Domain.GalreTec
{
    /// <summary>
    /// The LSS e-billing format. Its layout is not part of this program, so an export reports that
    /// the format is not available (through the base class's invalid result).
    /// </summary>
    public class LssProcessor : EbillProcessor
    {
        public LssProcessor(ICBRestRequestManager requestManager) : base(requestManager)
        {
        }

        protected override IEnumerable<EBillSettingsValueView> AllKeys { get { return new EBillSettingsValueView[0]; } }

        protected override string GetDefaultFormat(string dataType)
        {
            return string.Empty;
        }

        protected override EBillResult GenerateEBill()
        {
            throw new NotSupportedException("The LSS e-billing format is not available.");
        }
    }
}
