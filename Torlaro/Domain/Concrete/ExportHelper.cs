/*
 * Declares two single-member enums naming grid-state registry settings for the CB and standard
 * grids.
 */
using MesaUtilities;
using Syncfusion.XlsIO;

namespace Domain.Concrete
{
    public enum CBGridRegistrySettings { CBGridState }
    public enum StandardGridRegistrySettings { StandardGridState }

}
