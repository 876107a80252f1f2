// Stand-in for the FDT 3 frame interfaces: progress display (Fdt.Frame.Ui).
namespace Fdt.Frame.Ui
{
    public delegate void CancelEventHandler(object sender, System.ComponentModel.CancelEventArgs e);

    public interface IProgressUi
    {
        void UpdateProgress(ProgressInfo progressInfo);
    }
}
