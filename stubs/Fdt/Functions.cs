// Stand-in for the FDT 3 data types library: DTM functions, reports and UI actions (Fdt.Dtm.Functions, Fdt.Dtm.Reporting, Fdt.Dtm.Ui).
using System;

namespace Fdt.Dtm.Functions
{
    public abstract class FunctionItem
    {
        public string Label { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Hidden { get; set; }
    }

    public class FunctionGroup : FunctionItem
    {
        public ApplicationId? ApplicationId { get; set; }
        public FdtList<FunctionItem> FunctionItems { get; set; } = new FdtList<FunctionItem>();
    }

    public abstract class ExecutableFunction : FunctionItem
    {
        public int FunctionId { get; set; }
    }

    public class CommandFunction : ExecutableFunction
    {
        public ApplicationId? ApplicationId { get; set; }
    }

    public class UiFunction : ExecutableFunction
    {
        public ApplicationId? ApplicationId { get; set; }
    }

    public class DocumentFunction : FunctionItem { }

    public class FunctionInfo
    {
        public FdtList<FunctionItem> FunctionItems { get; set; } = new FdtList<FunctionItem>();
    }

    public enum StandardActionId
    {
        ApplyConfiguration,
        Close,
        Help,
    }

    public class StandardActionItem
    {
        /// <summary>
        /// ActionId has no public setter or constructor here, so every item reads
        /// ApplyConfiguration, whereas in the library each action item names its own action.
        /// </summary>
        public StandardActionId ActionId { get; private set; }
        public bool Enabled { get; set; }
    }

    public class ApplicationSpecificActionItem
    {
        /// <summary>
        /// ActionId cannot be set in this stub, so it always reads 0, whereas in the library each
        /// item carries its own action id.
        /// </summary>
        public int ActionId { get; private set; }
        public string Label { get; set; }
        public bool Enabled { get; set; }
    }
}

namespace Fdt.Dtm.Reporting
{
    public abstract class ReportItem
    {
        public string Label { get; set; }
    }

    public class ExecutableReport : ReportItem
    {
        public int ReportId { get; set; }
        public ApplicationId? ApplicationId { get; set; }
    }

    public class ReportGroup : ReportItem
    {
        public FdtList<ReportItem> ReportItems { get; set; } = new FdtList<ReportItem>();
    }

    public class ReportInfo
    {
        public FdtList<ReportItem> AvailableReports { get; set; } = new FdtList<ReportItem>();
    }
}

namespace Fdt.Dtm.Ui
{
    using Fdt.Communication;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;

    public delegate void StandardActionItemSetChangedHandler(FdtList<StandardActionItem> newActionItemSet);

    public delegate void ApplicationSpecificActionHandler(FdtList<ApplicationSpecificActionItem> newActionItemSet);

    public interface IStandardActions
    {
        FdtList<StandardActionItem> ActionItemSet { get; }
        event StandardActionItemSetChangedHandler StandardActionItemSetChanged;
        void InvokeStandardAction(StandardActionId actionId);
    }

    public interface IApplicationSpecificActions
    {
        FdtList<ApplicationSpecificActionItem> ApplicationSpecificActionItemSet { get; }
        event ApplicationSpecificActionHandler ApplicationSpecificActionItemSetChanged;
        void InvokeApplicationSpecificAction(int actionId);
    }

    public interface IUiStatusFacade
    {
        bool CommunicationInProgress { get; }
        OnlineState OnlineState { get; }
        DataSource DataSource { get; }
        ModificationInDtm ModifiedInDtm { get; }
        ModificationInDevice? ModifiedInDevice { get; }
        ParametersSummaryState ParameterSummaryState { get; }
        bool ServiceModeIsActive { get; }
        string ServiceModeDescriptor { get; }

        event Action<Guid, bool> CommunicationInProgressChanged;
        event Action<DataSource> DataSourceChanged;
        event Action<Guid, bool> ModifiedInDtmChanged;
        event Action<Guid, bool> ModifiedInDeviceChanged;
        event Action<ParametersSummaryState> ParametersSummaryStateChanged;
        event Action<Guid, OnlineState, CommunicationError> OnlineStateChanged;
        event Action<bool, string> ServiceModeActiveChanged;
    }
}
