using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;
using PWDO_FDT.Controls;
using PWDO_FDT.Classes.Helpers;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Exceptions;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;

namespace PWDO_FDT.Classes
{
    /// <summary>
    /// The device object the frame loads through clsPWDOFactory. It holds the frame's kernel, the
    /// FDT container runtime and its DTM catalogue, and creates the catalogue entries, the project
    /// nodes and the actions the frame asks for.
    /// </summary>
    public class clsPWDO : clsPWBase, IPACTwareDeviceInt, IEnvironment
    {
        private const string CSECTION_LABELS = "Labels";
        private const string CMENU_INSTALLFDT3DTM = "INSTALLFDT3DTM";

        private clsFDTContainer m_FDTContainer;
        private List<IPACTwareCatalogueNode> m_CatalogueNodes = new List<IPACTwareCatalogueNode>();
        private Dictionary<string, Func<bool, bool>> m_UICloseFailCallbacks = new Dictionary<string, Func<bool, bool>>();
        private Dictionary<string, clsLabel> m_Labels = new Dictionary<string, clsLabel>();

        #region Frame kernel
        internal IPACTwareKernel PWBO { get; private set; }
        internal IPACTwareUIKernel PWPOUiKernel { get; private set; }
        internal clsLanguage PWMainLanguage { get; private set; }
        internal clsLanguage PWLanguage { get { return PWMainLanguage; } }
        internal IPACTwarePersistentDataItem PWPersistentData { get; private set; }
        internal IRuntimeFrame CCRuntimeFrame { get; private set; }
        internal IDtmCatalog CCDtmCatalog { get; private set; }
        internal clsXmlTransformer XmlTransformer { get; private set; }

        /// <summary>
        /// Id of the device under which a node is being created, for DTM topology calls made
        /// before the new node is in the project.
        /// </summary>
        internal string CurrentCreationParent { get; private set; }

        internal bool ChannelVisibleOnCreation
        {
            get { return GetSetting("ChannelVisibleOnCreation", "NO"); }
        }

        internal bool DisplaySingleChannel
        {
            get { return GetSetting("DisplaySingleChannel", "NO"); }
        }

        private bool GetSetting(string name, string defvalue)
        {
            return clsRegistry.GetRegValueString(PWPOUiKernel.SystemInformation.KeyMain, "PWDO", "{D9E8F758-745C-4729-B2A4-27BB838FA48D}", name, defvalue).ToUpper() == "YES";
        }

        /// <summary>
        /// The frame hands over its kernel; the runtime, the catalogue and the FDT container are
        /// created here.
        /// </summary>
        public void Initialize(IPACTwareKernel kernel)
        {
            PWBO = kernel;
            PWPOUiKernel = kernel.UserInterface;
            PWMainLanguage = new clsLanguage(Path.Combine(PWPOUiKernel.SystemInformation.Path, "Language"));
            AsyncResultFactory.Initialize(PWBO);
            CCRuntimeFrame = RuntimeFrameFactory.CreateRuntimeFrame(PWPOUiKernel.SystemInformation);
            CCDtmCatalog = CCRuntimeFrame.DtmCatalog;
            m_FDTContainer = new clsFDTContainer(this, CCRuntimeFrame.FdtContainer);
            CCRuntimeFrame.SetFdtContainer(m_FDTContainer);
            CCRuntimeFrame.SetEnvironment(this);
            XmlTransformer = new clsXmlTransformer(this);
        }

        public void SetPersistentData(IPACTwarePersistentDataItem item)
        {
            PWPersistentData = item;
        }

        public void Terminate()
        {
            clsCatalogueNodeLastAccess.SaveNodeList();
            if (m_FDTContainer != null)
                m_FDTContainer.Dispose();
            m_FDTContainer = null;
            AsyncResultFactory.Terminate();
        }
        #endregion

        #region Labels, behaviour, observers
        /// <summary>
        /// A label from the language's label section under prefix + id. When none is there, an
        /// untranslated value (translate) shows as given, any other label as its key.
        /// </summary>
        internal string GetLabel(string id, bool translate, string prefix)
        {
            string key = prefix + id;
            clsLabel label;
            lock (m_Labels)
            {
                if (!m_Labels.TryGetValue(key, out label))
                {
                    label = new clsLabel(key, translate ? id : key);
                    if (PWMainLanguage != null)
                        label.Label = PWMainLanguage.GetString(CSECTION_LABELS, key, label.DefaultLabel);
                    m_Labels.Add(key, label);
                }
            }
            return label.Label;
        }

