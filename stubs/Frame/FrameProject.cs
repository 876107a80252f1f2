// Stand-in for the frame application (host program): the project tree of project nodes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Exceptions;
using PWID.Interfaces;
using PWID.Intern.Interfaces;
using PWUtil5;

namespace FrameStandIn
{
    public sealed class FrameProject : IPACTwareProject
    {
        private readonly FrameKernel m_Kernel;
        private readonly List<IPACTwareProjectNode> m_Nodes = new List<IPACTwareProjectNode>();

        internal FrameProject(FrameKernel kernel)
        {
            m_Kernel = kernel;
        }

        public ReadOnlyCollection<IPACTwareProjectNode> Collection
        {
            get { lock (m_Nodes) return m_Nodes.ToList().AsReadOnly(); }
        }

        public IPACTwareProjectNode GetProjectNode(string id)
        {
            lock (m_Nodes) return m_Nodes.FirstOrDefault(n => n.Id == id);
        }

        private IPACTwareProjectNode Get(string id)
        {
            return GetProjectNode(id) ?? throw new PACTwareException("Unknown project node " + id);
        }

        // The node and its children (channels and the devices under them) join the project.
        internal void AddTree(IPACTwareProjectNode node)
        {
            lock (m_Nodes)
                if (!m_Nodes.Contains(node)) m_Nodes.Add(node);
            foreach (IPACTwareProjectNode child in node.Children) AddTree(child);
        }

        public IAsyncResult BeginAddProjectNodeFromCatalogue(string invokeid, string parentid, string catalogueid, bool verbose, AsyncCallback callback, object state)
        {
            return m_Kernel.Run(() =>
            {
                IPACTwareDeviceInt device = m_Kernel.DeviceObject;
                IPACTwareCatalogueNode catnode = device.CatalogueNodes.FirstOrDefault(c => c.Id == catalogueid)
                    ?? throw new PACTwareException("Unknown catalogue entry " + catalogueid);
                IPACTwareProjectNode parent = string.IsNullOrEmpty(parentid) ? null : Get(parentid);
                try
                {
                    if (parent is IPACTwareProjectNodeInt pint && !pint.EndAddChildValid(pint.BeginAddChildValid(catnode, null, null)))
                        throw new PACTwareExceptionUserMessage(catnode.Name + " can not be added to " + parent.Caption);
                    IPACTwareProjectNode node = device.CreateProjectNode(catnode, parent);
                    // The device object may have put the node under a channel of the given parent.
                    IPACTwareProjectNode realparent = node.Parents.Count > 0 ? node.Parents[0] : null;
                    if (realparent is IPACTwareProjectNodeInt rint)
                        rint.EndOnAddChild(rint.BeginOnAddChild(node, null, null));
                    AddTree(node);
                    return node.Id;
                }
                catch (PACTwareExceptionUserMessage ex) when (verbose)
                {
                    AsyncActionHelper.ShowMessageBox(m_Kernel, null, ex.Message, "Project", PACTwareEnumMessageTypes.PACTware_MB_OK_Information);
                    throw;
                }
            }, callback, state);
        }

        public string EndAddProjectNodeFromCatalogue(IAsyncResult asyncResult) => m_Kernel.End<string>(asyncResult);

        public IAsyncResult BeginRemoveProjectNode(string invokeid, string nodeid, AsyncCallback callback, object state)
        {
            return m_Kernel.Run(() =>
            {
                IPACTwareProjectNode node = Get(nodeid);
                IPACTwareProjectNode parent = node.Parents.Count > 0 ? node.Parents[0] : null;
                if (parent is IPACTwareProjectNodeInt pint && !pint.EndRemoveChildValid(pint.BeginRemoveChildValid(node, null, null)))
                    return false;
                return Remove(node);
            }, callback, state);
        }

        public bool EndRemoveProjectNode(IAsyncResult asyncResult) => m_Kernel.End<bool>(asyncResult);

        // Devices below the node go first; a node whose device object refuses stays (and so do its parents).
        internal bool Remove(IPACTwareProjectNode node)
        {
            lock (m_Nodes)
                if (!m_Nodes.Contains(node)) return true;
            foreach (IPACTwareProjectNode child in node.Children.ToList())
            {
                if (child.NodeTyp == PACTwareEnumProjectNodeTyp.Channel)
                {
                    foreach (IPACTwareProjectNode sub in child.Children.ToList())
                        if (!Remove(sub)) return false;
                }
                else if (!Remove(child)) return false;
            }
            List<IPACTwareProjectNode> channels = node.Children.ToList();
            IPACTwareDeviceInt device = (node as IPACTwareProjectNodeInt)?.DeviceObject ?? m_Kernel.DeviceObject;
            if (!device.DeleteProjectNode(node)) return false;
            lock (m_Nodes)
            {
                m_Nodes.Remove(node);
                foreach (IPACTwareProjectNode ch in channels) m_Nodes.Remove(ch);
            }
            return true;
        }

        // Parents connect first, as a frame would.
        public IAsyncResult BeginConnectNode(string invokeid, string nodeid, bool withchildren, bool verbose, AsyncCallback callback, object state)
        {
            return m_Kernel.Run(() =>
            {
                IPACTwareProjectNode node = Get(nodeid);
                var chain = new List<IPACTwareProjectNode>();
                for (IPACTwareProjectNode n = node; n != null; n = n.Parents.Count > 0 ? n.Parents[0] : null)
                    chain.Insert(0, n);
                foreach (IPACTwareProjectNode n in chain) Connect(n, verbose);
                if (withchildren) ConnectChildren(node, verbose);
                return true;
            }, callback, state);
        }

        private static void Connect(IPACTwareProjectNode node, bool verbose)
        {
            if (node.OnlineState != PACTwareEnumNodeOnlineState.Offline || !(node is IPACTwareProjectNodeInt pint)) return;
            pint.EndConnect(pint.BeginConnect(clsGuid.GetGuid(), verbose, null, null));
        }

        private static void ConnectChildren(IPACTwareProjectNode node, bool verbose)
        {
            foreach (IPACTwareProjectNode child in node.Children)
            {
                Connect(child, verbose);
                ConnectChildren(child, verbose);
            }
        }

        public bool EndConnectNode(IAsyncResult asyncResult) => m_Kernel.End<bool>(asyncResult);

        // Children disconnect first.
        public IAsyncResult BeginDisconnectNode(string invokeid, string nodeid, bool force, AsyncCallback callback, object state)
        {
            return m_Kernel.Run(() =>
            {
                Disconnect(Get(nodeid), force);
                return true;
            }, callback, state);
        }

        private static void Disconnect(IPACTwareProjectNode node, bool force)
        {
            foreach (IPACTwareProjectNode child in node.Children) Disconnect(child, force);
            if (node.OnlineState == PACTwareEnumNodeOnlineState.Offline || !(node is IPACTwareProjectNodeInt pint)) return;
            pint.EndDisconnect(pint.BeginDisconnect(clsGuid.GetGuid(), force, false, null, null));
        }

        public IAsyncResult BeginTriggerProjectChange(string invokeid, AsyncCallback callback, object state) => m_Kernel.Done(true, callback, state);
    }
}
