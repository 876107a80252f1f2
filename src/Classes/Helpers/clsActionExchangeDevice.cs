/*
 * Replaces a project device node with a new node built from a catalogue entry, while keeping the
 * old node's tag and its bus or device address. The constructor reads everything it needs from the
 * old node up front, because the first step of the action removes that node. DoStartAction starts
 * a chain of asynchronous project calls. The remove callback moves the action to the add step, and
 * the add callback moves it to the data step; each callback sets m_State and calls StateMachine
 * again. The outcome reaches the caller through OnStateChanged, which completes the shared
 * AsyncResult with the new node, with null, or with a user-cancel exception.
 */
using System;

using PWID.Classes;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUtil5;

using Fdt.Dtm.Network;

using OEMFDTContainer.Runtime;

namespace PWDO_FDT.Classes.Helpers
{
    public class clsActionExchangeDevice : clsPWBaseAction
    {
        /// <summary>
        /// Steps of the exchange in the order StateMachine runs them. Remove starts at 1, so an
        /// unset field's default of 0 matches no step.
        /// </summary>
        enum enumAddState
        {
            Remove = 1,
            Add,
            SetData,
            Done,
        }

        enumAddState m_State;

        IPACTwareProjectNode m_Node;
        string m_NodeTag = "";
        /// <summary>
        /// Addresses read from an FDT 1.2.x DTM of the old node. They stay null if the DTM is of
        /// another kind or the read fails, and StateMachine_SetData treats null as nothing to
        /// restore.
        /// </summary>
        BusAddress[] m_NodeBusAddresses;
        /// <summary>
        /// Address of the old FDT2 DTM for the first protocol that its device parent supports and
        /// the new catalogue entry also requires. It stays null when no such protocol exists.
        /// </summary>
        AddressInfo m_AddressInfo;
        /// <summary>
        /// Direct parent of the old node, which becomes the parent of the new node. When the node
        /// has no parent this is null, and the new node is added with an empty parent id.
        /// </summary>
        IPACTwareProjectNode m_ParentNode;
        /// <summary>
        /// The device above the old node: the parent itself, or the channel's parent when the node
        /// hangs below a channel. Its catalogue object supplies the protocols for the FDT2 address
        /// lookup.
        /// </summary>
        IPACTwareProjectNode m_DeviceParentNode;

        /// <summary>
        /// Set by the add callback and null until then. This is also the value that the Done state
        /// hands to m_Result.
        /// </summary>
        private IPACTwareProjectNode m_NewProjectNode;

        IPACTwareCatalogueNode m_CatalogNode;

        private clsPWDO m_PWDO;
        private AsyncResult<IPACTwareProjectNode> m_Result;



        /// <summary>
        ///  Constructor 
        /// </summary> 
        public clsActionExchangeDevice(IPACTwareUIKernel uikernel, clsPWDO pwdo, IPACTwareProjectNode node, IPACTwareCatalogueNode catnode, AsyncResult<IPACTwareProjectNode> result)
            : base(uikernel)
        {
            m_Node = node;
            m_Result = result;
            m_CatalogNode = catnode;

            // Only the first parent is used. A node without parents leaves both parent fields
            // null, which also skips the FDT2 address lookup.
            if (m_Node.Parents.Count > 0)
            {
                m_ParentNode = m_Node.Parents[0];
                if (m_ParentNode.NodeTyp == PACTwareEnumProjectNodeTyp.Channel)
                {
                    m_DeviceParentNode = m_ParentNode.Parents[0];
                }
                else
                {
                    m_DeviceParentNode = m_ParentNode;
                }
            }

            // The old node's DTM is opened here because the state machine removes the node first,
            // and this is the only place the old DTM is read.
            using (var dtm = ((clsProjectNode)node).DTMListItem.OpenDTM())
            {
                if (dtm is IFDT12xDTMProxy)
                {

                    var fdt12xdtm = dtm as IFDT12xDTMProxy;
                    try
                    {
                        // A failing read is swallowed and leaves the addresses null, so the
                        // exchange still goes ahead without an FDT 1.2.x address to restore.
                        m_NodeBusAddresses = fdt12xdtm.BusAddress;
                    }
                    catch { }

                }
                else if (dtm is IFDT2DTMProxy && m_DeviceParentNode != null)
                {
                    var fdt2dtm = dtm as IFDT2DTMProxy;

                    var supportedProtocols = m_DeviceParentNode.CatalogueObject.SupportedProtocols;
                    var reqProtocols = m_CatalogNode.RequiredProtocols;

                    //Is there a protocol conflict?
                    if (supportedProtocols != null && supportedProtocols.Count > 0 && reqProtocols != null && reqProtocols.Count > 0)
                    {
                        // Finds the first match in the parent's order. With parent protocols [A,
                        // B] and required [B, A], A is found on the first outer pass and both
                        // loops stop.
                        PACTwareProtocol supportedProtocol = null;
                        foreach (PACTwareProtocol parentProtocol in supportedProtocols)
                        {
                            foreach (PACTwareProtocol protocol in reqProtocols)
                            {
                                if (parentProtocol.Id == protocol.Id)
                                {
                                    supportedProtocol = parentProtocol;
                                    break;
                                }
                            }
                            if (supportedProtocol != null)
                            {
                                break;
                            }
                        }

                        if (supportedProtocol != null)
                        {
                            // The protocol id string is parsed as a Guid. The returned info keeps
                            // its own ProtocolId, which StateMachine_SetData passes back when it
                            // sets the address.
                            m_AddressInfo = fdt2dtm.GetAddressInfo(new Guid(supportedProtocol.Id));
                        }
                    }
                }
            }

            //save tagname
            m_NodeTag = node.Tagname;
            m_PWDO = pwdo;
        }