        internal string GetLabel(string id)
        {
            return GetLabel(id, false, "");
        }

        internal clsDtmBehavior GetDtmBehavior(clsCatalogueNode node)
        {
            IPACTwareCatalogueNode catnode = node;
            return new clsDtmBehavior(catnode.ProgId, catnode.FDTDeviceType, PWPOUiKernel.SystemInformation);
        }

        internal bool AddObserver(string systemtag, object observer)
        {
            return m_FDTContainer.AddObserver(systemtag, observer);
        }

        internal bool DeleteObserver(string systemtag, object observer)
        {
            return m_FDTContainer.DeleteObserver(systemtag, observer);
        }

        internal void AddUICloseFailCallback(string systemtag, string functionid, Func<bool, bool> callback)
        {
            lock (m_UICloseFailCallbacks)
                m_UICloseFailCallbacks[systemtag + "/" + functionid] = callback;
        }

        internal void RemoveUICloseFailCallback(string systemtag, string functionid)
        {
            lock (m_UICloseFailCallbacks)
                m_UICloseFailCallbacks.Remove(systemtag + "/" + functionid);
        }

        /// <summary>
        /// A DTM reports that one of its UIs refused to close: the window that asked is told.
        /// </summary>
        bool IEnvironment.NotifyUiFunctionFailedToClose(string dtmsystemtag, string functionid, bool unexpectederror)
        {
            Func<bool, bool> callback;
            lock (m_UICloseFailCallbacks)
                m_UICloseFailCallbacks.TryGetValue(dtmsystemtag + "/" + functionid, out callback);
            return callback != null && callback(unexpectederror);
        }

        /// <summary>
        /// A DTM opens one of its user interfaces: the node's window control hosts it and goes to
        /// the frame, which is waiting for it in the node's GetWindowControl.
        /// </summary>
        IEnvironmentWindow IEnvironment.OpenWindow(string dtmsystemtag, string functionid, bool sizeable, IEnvironmentWindowCallback callback)
        {
            var node = PWBO.Project.GetProjectNode(dtmsystemtag) as clsProjectNode;
            if (node == null)
                throw new RuntimeFrameException(null, "No project node for DTM " + dtmsystemtag);
            Func<ctrlFDTUserControl> create = () => new ctrlFDTUserControl(node, callback, sizeable, functionid);
            var ctrl = (ctrlFDTUserControl)PWPOUiKernel.GUIThreadInvoker.Invoke(create);
            if (!node.SetGetWindowControlUserControl(ctrl))
            {
                ctrl.Dispose();
                throw new RuntimeFrameException(null, "The frame did not ask for a window of " + dtmsystemtag);
            }
            return ctrl;
        }
        #endregion

        #region Catalogue
        /// <summary>
        /// Updates the DTM catalogue under a progress window; the result is the new list of
        /// catalogue entries, or null when the update was cancelled.
        /// </summary>
        public IAsyncResult BeginGetCatalogueNodes(string invokeid, CancellationToken canceltoken, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<ReadOnlyCollection<IPACTwareCatalogueNode>>(callback, state);
            var action = new clsActionGetCatalogNodes(this, result, canceltoken, GetLabel("UpdateCatalogue"));
            if (!action.StartAction())
            {
                action.Dispose();
                result.SetAsCompleted(new PACTwareExceptionInternalError("ShowProgressWindow failed"), true);
            }
            return result;
        }

        public ReadOnlyCollection<IPACTwareCatalogueNode> EndGetCatalogueNodes(IAsyncResult asyncresult)
        {
            return AsyncResultFactory.EndAction<ReadOnlyCollection<IPACTwareCatalogueNode>>(asyncresult);
        }

        public ReadOnlyCollection<IPACTwareCatalogueNode> CatalogueNodes
        {
            get { lock (m_CatalogueNodes) return m_CatalogueNodes.AsReadOnly(); }
        }

        /// <summary>
        /// One catalogue entry per device type of the catalogue. An entry that existed before keeps
        /// its saved record (visibility, key/value data).
        /// </summary>
        internal ReadOnlyCollection<IPACTwareCatalogueNode> FillCatalogueEntries()
        {
            var nodes = new List<IPACTwareCatalogueNode>();
            foreach (IDeviceTypeInfoEntry entry in CCDtmCatalog.DeviceTypes)
            {
                clsCatalogueNode node = null;
                IPACTwareCatalogueNodeInt old = FindCatalogueNode(entry.Id) as IPACTwareCatalogueNodeInt;
                if (old != null)
                {
                    string record = old.EndGetPersistentData(old.BeginGetPersistentData(null, null));
                    using (var reader = new PWDataReader(new MemoryStream(Encoding.UTF8.GetBytes(record)), true))
                    {
                        if (reader.IsValid())
                            node = new clsCatalogueNode(this, entry, entry.Id, reader);
                    }
                }
                nodes.Add(node ?? new clsCatalogueNode(this, entry, entry.Id));
            }
            lock (m_CatalogueNodes)
            {
                m_CatalogueNodes.Clear();
                m_CatalogueNodes.AddRange(nodes);
            }
            return nodes.AsReadOnly();
        }

