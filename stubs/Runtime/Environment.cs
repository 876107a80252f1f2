// Stand-in for the FDT container runtime (OEMFDTContainer.Runtime.Callbacks): the frame-side window, dialog and DTM UI host interfaces (the DTM UI status facade is Fdt.Dtm.Ui's).
using System;
using Fdt.Dtm.Ui;

namespace OEMFDTContainer.Runtime.Callbacks
{
    // The frame side of DTM user interfaces (the plug-in implements it and hands it over with IRuntimeFrame.SetEnvironment).
    public interface IEnvironment
    {
        // gives a DTM user interface a window: the plug-in creates its window control for the node with that system tag;
        // the returned window is also the host the DTM adds its control to (IEnvironmentDtmUiHostFdt1UserControl).
        IEnvironmentWindow OpenWindow(string dtmsystemtag, string functionid, bool sizeable, IEnvironmentWindowCallback callback);
        // the DTM refused to close a UI after CloseRequest(false): the plug-in tells the waiting window (returns its answer)
        bool NotifyUiFunctionFailedToClose(string dtmsystemtag, string functionid, bool unexpectederror);
    }

    public interface IEnvironmentWindow
    {
        void RequestFocus();
        bool OnDtmCloseRequest();
        void CloseWindow();
    }

    public interface IEnvironmentDialog
    {
        void ShowModal();
    }

    public interface IEnvironmentWindowCallback
    {
        void CloseRequest(bool force);
    }

    public interface IEnvironmentWindowCallbackFdt2 : IEnvironmentWindowCallback
    {
        IUiStatusFacade UiStatus { get; }
        IStandardActions StandardActions { get; }
        IApplicationSpecificActions CustomActions { get; }
    }

    // FDT 1.2 DTM user interfaces shown remotely; the host adds nothing of its own.
    public interface IEnvironmentDtmUiHostRemote
    {
    }

    // The host's AddWPFControl(System.Windows.UIElement) is not declared here: this assembly does not reference WPF.
    public interface IEnvironmentDtmUiHostWpf
    {
    }

    public interface IEnvironmentDtmUiHostFdt1UserControl
    {
        void AddControl(System.Windows.Forms.UserControl control);
    }

    public interface IEnvironmentDtmUiHostFdt2
    {
        void AddWinFormsControl(System.Windows.Forms.Control control);
    }

    public interface IEnvironmentDtmUiHostFdt3
    {
        IDtmWebUiHost AddWebUi(string webUiPackagePath, string startPage, string dtmSystemTag, Guid dtmTypeId);
    }

    public interface IDtmWebUiHost
    {
    }

    public interface IDtmWebUiHostFactory
    {
        IDtmWebUiHost LoadDtmWebUi(string webUiPackagePath, string startPage, string dtmSystemTag, Guid dtmTypeId);
    }
}