        /// <summary>
        ///  Clean up action
        /// </summary> 
        protected override bool Dispose(bool disposing)
        {
            // Drops the node, address and result references held since construction before base
            // cleanup runs.
            m_Node = null;
            m_NewProjectNode = null;
            m_CatalogNode = null;
            m_ParentNode = null;
            m_DeviceParentNode = null;
            m_NodeBusAddresses = null;
            m_AddressInfo = null;
            m_Result = null;

            return base.Dispose(disposing);
        }


        /// <summary>
        ///  Trigger start of action
        /// </summary> 
        protected override void DoStartAction()
        {

            m_State = enumAddState.Remove;
            StateMachine();
        }


        /// <summary>
        ///  Process state changes: Finalize the asynchronous start action call
        /// </summary> 
        protected override void OnStateChanged(enumPWActionState state)
        {
            // Base handling runs first. The switch then completes m_Result for each terminal
            // state, and any other state leaves it pending.
            base.OnStateChanged(state);

            switch (state)
            {
                case enumPWActionState.Canceled:
                    // A cancel is reported as a user-cancel exception and an error as null, so the
                    // caller can tell the two apart.
                    m_Result.SetAsCompleted(new PWID.Exceptions.PACTwareExceptionUserCancel());
                    break;

                case enumPWActionState.Error:
                    m_Result.SetAsCompleted(null);
                    break;

                case enumPWActionState.Done:
                    m_Result.SetAsCompleted(m_NewProjectNode);
                    break;
            }
        }

        /// <summary>
        /// Null until the add step has succeeded.
        /// </summary>
        public IPACTwareProjectNode NewDevice
        {
            get { return m_NewProjectNode; }
        }


