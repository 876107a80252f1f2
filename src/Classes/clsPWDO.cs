/*
 * Acts as the frame's device object. Initialize takes the frame kernel and builds the language,
 * the runtime frame with its DTM catalogue and the FDT container; Terminate saves the last-access
 * list and disposes the container. Catalogue entries are rebuilt from the runtime's device types,
 * and known entries keep their saved records. Project nodes are created through the runtime's
 * CreateDtm, or restored through LoadDtm with the data set SaveFrameProject wrote to the DTM
 * table. As the runtime's environment, it places DTM windows in the asking node and routes refused
 * closes to registered callbacks. Begin methods return an AsyncResult that an action object or an
 * immediate error completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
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
        /// <summary>
        /// Section of the language file that GetLabel reads labels from.
        /// </summary>
        private const string CSECTION_LABELS = "Labels";
        /// <summary>
        /// Type info of the install menu entry. GetMenu hands it out, and BeginExecuteMenu runs the
        /// install only for this exact string.
        /// </summary>
        private const string CMENU_INSTALLFDT3DTM = "INSTALLFDT3DTM";

        /// <summary>
        /// Created in Initialize, then disposed and cleared in Terminate. The observer methods use
        /// it without a check, so they need Initialize to have run.
        /// </summary>
        private clsFDTContainer m_FDTContainer;
        /// <summary>
        /// Also the lock for every read and refill; FillCatalogueEntries replaces its content as a
        /// whole.
        /// </summary>
        private List<IPACTwareCatalogueNode> m_CatalogueNodes = new List<IPACTwareCatalogueNode>();
        /// <summary>
        /// Keyed by DTM system tag and function id joined with "/". There is one callback per key,
        /// and a later registration replaces the earlier one.
        /// </summary>
        private Dictionary<string, Func<bool, bool>> m_UICloseFailCallbacks = new Dictionary<string, Func<bool, bool>>();
        /// <summary>
        /// Cache of labels by prefix plus id, guarded by locking the dictionary itself. Entries are
        /// never removed, so each key is looked up in the language only once.
        /// </summary>
        private Dictionary<string, clsLabel> m_Labels = new Dictionary<string, clsLabel>();
        private IPACTwareKernel m_PWBO;
        private IPACTwareUIKernel m_PWPOUiKernel;
        private clsLanguage m_PWMainLanguage;
        private IPACTwarePersistentDataItem m_PWPersistentData;
        private IRuntimeFrame m_CCRuntimeFrame;
        private IDtmCatalog m_CCDtmCatalog;
        private clsXmlTransformer m_XmlTransformer;
        /// <summary>
        /// Empty outside CreateProjectNode; it holds the parent device's id only while the new DTM
        /// is being created.
        /// </summary>
        private string m_CurrentCreationParent;

        #region Frame kernel
        internal IPACTwareKernel PWBO
        {
            get { return m_PWBO; }
        }

        internal IPACTwareUIKernel PWPOUiKernel
        {
            get { return m_PWPOUiKernel; }
        }

        internal clsLanguage PWMainLanguage
        {
            get { return m_PWMainLanguage; }
        }

        internal clsLanguage PWLanguage
        {
            // Returns the same language object as PWMainLanguage.
            get { return m_PWMainLanguage; }
        }

        internal IPACTwarePersistentDataItem PWPersistentData
        {
            get { return m_PWPersistentData; }
        }

        internal IRuntimeFrame CCRuntimeFrame
        {
            get { return m_CCRuntimeFrame; }
        }

        internal IDtmCatalog CCDtmCatalog
        {
            get { return m_CCDtmCatalog; }
        }

        internal clsXmlTransformer XmlTransformer
        {
            get { return m_XmlTransformer; }
        }

        /// <summary>
        /// Id of the device under which a node is being created, for DTM topology calls made
        /// before the new node is in the project.
        /// </summary>
        internal string CurrentCreationParent
        {
            get { return m_CurrentCreationParent; }
        }

        internal bool ChannelVisibleOnCreation
        {
            // False unless the setting reads YES; it defaults to NO.
            get { return GetSetting("ChannelVisibleOnCreation", "NO"); }
        }

        internal bool DisplaySingleChannel
        {
            get { return GetSetting("DisplaySingleChannel", "NO"); }
        }

        /// <summary>
        /// A YES/NO setting under the device object's own key.
        /// </summary>
        private bool GetSetting(string name, string defvalue)
        {
            // ToUpper makes the comparison case-insensitive, so yes or Yes count. Anything else,
            // the empty string included, reads as false.
            return clsRegistry.GetRegValueString(m_PWPOUiKernel.SystemInformation.KeyMain, "PWDO", "{D9E8F758-745C-4729-B2A4-27BB838FA48D}", name, defvalue).ToUpper() == "YES";
        }

        /// <summary>
        /// The frame hands over its kernel; the runtime, the catalogue and the FDT container are
        /// created here.
        /// </summary>
        public void Initialize(IPACTwareKernel kernel)
        {
            try
            {
                PWDebug.TraceIn();
                m_PWBO = kernel;
                m_PWPOUiKernel = kernel.UserInterface;
                // The language folder sits under the frame's system path. Until this is set,
                // GetLabel falls back to default texts.
                m_PWMainLanguage = new clsLanguage(Path.Combine(m_PWPOUiKernel.SystemInformation.Path, "Language"));
                // The async-result factory gets the kernel before any Begin method runs, and
                // Terminate tears it down.
                AsyncResultFactory.Initialize(m_PWBO);
                m_CCRuntimeFrame = RuntimeFrameFactory.CreateRuntimeFrame(m_PWPOUiKernel.SystemInformation);
                m_CCDtmCatalog = m_CCRuntimeFrame.DtmCatalog;
                // The FDT container wraps the runtime's own container and is then set back into
                // the runtime, so the runtime calls go through this wrapper.
                m_FDTContainer = new clsFDTContainer(this, m_CCRuntimeFrame.FdtContainer);
                m_CCRuntimeFrame.SetFdtContainer(m_FDTContainer);
                // This object becomes the runtime's environment, so DTM window requests and close
                // failures arrive at the IEnvironment members below.
                m_CCRuntimeFrame.SetEnvironment(this);
                m_XmlTransformer = new clsXmlTransformer(this);
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
                // The exception is reported and then passed on, so the frame sees the failed
                // start.
                throw;
            }
        }

        /// <summary>
        /// The item holds the project's DTM table. RestoreProjectNode and SaveFrameProject use it
        /// without a null check, so it must be set before they run.
        /// </summary>
        public void SetPersistentData(IPACTwarePersistentDataItem item)
        {
            m_PWPersistentData = item;
        }

        public void Terminate()
        {
            try
            {
                PWDebug.TraceIn();
                // The last-access list is saved before the container is disposed.
                clsCatalogueNodeLastAccess.SaveNodeList();
                if (m_FDTContainer != null)
                    m_FDTContainer.Dispose();
                // Cleared so a second Terminate does not dispose the container again.
                m_FDTContainer = null;
                AsyncResultFactory.Terminate();
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
                throw;
            }
        }
        #endregion

        #region Labels, behaviour, observers
        /// <summary>
        /// A label from the language's label section under prefix + id. When none is there, an
        /// untranslated value (translate) shows as given, any other label as its key.
        /// </summary>
        internal string GetLabel(string id, bool translate, string prefix)
        {
            // Trace: id "UpdateCatalogue" with no prefix and translate false gives key and default
            // "UpdateCatalogue". With translate true and prefix "P_", the key is
            // "P_UpdateCatalogue" and the default "UpdateCatalogue". A label made while the
            // language is still null keeps its default for good.
            string key = prefix + id;
            clsLabel label;
            lock (m_Labels)
            {
                if (!m_Labels.TryGetValue(key, out label))
                {
                    label = new clsLabel(key, translate ? id : key);
                    if (m_PWMainLanguage != null)
                        label.Label = m_PWMainLanguage.GetString(CSECTION_LABELS, key, label.DefaultLabel);
                    m_Labels.Add(key, label);
                }
            }
            // The cached label object is read after the lock is released.
            return label.Label;
        }

        internal string GetLabel(string id)
        {
            return GetLabel(id, false, "");
        }

        internal clsDtmBehavior GetDtmBehavior(clsCatalogueNode node)
        {
            IPACTwareCatalogueNode catnode = node;
            // A new behaviour object is built on each call from the entry's prog id and FDT device
            // type.
            return new clsDtmBehavior(catnode.ProgId, catnode.FDTDeviceType, m_PWPOUiKernel.SystemInformation);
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
            {
                // Uses the same key format as RemoveUICloseFailCallback and
                // NotifyUiFunctionFailedToClose. The indexer assignment lets a second registration
                // replace the first.
                m_UICloseFailCallbacks[systemtag + "/" + functionid] = callback;
            }
        }

        internal void RemoveUICloseFailCallback(string systemtag, string functionid)
        {
            lock (m_UICloseFailCallbacks)
            {
                // Removing a key that is not there does nothing.
                m_UICloseFailCallbacks.Remove(systemtag + "/" + functionid);
            }
        }

        /// <summary>
        /// A DTM reports that one of its UIs refused to close: the window that asked is told.
        /// </summary>
        bool IEnvironment.NotifyUiFunctionFailedToClose(string dtmsystemtag, string functionid, bool unexpectederror)
        {
            bool retval = false;
            try
            {
                PWDebug.TraceIn();
                Func<bool, bool> callback;
                lock (m_UICloseFailCallbacks)
                {
                    // The lookup runs under the lock, and the callback runs after it, so the lock
                    // is not held while the window's code runs.
                    m_UICloseFailCallbacks.TryGetValue(dtmsystemtag + "/" + functionid, out callback);
                }
                // With no callback registered, the DTM is told false. Otherwise it gets the
                // callback's answer, which is given whether the failure was unexpected.
                retval = callback != null && callback(unexpectederror);
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// A DTM opens one of its user interfaces: the node's window control hosts it and goes to
        /// the frame, which is waiting for it in the node's GetWindowControl.
        /// </summary>
        IEnvironmentWindow IEnvironment.OpenWindow(string dtmsystemtag, string functionid, bool sizeable, IEnvironmentWindowCallback callback)
        {
            ctrlFDTUserControl ctrl = null;
            try
            {
                PWDebug.TraceIn();
                // The DTM's system tag is used as the project node's id.
                clsProjectNode node = m_PWBO.Project.GetProjectNode(dtmsystemtag) as clsProjectNode;
                if (node == null)
                    throw new RuntimeFrameException(null, "No project node for DTM " + dtmsystemtag);
                Func<ctrlFDTUserControl> inv = () =>
                {
                    return new ctrlFDTUserControl(node, callback, sizeable, functionid);
                };
                // The control is built on the GUI thread through the frame's invoker, because
                // Windows Forms controls are bound to the thread that creates them.
                ctrl = (ctrlFDTUserControl)m_PWPOUiKernel.GUIThreadInvoker.Invoke(inv);
                // When the node does not take the control, the control is disposed and the DTM
                // gets an error instead of a window.
                if (!node.SetGetWindowControlUserControl(ctrl))
                {
                    ctrl.Dispose();
                    throw new RuntimeFrameException(null, "The frame did not ask for a window of " + dtmsystemtag);
                }
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
                throw;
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
            // The result goes back at once, and the action completes it later.
            AsyncResult<ReadOnlyCollection<IPACTwareCatalogueNode>> result = new AsyncResult<ReadOnlyCollection<IPACTwareCatalogueNode>>(callback, state);
            clsActionGetCatalogNodes action = new clsActionGetCatalogNodes(this, result, canceltoken, GetLabel("UpdateCatalogue"));
            // When the action cannot start, it is disposed and the result is completed at once
            // with an internal error, which the End call then receives.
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
            get
            {
                lock (m_CatalogueNodes)
                {
                    // AsReadOnly wraps the live list rather than copying it, so the view shows the
                    // entries of later refills.
                    return m_CatalogueNodes.AsReadOnly();
                }
            }
        }

        /// <summary>
        /// One catalogue entry per device type of the catalogue. An entry that existed before keeps
        /// its saved record (visibility, key/value data).
        /// </summary>
        internal ReadOnlyCollection<IPACTwareCatalogueNode> FillCatalogueEntries()
        {
            List<IPACTwareCatalogueNode> nodes = new List<IPACTwareCatalogueNode>();
            // Trace: for a device type whose id is already in the list, the old entry's saved
            // record is read back as UTF-8 and the new entry is built from it. An invalid record
            // or an unknown id gives a fresh entry. Entries whose device type left the catalogue
            // are dropped.
            foreach (IDeviceTypeInfoEntry entry in m_CCDtmCatalog.DeviceTypes)
            {
                clsCatalogueNode node = null;
                // The lookup reads the old list, which stays in place until the whole new list is
                // built.
                IPACTwareCatalogueNodeInt old = FindCatalogueNode(entry.Id) as IPACTwareCatalogueNodeInt;
                if (old != null)
                {
                    string record = old.EndGetPersistentData(old.BeginGetPersistentData(null, null));
                    using (PWDataReader reader = new PWDataReader(new MemoryStream(Encoding.UTF8.GetBytes(record)), true))
                    {
                        if (reader.IsValid())
                            node = new clsCatalogueNode(this, entry, entry.Id, reader);
                    }
                }
                nodes.Add(node ?? new clsCatalogueNode(this, entry, entry.Id));
            }
            lock (m_CatalogueNodes)
            {
                // Clear and AddRange run under the same lock as FindCatalogueNode and
                // CatalogueNodes.
                m_CatalogueNodes.Clear();
                m_CatalogueNodes.AddRange(nodes);
            }
            // The returned view belongs to the local list, not to m_CatalogueNodes.
            return nodes.AsReadOnly();
        }

        internal IPACTwareCatalogueNode FindCatalogueNode(string id)
        {
            lock (m_CatalogueNodes)
            {
                // Linear search: the first entry with the id wins, and null means none.
                foreach (IPACTwareCatalogueNode node in m_CatalogueNodes)
                    if (node.Id == id)
                        return node;
            }
            return null;
        }
        #endregion

        #region Project nodes
        /// <summary>
        /// Creates the project node of a catalogue entry under parent (none, a channel, or a device
        /// whose fitting channel is taken, or picked by the user when there are several).
        /// </summary>
        public IPACTwareProjectNode CreateProjectNode(IPACTwareCatalogueNode catnode, IPACTwareProjectNode parent)
        {
            clsProjectNode node = null;
            try
            {
                PWDebug.TraceIn();
                // device ends as the node's parent device: the given parent when it is not a
                // channel, otherwise the channel's first parent. With no parent, it stays null.
                IPACTwareProjectNode device = parent;
                // For a device parent, its channels are filtered by protocol. With one match that
                // channel is taken silently, with several the selector asks the user, and with
                // none the user gets a message.
                if (parent != null && parent.NodeTyp != PACTwareEnumProjectNodeTyp.Channel)
                {
                    List<IPACTwareProjectNode> channels = new List<IPACTwareProjectNode>();
                    foreach (IPACTwareProjectNode ch in parent.Children)
                        if (ch.NodeTyp == PACTwareEnumProjectNodeTyp.Channel && SupportsRequiredProtocol(ch, catnode))
                            channels.Add(ch);
                    if (channels.Count == 0)
                        throw new PACTwareExceptionUserMessage(modMessage.GetMessage(m_PWMainLanguage, enumMessage.AddNodeNoCommunicationChannel, catnode.Name));
                    parent = channels[0];
                    if (channels.Count > 1)
                    {
                        using (clsDTMChannelSelector selector = new clsDTMChannelSelector(this, channels.AsReadOnly()))
                        {
                            // SelectChannel returns the picked channel's DeviceName. When no
                            // channel carries that name, parent stays null and the add ends as a
                            // user cancel.
                            string id = selector.SelectChannel();
                            parent = null;
                            foreach (IPACTwareProjectNode ch in channels)
                            {
                                if (ch.DeviceName == id)
                                {
                                    parent = ch;
                                    break;
                                }
                            }
                        }
                        if (parent == null)
                            throw new PACTwareExceptionUserCancel();
                    }
                }
                else if (parent != null && parent.Parents.Count > 0)
                {
                    // For a channel parent, the device is the channel's first parent; a channel
                    // without parents leaves device as the channel itself.
                    device = parent.Parents[0];
                }

                // Set just before CreateDtm, so DTM calls made during creation can find the parent
                // device. The finally resets it even when creation fails, and with no parent it is
                // empty.
                m_CurrentCreationParent = device != null ? device.Id : "";
                try
                {
                    IDTMListItem dtmitem = m_CCRuntimeFrame.CreateDtm(((clsCatalogueNode)catnode).DeviceInfoEntry);
                    node = new clsProjectNode(catnode, parent, this, dtmitem, null);
                    // Channels are added only after the node exists, because each needs it as
                    // parent.
                    AddChannels(node, catnode);
                    // Records when this entry was last added; the list is saved in Terminate.
                    clsCatalogueNodeLastAccess.SetLastCatalogueNodeAddDate(this, catnode.DTMId, catnode.Name, DateTime.Now);
                }
                finally
                {
                    m_CurrentCreationParent = "";
                }
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
                throw;
            }
            return node;
        }

        /// <summary>
        /// True when the channel supports one of the protocols the catalogue entry requires.
        /// </summary>
        private static bool SupportsRequiredProtocol(IPACTwareProjectNode channel, IPACTwareCatalogueNode catnode)
        {
            // Protocol ids are compared case-insensitively through ToUpper. The first matching
            // pair returns true, and an empty list on either side gives false.
            foreach (PACTwareProtocol supported in channel.CatalogueObject.SupportedProtocols)
                foreach (PACTwareProtocol required in catnode.RequiredProtocols)
                    if (required.Id.ToUpper() == supported.Id.ToUpper())
                        return true;
            return false;
        }

        /// <summary>
        /// A channel node for each communication channel of the node's DTM.
        /// </summary>
        private void AddChannels(clsProjectNode node, IPACTwareCatalogueNode catnode)
        {
            // Channel names are collected first, inside the using, so the proxy wrapper is
            // released before any channel node is made.
            List<string> names = new List<string>();
            using (clsCCProxyWrapper wrapper = node.GetProxyWrapper())
            {
                IFDT12xDTMProxy proxy = wrapper.GetProxy() as IFDT12xDTMProxy;
                // Only an FDT 1.2 proxy whose DTM exposes channels yields a collection. Otherwise
                // names stays empty and the node gets no channels.
                Jigfdt.Fdt100.IDtmChannel dtmchannel = proxy != null ? proxy.FDTDTM as Jigfdt.Fdt100.IDtmChannel : null;
                Jigfdt.Fdt100.IFdtChannelCollection col = dtmchannel != null ? modFdtCall.GetChannels(node, dtmchannel) : null;
                // The collection is 1-based, so i runs from 1 to Count.
                for (int i = 1; col != null && i <= col.Count; i++)
                {
                    Jigfdt.Fdt100.IFdtChannel chobj = modFdtCall.Item(node, col, i);
                    string path = chobj != null ? modFdtCall.GetChannelPath(node, chobj) : null;
                    // Null items and null paths are skipped. Only the path's first part becomes
                    // the name: "A/B" gives "A".
                    if (path != null)
                        names.Add(path.Split('/')[0]);
                }
            }
            foreach (string name in names)
            {
                // names.Count == 1 tells each channel whether it is the only one; duplicate names
                // each get their own channel.
                clsProjectNodeChannel channel = new clsProjectNodeChannel(node, this, name, catnode.SupportedProtocols, names.Count == 1, false, null);
                ((IPACTwareProjectNodeInt)node).EndOnAddChild(((IPACTwareProjectNodeInt)node).BeginOnAddChild(channel, null, null));
            }
        }

        /// <summary>
        /// Restores a device node and its channels from its database item; the DTM gets its data
        /// set back from the project's DTM table.
        /// </summary>
        public IPACTwareProjectNode RestoreProjectNode(IPACTwarePersistentDataItem item, IPACTwareProjectNode parent)
        {
            clsProjectNode node = null;
            try
            {
                PWDebug.TraceIn();
                // The item's value holds the catalogue entry id. An entry missing from the
                // catalogue stops the restore with a user message.
                IPACTwareCatalogueNode catnode = FindCatalogueNode(item.Value as string);
                if (catnode == null)
                    throw new PACTwareExceptionUserMessage(modMessage.GetMessage(m_PWMainLanguage, enumMessage.CatalogueEntryNotFound, item.Value as string));
                string data = null;
                IPACTwarePersistentDataItem table = m_PWPersistentData.GetItem("DTMTable");
                // The data set is stored under "DTM_" plus the item name, the key SaveFrameProject
                // writes. A missing table or entry passes null to LoadDtm.
                IPACTwarePersistentDataItem dtmdata = table != null ? table.GetItem("DTM_" + item.Name) : null;
                if (dtmdata != null)
                    data = dtmdata.Value as string;
                IDTMListItem dtmitem = m_CCRuntimeFrame.LoadDtm(((clsCatalogueNode)catnode).DeviceInfoEntry, item.Name, data);
                node = new clsProjectNode(catnode, parent, this, dtmitem, item);
                List<IPACTwarePersistentDataItem> channels = new List<IPACTwarePersistentDataItem>();
                // Only child items with the value "CHANNEL" become channels.
                foreach (IPACTwarePersistentDataItem chitem in item.Items)
                    if ((chitem.Value as string) == "CHANNEL")
                        channels.Add(chitem);
                foreach (IPACTwarePersistentDataItem chitem in channels)
                {
                    // channels.Count == 1 marks the only channel, as in AddChannels.
                    clsProjectNodeChannel channel = new clsProjectNodeChannel(node, this, "", catnode.SupportedProtocols, channels.Count == 1, false, chitem);
                    ((IPACTwareProjectNodeInt)node).EndOnAddChild(((IPACTwareProjectNodeInt)node).BeginOnAddChild(channel, null, null));
                }
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
                throw;
            }
            return node;
        }

        /// <summary>
        /// Deletes a node: its windows close first; a window that refuses keeps the node.
        /// </summary>
        public bool DeleteProjectNode(IPACTwareProjectNode node)
        {
            bool retval = false;
            try
            {
                PWDebug.TraceIn();
                // Nodes that are not device nodes are disposed directly and count as deleted.
                clsProjectNode pn = node as clsProjectNode;
                if (pn == null)
                {
                    ((IDisposable)node).Dispose();
                    retval = true;
                }
                else if (!pn.PrepareDeleteNode())
                {
                    // A window refused to close: the preparation is undone, the node stays and the
                    // result is false.
                    pn.CancelDeleteNode();
                }
                else
                {
                    // Children are copied into a new list first, because disposing them may change
                    // the Children collection being iterated.
                    foreach (IPACTwareProjectNode child in new List<IPACTwareProjectNode>(node.Children))
                        ((IDisposable)child).Dispose();
                    pn.Dispose();
                    retval = true;
                }
                PWDebug.TraceOut();
            }
            catch (Exception e)
            {
                PWDebug.ShowException(e);
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Writes the DTMs' data sets of all device nodes into the project's DTM table.
        /// </summary>
        internal void SaveFrameProject()
        {
            // The table is taken from the project's data, or added when there is none yet.
            IPACTwarePersistentDataItem table = m_PWPersistentData.GetItem("DTMTable") ?? m_PWPersistentData.AddItem("DTMTable", null);
            foreach (IPACTwareProjectNode node in m_PWBO.Project.Collection)
            {
                clsProjectNode pn = node as clsProjectNode;
                // Nodes that are not device nodes, or have no DTM, are skipped.
                if (pn == null || pn.DTMListItem == null)
                    continue;
                string data = pn.DTMListItem.SaveData();
                // Each entry is keyed "DTM_" plus the node id, as RestoreProjectNode reads it. An
                // existing entry's value is overwritten on every save.
                IPACTwarePersistentDataItem entry = table.GetItem("DTM_" + node.Id) ?? table.AddItem("DTM_" + node.Id, null);
                entry.Value = data;
            }
        }
        #endregion

        #region Actions
        public IAsyncResult BeginExchangeDevice(IPACTwareProjectNode node, IPACTwareCatalogueNode catnode, AsyncCallback callback, object state)
        {
            AsyncResult<IPACTwareProjectNode> result = new AsyncResult<IPACTwareProjectNode>(callback, state);
            // Unlike the catalogue update, the result of StartAction is not checked here; the
            // action completes result itself.
            new clsActionExchangeDevice(m_PWPOUiKernel, this, node, catnode, result).StartAction();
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
            List<PACTwareMenuItem> items = new List<PACTwareMenuItem>();
            // Without FDT 3 support the menu is empty.
            if (clsPWDOFactory.FDT3Support)
                items.Add(new clsFunctionMenuItem(false, GetLabel(clsConsts.CLABEL_INSTALLFDT3DTMMENU), false, true, null, null, PACTwareEnumUserinterfaceType.Standard, CMENU_INSTALLFDT3DTM, null));
            return items.AsReadOnly();
        }

        public IAsyncResult BeginExecuteMenu(string typinfo, AsyncCallback callback, object state)
        {
            AsyncResult<string> result = new AsyncResult<string>(callback, state);
            // Both checks apply: even the right type info completes at once with an error when FDT
            // 3 support is off. Any other type info is completed at once with an internal error.
            if (typinfo == CMENU_INSTALLFDT3DTM && clsPWDOFactory.FDT3Support)
                new clsActionInstallFDT3Dtm(m_PWPOUiKernel, this, result).StartAction();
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
