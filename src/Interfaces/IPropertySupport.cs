/*
 * Contract with a read-write Comment and a SetChangeFlag call.
 */
namespace PWDO_FDT.Interfaces
{
    interface IPropertySupport
    {
        string Comment { get; set; }
        void SetChangeFlag();
    }
}