        /// <summary>
        /// StateMachine
        /// </summary>
        private void StateMachine()
        {
            try
            {
                PWDebug.TraceIn();

                try
                {
                    // Remove and Add only start an asynchronous call, and its callback sets the
                    // next m_State. SetData runs to its end at once.
                    switch (m_State)
                    {
                        case enumAddState.Remove:
                            {
                                // A null IAsyncResult means the removal could not be started, so
                                // no callback will follow and the action fails here.
                                if (UIKernel.PACTwareKernel.Project.BeginRemoveProjectNode(clsGuid.GetGuid(), m_Node.Id, Project_RemoveProjectNodeCallback, null) == null)
                                {
                                    SetErrorText("Start IPACTwareProject.RemoveNode failed");
                                    SetState(enumPWActionState.Error);
                                }
                            }
                            break;

                        case enumAddState.Add:
                            // Stays empty when the old node had no parent, and is passed that way
                            // as the parent id.
                            String parentId = "";

                            try
                            {
                                if (m_ParentNode != null)
                                {
                                    parentId = m_ParentNode.Id;

                                    // While the node is added under a parent, every window and
                                    // message box check is answered with Cancel, which suppresses
                                    // dialogs during the add. The add callback removes these
                                    // handlers again.
                                    UIKernel.ShowModalWindowValidEvent += UIKernel_ShowWindowValidEvent;
                                    UIKernel.ShowWindowValidEvent += UIKernel_ShowWindowValidEvent;
                                    UIKernel.ShowMessageBoxValidEvent += UIKernel_ShowMessageBoxValidEvent;
                                }

                                if (UIKernel.PACTwareKernel.Project.BeginAddProjectNodeFromCatalogue(clsGuid.GetGuid(), parentId, m_CatalogNode.Id, false, Project_AddProjectNodeCallback, null) == null)
                                {
                                    // When the call did not start, the callback never runs, so the
                                    // handlers are removed here instead.
                                    UIKernel.ShowModalWindowValidEvent -= UIKernel_ShowWindowValidEvent;
                                    UIKernel.ShowWindowValidEvent -= UIKernel_ShowWindowValidEvent;
                                    UIKernel.ShowMessageBoxValidEvent -= UIKernel_ShowMessageBoxValidEvent;
                                    SetErrorText("Start IPACTwareProject.AddNode failed");
                                    SetState(enumPWActionState.Error);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Handlers are removed before the exception reaches the outer
                                // catch, which turns it into the Error state.
                                UIKernel.ShowModalWindowValidEvent -= UIKernel_ShowWindowValidEvent;
                                UIKernel.ShowWindowValidEvent -= UIKernel_ShowWindowValidEvent;
                                UIKernel.ShowMessageBoxValidEvent -= UIKernel_ShowMessageBoxValidEvent;

                                throw ex;
                            }

                            break;


                        case enumAddState.SetData:
                            StateMachine_SetData();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception raised by a step ends the action as Error, with the
                    // exception's message in the error text.
                    SetErrorText("StateMachine failure: " + ex.Message);
                    SetState(enumPWActionState.Error);
                }

                PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                // Reached only when the error handling itself throws. The exception is shown and
                // not rethrown.
                PWDebug.ShowException(ex);
            }
        }

        private void StateMachine_SetData()
        {
            // Starts true when no FDT 1.2.x address was captured, so success only depends on
            // restoring a captured address. For example, an FDT2 old node leaves ok true even with
            // no address info.
            bool ok = (m_NodeBusAddresses == null || m_NodeBusAddresses.Length == 0);

            //restore tagname
            //---------------------
            IAsyncResult result = null;
            // The Begin/End pair is used synchronously. A failing tag restore is only logged and
            // does not fail the action.
            result = m_NewProjectNode.BeginSetTagname(clsGuid.GetGuid(), m_NodeTag, null, null);
            if (result != null)
            {
                try
                {
                    m_NewProjectNode.EndSetTagname(result);
                }
                catch (Exception ex)
                {
                    PWDebug.ShowData(m_NewProjectNode, enumPWDebugLevel.Error, "IPACTwareProjectNode.SetTagname failed: " + ex.Message);
                }
            }


            //restore FDT12x address
            //---------------------
            if (m_NodeBusAddresses != null)
            {
                // The new node's DTM is opened separately for each kind of address.
                using (var dtm = ((clsProjectNode)m_NewProjectNode).DTMListItem.OpenDTM())
                {
                    if (dtm is IFDT12xDTMProxy)
                    {
                        var fdt12xdtm = dtm as IFDT12xDTMProxy;

                        try
                        {
                            // Only the first captured bus address is written. ok becomes true once
                            // the new DTM is FDT 1.2.x, even if this call throws.
                            fdt12xdtm.SetBusAddress(false, m_NodeBusAddresses[0]);
                        }
                        catch { }

                        ok = true;
                    }
                }
            }


            //restore FDT2 address
            //---------------------
            if (m_AddressInfo != null && m_AddressInfo.DeviceAddresses != null && m_AddressInfo.DeviceAddresses.Count > 0)
            {
                using (var dtm = ((clsProjectNode)m_NewProjectNode).DTMListItem.OpenDTM())
                {
                    if (dtm is IFDT2DTMProxy)
                    {
                        var fdt2dtm = dtm as IFDT2DTMProxy;

                        try
                        {
                            // Only the first device address of the chosen protocol is restored.
                            fdt2dtm.SetDeviceAddress(m_AddressInfo.ProtocolId, m_AddressInfo.DeviceAddresses[0]);
                        }
                        catch { }

                        // As in the FDT 1.2.x branch, the kind of the new DTM decides success, not
                        // the outcome of the set call.
                        ok = true;
                    }
                }

            }


            // ok stays false when an FDT 1.2.x address was captured but neither DTM branch ran.
            // For example, the new DTM is FDT2 and no FDT2 address info was found.
            if (!ok)
            {
                SetErrorText("Error settig device address");
                SetState(enumPWActionState.Error);
                return;
            }


            // Through OnStateChanged, Done completes m_Result with m_NewProjectNode.
            SetState(enumPWActionState.Done);
        }

        private void UIKernel_ShowMessageBoxValidEvent(object sender, PWID.EventArgs.PACTwareEventShowMessageBoxValidArgs e)
        {
            // Cancels every message box the kernel asks about while this handler is subscribed,
            // which is during the add step.
            e.Cancel = true;
        }

        private void UIKernel_ShowWindowValidEvent(object sender, PWID.EventArgs.PACTwareEventShowWindowValidArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Runs when the removal finishes. EndRemoveProjectNode returns true on success, and any
        /// exception it throws is kept to choose between Canceled and Error.
        /// </summary>
        private void Project_RemoveProjectNodeCallback(IAsyncResult result)
        {
            bool ok = false;
            Exception exception = null;
            try
            {
                ok = UIKernel.PACTwareKernel.Project.EndRemoveProjectNode(result);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (ok)
            {
                m_State = enumAddState.Add;
                StateMachine();
            }
            else
            {
                if (exception == null)
                {
                    SetErrorText("IPACTwareProject.RemoveNode failed");
                    SetState(enumPWActionState.Error);
                }
                else
                {
                    // A user-cancel exception ends the action as Canceled rather than Error.
                    if (exception is PWID.Exceptions.PACTwareExceptionUserCancel)
                    {
                        SetErrorText("User cancel");
                        SetState(enumPWActionState.Canceled);
                    }
                    else
                    {
                        SetErrorText("IPACTwareProject.RemoveNode failed (" + exception.Message + ")");
                        SetState(enumPWActionState.Error);
                    }
                }
            }
        }

        private void Project_AddProjectNodeCallback(IAsyncResult result)
        {
            String nodeId = "";
            Exception exception = null;

            // Handlers are removed first, whatever the result. Removing a handler that was never
            // added, as when there is no parent, does nothing.
            UIKernel.ShowModalWindowValidEvent -= UIKernel_ShowWindowValidEvent;
            UIKernel.ShowWindowValidEvent -= UIKernel_ShowWindowValidEvent;
            UIKernel.ShowMessageBoxValidEvent -= UIKernel_ShowMessageBoxValidEvent;

            try
            {
                // An empty id, whether returned or left in place after an exception, means the add
                // failed.
                nodeId = UIKernel.PACTwareKernel.Project.EndAddProjectNodeFromCatalogue(result);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (nodeId != "")
            {
                // The id is resolved to the node object. A null lookup fails the action even
                // though the add returned an id.
                m_NewProjectNode = UIKernel.PACTwareKernel.Project.GetProjectNode(nodeId);
                if (m_NewProjectNode == null)
                {
                    SetErrorText("IPACTwareProject.AddNode failed");
                    SetState(enumPWActionState.Error);
                    return;
                }
                else
                {
                    m_State = enumAddState.SetData;
                    StateMachine();
                }
            }
            else
            {
                if (exception == null)
                {
                    SetErrorText("IPACTwareProject.AddNode failed");
                    SetState(enumPWActionState.Error);
                }
                else
                {
                    if (exception is PWID.Exceptions.PACTwareExceptionUserCancel)
                    {
                        SetErrorText("User cancel");
                        SetState(enumPWActionState.Canceled);
                    }
                    else
                    {
                        SetErrorText("IPACTwareProject.AddNode failed (" + exception.Message + ")");
                        SetState(enumPWActionState.Error);
                    }
                }
            }
        }




    }


}