        internal IPACTwareCatalogueNode FindCatalogueNode(string id)
        {
            lock (m_CatalogueNodes)
                return m_CatalogueNodes.FirstOrDefault(n => n.Id == id);
        }
        #endregion

        #region Project nodes
        /// <summary>
        /// Creates the project node of a catalogue entry under parent (none, a channel, or a device
        /// whose fitting channel is taken, or picked by the user when there are several).
        /// </summary>
        public IPACTwareProjectNode CreateProjectNode(IPACTwareCatalogueNode catnode, IPACTwareProjectNode parent)
        {
            IPACTwareProjectNode device = parent;
            if (parent != null && parent.NodeTyp != PACTwareEnumProjectNodeTyp.Channel)
            {
                var channels = new List<IPACTwareProjectNode>();
                foreach (IPACTwareProjectNode ch in parent.Children)
                    if (ch.NodeTyp == PACTwareEnumProjectNodeTyp.Channel && ch.CatalogueObject.SupportedProtocols.Any(p => catnode.RequiredProtocols.Any(r => r.Id.ToUpper() == p.Id.ToUpper())))
                        channels.Add(ch);
                if (channels.Count == 0)
                    throw new PACTwareExceptionUserMessage(modMessage.GetMessage(PWMainLanguage, enumMessage.AddNodeNoCommunicationChannel, catnode.Name));
                parent = channels[0];
                if (channels.Count > 1)
                {
                    using (var selector = new clsDTMChannelSelector(this, channels.AsReadOnly()))
                    {
                        string id = selector.SelectChannel();
                        parent = channels.FirstOrDefault(c => c.DeviceName == id);
                    }
                    if (parent == null)
                        throw new PACTwareExceptionUserCancel();
                }
            }
            else if (parent != null && parent.Parents.Count > 0)
            {
                device = parent.Parents[0];
            }

            CurrentCreationParent = device != null ? device.Id : "";
            try
            {
                IDTMListItem dtmitem = CCRuntimeFrame.CreateDtm(((clsCatalogueNode)catnode).DeviceInfoEntry);
                var node = new clsProjectNode(catnode, parent, this, dtmitem, null);
                AddChannels(node, catnode);
                clsCatalogueNodeLastAccess.SetLastCatalogueNodeAddDate(this, catnode.DTMId, catnode.Name, DateTime.Now);
                return node;
            }
            finally
            {
                CurrentCreationParent = "";
            }
        }

        /// <summary>
        /// A channel node for each communication channel of the node's DTM.
        /// </summary>
        private void AddChannels(clsProjectNode node, IPACTwareCatalogueNode catnode)
        {
            var names = new List<string>();
            using (clsCCProxyWrapper wrapper = node.GetProxyWrapper())
            {
                var proxy = wrapper.GetProxy() as IFDT12xDTMProxy;
                var dtmchannel = proxy != null ? proxy.FDTDTM as Jigfdt.Fdt100.IDtmChannel : null;
                var col = dtmchannel != null ? modFdtCall.GetChannels(node, dtmchannel) : null;
                for (int i = 1; col != null && i <= col.Count; i++)
                {
                    Jigfdt.Fdt100.IFdtChannel chobj = modFdtCall.get_Item(node, col, i);
                    string path = chobj != null ? modFdtCall.GetChannelPath(node, chobj) : null;
                    if (path != null)
                        names.Add(path.Split('/')[0]);
                }
            }
            foreach (string name in names)
            {
                var channel = new clsProjectNodeChannel(node, this, name, catnode.SupportedProtocols, names.Count == 1, false, null);
                ((IPACTwareProjectNodeInt)node).EndOnAddChild(((IPACTwareProjectNodeInt)node).BeginOnAddChild(channel, null, null));
            }
        }

        /// <summary>
        /// Restores a device node and its channels from its database item; the DTM gets its data
        /// set back from the project's DTM table.
        /// </summary>
        public IPACTwareProjectNode RestoreProjectNode(IPACTwarePersistentDataItem item, IPACTwareProjectNode parent)
        {
            IPACTwareCatalogueNode catnode = FindCatalogueNode(item.Value as string);
            if (catnode == null)
                throw new PACTwareExceptionUserMessage(modMessage.GetMessage(PWMainLanguage, enumMessage.CatalogueEntryNotFound, item.Value as string));
            string data = null;
            IPACTwarePersistentDataItem table = PWPersistentData.GetItem("DTMTable");
            IPACTwarePersistentDataItem dtmdata = table != null ? table.GetItem("DTM_" + item.Name) : null;
            if (dtmdata != null)
                data = dtmdata.Value as string;
            IDTMListItem dtmitem = CCRuntimeFrame.LoadDtm(((clsCatalogueNode)catnode).DeviceInfoEntry, item.Name, data);
            var node = new clsProjectNode(catnode, parent, this, dtmitem, item);
            var channels = new List<IPACTwarePersistentDataItem>(item.Items.Where(i => (i.Value as string) == "CHANNEL"));
            foreach (IPACTwarePersistentDataItem chitem in channels)
            {
                var channel = new clsProjectNodeChannel(node, this, "", catnode.SupportedProtocols, channels.Count == 1, false, chitem);
                ((IPACTwareProjectNodeInt)node).EndOnAddChild(((IPACTwareProjectNodeInt)node).BeginOnAddChild(channel, null, null));
            }
            return node;
        }

        /// <summary>
        /// Deletes a node: its windows close first; a window that refuses keeps the node.
        /// </summary>
        public bool DeleteProjectNode(IPACTwareProjectNode node)
        {
            var pn = node as clsProjectNode;
            if (pn == null)
            {
                ((IDisposable)node).Dispose();
                return true;
            }
            if (!pn.PrepareDeleteNode())
            {
                pn.CancelDeleteNode();
                return false;
            }
            foreach (IPACTwareProjectNode child in node.Children.ToList())
                ((IDisposable)child).Dispose();
            pn.Dispose();
            return true;
        }

        /// <summary>
        /// Writes the DTMs' data sets of all device nodes into the project's DTM table.
        /// </summary>
        internal void SaveFrameProject()
        {
            IPACTwarePersistentDataItem table = PWPersistentData.GetItem("DTMTable") ?? PWPersistentData.AddItem("DTMTable", null);
            foreach (IPACTwareProjectNode node in PWBO.Project.Collection)
            {
                var pn = node as clsProjectNode;
                if (pn == null || pn.DTMListItem == null)
                    continue;
                string data = pn.DTMListItem.SaveData();
                IPACTwarePersistentDataItem entry = table.GetItem("DTM_" + node.Id) ?? table.AddItem("DTM_" + node.Id, null);
                entry.Value = data;
            }
        }
        #endregion

        #region Actions
        public IAsyncResult BeginExchangeDevice(IPACTwareProjectNode node, IPACTwareCatalogueNode catnode, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<IPACTwareProjectNode>(callback, state);
            new clsActionExchangeDevice(PWPOUiKernel, this, node, catnode, result).StartAction();
            return result;
        }

        public IPACTwareProjectNode EndExchangeDevice(IAsyncResult asyncresult)
        {
            return AsyncResultFactory.EndAction<IPACTwareProjectNode>(asyncresult);
        }

        /// <summary>
        /// The device object's own menu: the FDT 3 DTM installation where FDT 3 is supported.
        /// </summary>
        public ReadOnlyCollection<PACTwareMenuItem> GetMenu()
        {
            var items = new List<PACTwareMenuItem>();
            if (clsPWDOFactory.FDT3Support)
                items.Add(new clsFunctionMenuItem(false, GetLabel(clsConsts.CLABEL_INSTALLFDT3DTMMENU), false, true, null, null, PACTwareEnumUserinterfaceType.Standard, CMENU_INSTALLFDT3DTM, null));
            return items.AsReadOnly();
        }

        public IAsyncResult BeginExecuteMenu(string typinfo, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<string>(callback, state);
            if (typinfo == CMENU_INSTALLFDT3DTM && clsPWDOFactory.FDT3Support)
                new clsActionInstallFDT3Dtm(PWPOUiKernel, this, result).StartAction();
            else
                result.SetAsCompleted(new PACTwareExceptionInternalError("Unknown menu entry " + typinfo), true);
            return result;
        }

        public string EndExecuteMenu(IAsyncResult asyncresult)
        {
            return AsyncResultFactory.EndAction<string>(asyncresult);
        }
        #endregion
    }
}
