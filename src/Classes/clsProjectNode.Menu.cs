/*
 * Builds a project node's context menus from the function and report trees that its DTM proxy
 * describes, and answers the asynchronous requests for a menu, the DTM object and stored
 * persistent data. A menu request goes from BeginGetMenu to ActionGetMenu on a worker, which picks
 * GetMenuDevice, GetMenuDeviceAdditional or GetMenuPrint by menu type. Those builders open a
 * short-lived proxy wrapper and fill a flat list through AddStdMenuEntries, AddMenu and AddReport,
 * and each entry asks GetFunctionStatusChecked for its checked state. The list is flat: nesting is
 * expressed only through each entry's Parent reference, and parents are added before their
 * children. Each Action method completes its AsyncResult, which the matching End method then
 * reads, and the object-pointer and persistent-data actions raise their node event before
 * completing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PWID.Classes;
using PWID.Interfaces;
using PWID.Enumerations;
using PWUtil5;
using OEMFDTContainer.Runtime;
using PWID.Intern.Interfaces;
using PWDO_FDT.Interfaces;
using Jigfdt.Fdt100;
using RuntimeFrame.Interfaces;
using RuntimeFrame.Interfaces.Fdt3;
using PWID.Intern;
using PWDO_FDT.Classes.Helpers;
using System.IO.Ports;
using OEMFDTContainer.Proxy;
using System.Windows.Forms;
using PWID.EventArgs;

namespace PWDO_FDT.Classes
{
    public partial class clsProjectNode : clsPWBase, IPACTwareProjectNode2, IPACTwareProjectNodeDiagnosis2,IPACTwareProjectNodeInt, IPACTwareProjectNodeDiagnosisInt, IPACTwareControlInformation1, IPACTwareNodePersistentData, IPropertySupport
    {
        /// <summary>
        /// Get's the status of a function from the given action value
        /// </summary>
        /// <param name="dtmproxy">DTM Interface</param>
        /// <param name="functionid">Action value</param>
        /// <returns>Status</returns>
        private bool GetFunctionStatusChecked(IFDT12xDTMProxy dtmproxy, int functionid)
        {
            // False is the answer both when no FDT 1.2 proxy is given and when the query throws.
            // Callers pass an `as` cast, which is null for other proxy kinds, and an exception is
            // only logged at Error level, so menu building carries on with an unchecked entry.
            bool bStatus = false;
            if (dtmproxy != null)
            {
                try
                {
                    bStatus = dtmproxy.GetFunctionStatusChecked(functionid);
                }
                catch (Exception exc)
                {
                    PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "Exception in call IFDT12xDTMProxy.GetFunctionStatusChecked.\nError: " + exc.Message);
                }
            }
            return bStatus;
        }

        /// <summary>
        /// Recursively turns one function item into menu entries appended to list, in pre-order.
        /// The tree is flattened: hierarchy survives only through the parent argument handed to
        /// each new entry. Group, command and UI function items each get their own branch, and any
        /// other item type falls through to the generic branch at the end.
        /// </summary>
        private void AddMenu(List<PACTwareMenuItem> list, PACTwareMenuItem parent , Fdt.Dtm.Functions.FunctionItem item, IFDT12xDTMProxy dtmproxy)
        {
            bool bAddItem = false;
            bool bStatus = false;

            // Returning here drops the whole subtree of a hidden group, because a group's children
            // are only visited inside the group branch below.
            if (item.Hidden == true)
                return;
            // The group's own entry is appended before its children. The parameter parent is then
            // reassigned so the recursion attaches the children to this entry. Since parent is a
            // local parameter, siblings in the caller's loop still get the caller's parent.
            if (item is Fdt.Dtm.Functions.FunctionGroup)
            {
                Fdt.Dtm.Functions.FunctionGroup func = item as Fdt.Dtm.Functions.FunctionGroup;
                string label = func.Label;
                PACTwareEnumUserinterfaceType uitype = PACTwareEnumUserinterfaceType.Standard;
                // With an application id, the label is looked up in the localized label table
                // under "fdt" followed by the id's string form, instead of using the driver's own
                // label, and the UI type is derived from the id as well.
                if (func.ApplicationId.HasValue == true)
                {
                    label = m_PWDOInt.GetLabel("fdt" + func.ApplicationId.ToString(), false, "");
                    uitype = clsFdtHelpers.GetUserInterfaceType(func.ApplicationId);
                }
                // A group entry carries no checked state, no info string and no function id, so it
                // serves only as a container for the entries that follow it.
                parent = new clsFunctionMenuItem(false, label, false, item.Enabled, null, parent, uitype, null, null);
                list.Add(parent);
                foreach (Fdt.Dtm.Functions.FunctionItem itm in func.FunctionItems)
                {
                    AddMenu(list, parent, itm, dtmproxy);
                }
                bAddItem = true;
            }
            else if (item is Fdt.Dtm.Functions.CommandFunction)
            {
                // If the command has an application id, its entry has no info string but keeps the
                // function id. Otherwise the info string encodes the id, so function id 7 gives
                // "FUNCTIONID=7". The status is queried in either case.
                Fdt.Dtm.Functions.CommandFunction command = item as Fdt.Dtm.Functions.CommandFunction;
                bStatus = GetFunctionStatusChecked(dtmproxy, command.FunctionId);
                if (command.ApplicationId.HasValue == true)
                {
                    list.Add(new clsFunctionMenuItem(false, m_PWDOInt.GetLabel("fdt" + command.ApplicationId.ToString(), false, ""), bStatus, item.Enabled, null, parent, clsFdtHelpers.GetUserInterfaceType(command.ApplicationId), null, command.FunctionId));
                }
                else
                {
                    list.Add(new clsFunctionMenuItem(false, command.Label, bStatus, item.Enabled, null, parent, PACTwareEnumUserinterfaceType.Standard, "FUNCTIONID=" + command.FunctionId.ToString(), command.FunctionId));
                }
                bAddItem = true;
            }
            else if (item is Fdt.Dtm.Functions.UiFunction)
            {
                // The same as the command branch, except that the first constructor argument is
                // true instead of false.
                Fdt.Dtm.Functions.UiFunction uiitem = item as Fdt.Dtm.Functions.UiFunction;
                bStatus = GetFunctionStatusChecked(dtmproxy, uiitem.FunctionId);
                if (uiitem.ApplicationId.HasValue == true)
                {
                    list.Add(new clsFunctionMenuItem(true, m_PWDOInt.GetLabel("fdt" + uiitem.ApplicationId.ToString(), false, ""), bStatus, item.Enabled, null, parent, clsFdtHelpers.GetUserInterfaceType(uiitem.ApplicationId), null, uiitem.FunctionId));
                }
                else
                {
                    list.Add(new clsFunctionMenuItem(true, uiitem.Label, bStatus, item.Enabled, null, parent, PACTwareEnumUserinterfaceType.Standard, "FUNCTIONID=" + uiitem.FunctionId.ToString(), uiitem.FunctionId));
                }
                bAddItem = true;
            }

            // Reached for any item that is not a group, command or UI function. The whole item is
            // serialized into the info string. Only an ExecutableFunction supplies a status and
            // function id, and every other type gets an unchecked entry with a null id.
            if (bAddItem == false)
            {
                string datastr = clsFdtHelpers.Serialize(item);
                int? functionid = null;
                Fdt.Dtm.Functions.ExecutableFunction func = item as Fdt.Dtm.Functions.ExecutableFunction;
                if (func != null)
                {
                    bStatus = GetFunctionStatusChecked(dtmproxy, func.FunctionId);
                    functionid = func.FunctionId;
                }
                else
                    bStatus = false;
                list.Add(new clsFunctionMenuItem(false, item.Label, bStatus, item.Enabled, null, parent, PACTwareEnumUserinterfaceType.Standard, datastr, functionid));
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the proxy is missing, when reading
        /// DTMFunctions throws, or when there are no function items. Otherwise it returns entries
        /// for the requested application ids in request order, with no "not available" placeholders
        /// because false is passed.
        /// </summary>
        internal List<PACTwareMenuItem> GetFunctionList(List<Fdt.ApplicationId> appidlist)
        {
            List<PACTwareMenuItem> functionlist = null;
            // The using block disposes the wrapper once the list is built, so the proxy is only
            // touched inside it.
            using (clsCCProxyWrapper proxywrapper = GetProxyWrapper())
            {
                IDTMProxy dtmproxy = proxywrapper.GetProxy();
                if (dtmproxy != null)
                {
                    Fdt.Dtm.Functions.FunctionInfo functioninfo = null;
                    try
                    {
                        functioninfo = dtmproxy.DTMFunctions;
                    }
                    catch (Exception exc)
                    {
                        PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + exc.Message);
                    }
                    if ((functioninfo != null)&&(functioninfo.FunctionItems != null))
                    {
                        functionlist = new List<PACTwareMenuItem>();
                        AddStdMenuEntries(functionlist, appidlist, functioninfo, dtmproxy as IFDT12xDTMProxy, false);
                    }
                }
            }
            return functionlist;
        }
        /// <summary>
        /// Adds entries for each requested application id by scanning the top-level function items
        /// only. The first visible command or UI function whose id matches becomes that id's single
        /// entry and ends the scan. Matching groups met before it are expanded through AddMenu
        /// straight into items, so they come before that entry. The info string here is the bare
        /// id, for example "7", and not "FUNCTIONID=7".
        /// </summary>
        private void AddStdMenuEntries(List<PACTwareMenuItem> items, List<Fdt.ApplicationId> appidlist, Fdt.Dtm.Functions.FunctionInfo funcs, IFDT12xDTMProxy dtmproxy, bool addnotavailablemenu)
        {
            foreach (Fdt.ApplicationId appid in appidlist)
            {
                PACTwareMenuItem item = null;
                bool bNotAvailable = addnotavailablemenu;
                bool bStatus = false;
                foreach (Fdt.Dtm.Functions.FunctionItem itm in funcs.FunctionItems)
                {
                    // Hidden top-level items are never matched, so a hidden command cannot stand
                    // for its application id.
                    if (itm.Hidden == true)
                        continue;

                    Fdt.Dtm.Functions.CommandFunction command = itm as Fdt.Dtm.Functions.CommandFunction;
                    if (command != null)
                    {
                        // A command whose application id is missing or different is skipped. The
                        // continue also means a command item is never tested as a UI function or
                        // group.
                        if (command.ApplicationId != appid)
                            continue;
                        bStatus = GetFunctionStatusChecked(dtmproxy, command.FunctionId);
                        item = new clsFunctionMenuItem(false, m_PWDOInt.GetLabel("fdt" + appid.ToString(), false, ""), bStatus, itm.Enabled, null, null, clsFdtHelpers.GetUserInterfaceType(appid), command.FunctionId.ToString(), command.FunctionId);
                        break;
                    }
                    Fdt.Dtm.Functions.UiFunction uiitem = itm as Fdt.Dtm.Functions.UiFunction;
                    if (uiitem != null)
                    {
                        if (uiitem.ApplicationId != appid)
                            continue;
                        bStatus = GetFunctionStatusChecked(dtmproxy, uiitem.FunctionId);
                        item = new clsFunctionMenuItem(true, m_PWDOInt.GetLabel("fdt" + appid.ToString(), false, ""), bStatus, itm.Enabled, null, null, clsFdtHelpers.GetUserInterfaceType(appid), uiitem.FunctionId.ToString(), uiitem.FunctionId);
                        break;
                    }
                    Fdt.Dtm.Functions.FunctionGroup group = itm as Fdt.Dtm.Functions.FunctionGroup;
                    // Every matching group is expanded, and the scan goes on afterwards, so
                    // several groups and one command or UI entry can all end up under the same id.
                    if (group != null)
                    {
                        if (group.ApplicationId == appid)
                        {
                            AddMenu(items, null, itm, dtmproxy);
                            bNotAvailable = false;
                        }
                    }
                }
                // A placeholder appears only when the caller asked for one and neither a command,
                // a UI function nor a group matched. It is unchecked, disabled, has an empty info
                // string and no function id, and is labelled from the id.
                if ((item == null) && (bNotAvailable == true))
                {
                    item = new clsFunctionMenuItem(false, m_PWDOInt.GetLabel("fdt" + appid.ToString(), false, ""), false, false, null, null, PACTwareEnumUserinterfaceType.Standard, "" , null);
                }
                if (item != null)
                {
                    items.Add(item);
                }
            }
        }
        /// <summary>
        /// Builds the device menu in three sections: parameters, then identification, diagnosis and
        /// maintenance, then channels. If loading failed, the list stays empty. If there is no
        /// proxy, every section is left out, the channel section included. If only the function
        /// info cannot be read, the channel section is still built.
        /// </summary>
        private List<PACTwareMenuItem> GetMenuDevice()
        {
            List<PACTwareMenuItem> colitems = new List<PACTwareMenuItem>();

            if (m_LoadException != null)
                return colitems;

            using (clsCCProxyWrapper proxywrapper = GetProxyWrapper())
            {
                IDTMProxy dtmproxy = proxywrapper.GetProxy();
                if (dtmproxy != null)
                {
                    Fdt.Dtm.Functions.FunctionInfo functioninfo = null;
                    try
                    {
                        functioninfo = dtmproxy.DTMFunctions;
                    }
                    catch (Exception exc)
                    {
                        PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.DTMFunctions Error: " + exc.Message);
                    }
                    if ((functioninfo != null)&&(functioninfo.FunctionItems != null))
                    {
                        List<Fdt.ApplicationId> paralist = null;
                        List<PACTwareMenuItem> entries = null;

                        paralist = new List<Fdt.ApplicationId>();
                        // The parameter section collects communication parameters, tag data and
                        // factory. Placeholders are off here, so ids the driver does not offer are
                        // simply missing from entries.
                        paralist.Add(OEMFDTContainer.Proxy.Provider.CommParam);
                        paralist.Add(OEMFDTContainer.Proxy.Provider.TagData);
                        paralist.Add(Fdt.ApplicationId.Factory);
                        entries = new List<PACTwareMenuItem>();
                        AddStdMenuEntries(entries, paralist, functioninfo, dtmproxy as IFDT12xDTMProxy, false);
                        // Exactly one entry is replaced by a single "pwParameter" entry that
                        // copies its checked, enabled, icon, UI type, info string and function id,
                        // with the first argument forced to true. The cast holds because
                        // AddStdMenuEntries and AddMenu only add clsFunctionMenuItem objects.
                        if (entries.Count == 1)
                            colitems.Add(new clsFunctionMenuItem(true, m_PWDOInt.GetLabel("pwParameter", false, ""), entries[0].Checked, entries[0].Enabled, entries[0].Icon, null, entries[0].UiTyp, entries[0].UiTypInfo, ((clsFunctionMenuItem) entries[0]).FunctionId  ));
                        else if (entries.Count > 1)
                        {
                            // With two or more entries, a cascading "pwParameter" parent is added
                            // first. Only top-level entries (Parent null) are moved under it, and
                            // entries inside an expanded group keep their group as parent. For
                            // example, one communication and one tag-data command yield three
                            // items: the parent and two children.
                            clsFunctionMenuItem parametermenu = new clsFunctionMenuItem(true, m_PWDOInt.GetLabel("pwParameter", false, ""), false, true, null, null, PACTwareEnumUserinterfaceType.Cascading, null, null);
                            colitems.Add(parametermenu);
                            foreach (PACTwareMenuItem item in entries)
                            {
                                if (item.Parent == null)
                                    item.Parent = parametermenu;
                                colitems.Add(item);
                            }
                        }
                        else
                            colitems.Add(new clsFunctionMenuItem(false, m_PWDOInt.GetLabel("pwParameter", false, ""), false, false, null, null, PACTwareEnumUserinterfaceType.Cascading, null, null));

                        paralist = new List<Fdt.ApplicationId>();
                        paralist.Add(OEMFDTContainer.Proxy.Provider.Identification);
                        paralist.Add(OEMFDTContainer.Proxy.Provider.Diagnosis);
                        paralist.Add(OEMFDTContainer.Proxy.Provider.Maintenance);
                        entries = new List<PACTwareMenuItem>();
                        // Placeholders are on here, so each of the three ids yields at least a
                        // disabled entry, unless a group matched it. These entries stay at top
                        // level.
                        AddStdMenuEntries(entries, paralist, functioninfo, dtmproxy as IFDT12xDTMProxy, true);
                        foreach (PACTwareMenuItem entry in entries)
                        {
                            colitems.Add(entry);
                        }
                    }

                    // The channel section depends only on the node having children, not on whether
                    // the function info could be read.
                    ReadOnlyCollection<IPACTwareProjectNode> children = ((IPACTwareProjectNode)this).Children;
                    if (children != null)
                    {
                        if (children.Count > 0)
                        {
                            // A separator is added only when some entries come before the channel
                            // section.
                            if (colitems.Count > 0)
                            {
                                colitems.Add(new clsFunctionMenuItem(false, "-", false, false, null, null, PACTwareEnumUserinterfaceType.Standard, null , null));
                            }
                            // The Show/Hide toggle appears only if the UI kernel supports visible
                            // channels. The current state is read from the first child alone. The
                            // toggle is disabled when the catalogue node's initial channel
                            // visibility is Dynamic.
                            if (((IPACTwareUIKernelInt)m_PWDOInt.PWPOUiKernel).SupportsVisibleChannelsInProjectView == true)
                            {
                                bool bEnabled = (((clsCatalogueNode)m_CatalogueNode).DtmBehavior.ChannelInitialVisible == enumYesNoDynamic.Dynamic) ? false : true;
                                if (children[0].Visible)
                                {
                                    colitems.Add(new clsFunctionMenuItem(false, m_PWDOInt.GetLabel("HideChannels", false, ""), false, bEnabled, null, null, PACTwareEnumUserinterfaceType.Standard, CCHANNEL_HIDE, null));
                                }
                                else
                                {
                                    colitems.Add(new clsFunctionMenuItem(false, m_PWDOInt.GetLabel("ShowChannels", false, ""), false, bEnabled, null, null, PACTwareEnumUserinterfaceType.Standard, CCHANNEL_SHOW, null));
                                }
                            }
                            // A "Channels" container, a separator and then one disabled entry per
                            // child. Each child entry names the container as parent, while the
                            // separator has no parent and sits between them in list order.
                            PACTwareMenuItem channelsitem = new clsFunctionMenuItem(false, m_PWDOInt.GetLabel("Channels", false, ""), false, true, null, null, PACTwareEnumUserinterfaceType.Standard, null, null);
                            colitems.Add(channelsitem);
                            colitems.Add(new clsFunctionMenuItem(false, "-", false, false, null, null, PACTwareEnumUserinterfaceType.Standard, null , null));

                            foreach (IPACTwareProjectNode child in children)
                            {
                                colitems.Add(new clsFunctionMenuItem(false, child.DeviceName, false, false, null, channelsitem, PACTwareEnumUserinterfaceType.Standard, null, null));
                            }
                        }
                    }
                }
            }
            return colitems;
        }
        /// <summary>
        /// Recursive counterpart of AddMenu for reports. It has no Hidden check, and report item
        /// types other than executable reports and groups are ignored. Executable reports are
        /// always enabled and carry "REPORTID=&lt;id&gt;" with a null function id. Report groups
        /// get an empty info string, where function groups get null.
        /// </summary>
        private void AddReport( List<PACTwareMenuItem> list, PACTwareMenuItem parent, Fdt.Dtm.Reporting.ReportItem item, IFDT12xDTMProxy dtmproxy)
        {
            if (item is Fdt.Dtm.Reporting.ExecutableReport)
            {
                string label = "";
                Fdt.Dtm.Reporting.ExecutableReport report = item as Fdt.Dtm.Reporting.ExecutableReport;
                if (report.ApplicationId.HasValue == false)
                {
                    label = report.Label;
                }
                else
                {
                    label = m_PWDOInt.GetLabel("fdt" + report.ApplicationId.ToString(), false, "");
                }
                // The report id is passed to the function-status query to get the entry's checked
                // state.
                bool bStatus = GetFunctionStatusChecked(dtmproxy, report.ReportId);
                list.Add(new clsFunctionMenuItem(false, label, bStatus, true, null, parent, PACTwareEnumUserinterfaceType.Standard, "REPORTID=" + report.ReportId.ToString(), null ));
            }
            else if (item is Fdt.Dtm.Reporting.ReportGroup)
            {
                Fdt.Dtm.Reporting.ReportGroup group = item as Fdt.Dtm.Reporting.ReportGroup;
                PACTwareMenuItem pgroup = new clsFunctionMenuItem (false, group.Label, false, true, null, parent, PACTwareEnumUserinterfaceType.Standard, "", null );
                list.Add(pgroup);
                foreach (Fdt.Dtm.Reporting.ReportItem itm in group.ReportItems)
                {
                    AddReport(list, pgroup, itm, dtmproxy);
                }
            }
        }
        /// <summary>
        /// Returns an empty list when loading failed, when there is no proxy, or when the report
        /// info is missing or cannot be read. Otherwise the top-level reports, which have no
        /// parent, are appended in driver order.
        /// </summary>
        private List<PACTwareMenuItem> GetMenuPrint()
        {
            List<PACTwareMenuItem> colitems = new List<PACTwareMenuItem>();
            
            if (m_LoadException != null)
                return colitems;

            using (clsCCProxyWrapper proxywrapper = GetProxyWrapper())
            {
                IDTMProxy dtmproxy = proxywrapper.GetProxy();
                if (dtmproxy != null)
                {
                    Fdt.Dtm.Reporting.ReportInfo reportinfo = null;
                    try
                    {
                        reportinfo = dtmproxy.AvailableReports;
                    }
                    catch (Exception exc)
                    {
                        PWDebug.ShowData(this, (int)PACTwareEnumDebugOutputLevel.Error, "IDTMProxy.AvailableReports Error: " + exc.Message);
                    }
                    if ((reportinfo != null)&&(reportinfo.AvailableReports != null))
                    {
                        foreach (Fdt.Dtm.Reporting.ReportItem item in reportinfo.AvailableReports)
                        {
                            AddReport(colitems,null,item, dtmproxy as IFDT12xDTMProxy );
                        }
                    }
                }
            }
            return colitems;
        }

        #region Asynch. Memberfunktionen

        #region IPACTwareProjektNode
        #region Aktionen
        #region GetMenu
        /// <summary>
        /// Worker for BeginGetMenu. It unpacks the menu type and completes the result once, with
        /// the caught exception, a read-only menu, or null when there is no DTM list item or the
        /// type is not handled. The outer catch only logs.
        /// </summary>
        private void ActionGetMenu(object state)
        {
            try
            {
                clsTimeMeasure tm = null;

                PWDebug.TraceIn();
                ActionParameterResult1<PACTwareEnumMenuTyp> param = (ActionParameterResult1<PACTwareEnumMenuTyp>)state;
                AsyncResult<ReadOnlyCollection<PACTwareMenuItem>> result = (AsyncResult<ReadOnlyCollection<PACTwareMenuItem>>)param.AsyncResult;
                Exception ex = null;
                List<PACTwareMenuItem> menu = null;

                try
                {
                    if (m_CCDtmListItem != null)
                    {
                        // Menu types not listed leave menu null, and the result completes with null
                        // rather than an empty collection.
                        switch (param.Result1)
                        {
                            case PACTwareEnumMenuTyp.Device:
                                menu = GetMenuDevice();

                                break;
                            case PACTwareEnumMenuTyp.DeviceExtended:
                                menu = GetMenuDeviceAdditional();
                                break;
                            case PACTwareEnumMenuTyp.Print:
                                menu = GetMenuPrint();
                                break;
                        }
                    }
                }
                catch (Exception exc)
                {
                    ex = exc;
                }
                if (ex != null)
                {
                    result.SetAsCompleted(ex, false);
                }
                else if (menu != null)
                {
                    result.SetAsCompleted(menu.AsReadOnly(), false);
                }
                else
                {
                    result.SetAsCompleted(null, false);
                }
                PWDebug.TraceOut(tm);
            }
            catch (Exception exc)
            {
                PWDebug.ShowException(exc);
            }
        }
        #endregion
        #endregion
        #region IPACTwareProjectNode Members

        /// <summary>
        /// Packs a new result that holds the callback and state, an empty invoke id and the menu
        /// type, then starts ActionGetMenu. EndGetMenu returns whatever that action completed with,
        /// which can be null.
        /// </summary>
        IAsyncResult IPACTwareProjectNode.BeginGetMenu(PACTwareEnumMenuTyp type, AsyncCallback callback, object state)
        {
            return AsyncResultFactory.StartAction(new ActionParameterResult1<PACTwareEnumMenuTyp>(new AsyncResult<ReadOnlyCollection<PACTwareMenuItem>>(callback, state), "", type), ActionGetMenu);
        }

        ReadOnlyCollection<PACTwareMenuItem> IPACTwareProjectNode.EndGetMenu(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndAction<ReadOnlyCollection<PACTwareMenuItem>>(asyncResult);
        }

        event EventHandler<PACTwareEventBaseArgs> IPACTwareProjectNode.MenuChangedEvent
        {
            // Subscriptions are changed under lock(this), so they are serialized with any other
            // code that locks on the node.
            add
            {
                lock (this)
                {
                    m_MenuChangedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_MenuChangedEvent -= value;
                }
            }
        }

        #endregion

        #endregion

        #region IPACTwareProjektNode GetObjectPointer

        #region Aktionen
        #region GetObjectPointer
        /// <summary>
        /// Worker for BeginGetObjectPointer. Unlike the menu builders, it uses the long-lived
        /// m_CCProxyWrapper and does not dispose it after handing out an object, counting each
        /// handout in m_ObjectPointerReferenceCount instead. The event fires before the result
        /// completes, with success meaning a non-null object.
        /// </summary>
        private void ActionGetObjectPointer(object state)
        {
            try
            {
                clsTimeMeasure tm = null;

                PWDebug.TraceIn();
                ActionParameter param = (ActionParameter)state;
                AsyncResult<object> result = (AsyncResult<object>)param.AsyncResult;
                Exception ex = null;
                object dtmobject = null;

                try
                {
                    if (m_CCDtmListItem != null)
                    {
                        IDTMProxy proxy = m_CCProxyWrapper.GetProxy();
                        if (proxy != null)
                        {
                            // The driver is asked for its object in the order of the proxy kinds
                            // handled here. The first matching interface supplies it, and any
                            // other proxy kind leaves dtmobject null.
                            if (proxy is IFDT12xDTMProxy)
                            {
                                dtmobject = ((IFDT12xDTMProxy)proxy).FDTDTM;
                            }
                            else if (proxy is IFDT2DTMProxy)
                            {
                                dtmobject = ((IFDT2DTMProxy)proxy).FDTDTM;
                            }
                            else if (proxy is IFdt3DtmProxy)
                                dtmobject = ((IFdt3DtmProxy)proxy).FDTDTM;
                            // When no object was obtained and no earlier handout is outstanding
                            // (count zero), the wrapper is disposed. A non-zero count keeps it
                            // alive for the objects already handed out.
                            if (dtmobject == null)
                            {
                                if (m_ObjectPointerReferenceCount == 0)
                                {
                                    m_CCProxyWrapper.Dispose();
                                }
                            }
                            else
                            {
                                m_ObjectPointerReferenceCount++;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    ex = exc;
                }
                // The handler is copied to a local, so an unsubscribe between the null check and
                // the call cannot leave a null delegate to invoke.
                EventHandler<PACTwareEventActionObjectArgs> ev = m_GetObjectPointerEvent;

                if (ev != null)
                {
                    ev(this, new PACTwareEventActionObjectArgs(param.InvokeId, (dtmobject != null), ex, dtmobject));
                }
                if (ex != null)
                {
                    result.SetAsCompleted(ex, false);
                }
                else
                {
                    result.SetAsCompleted(dtmobject, false);
                }
                PWDebug.TraceOut(tm);
            }
            catch (Exception exc)
            {
                PWDebug.ShowException(exc);
            }
        }
        #endregion
        #endregion
        #region IPACTwareProjectNode Members

        IAsyncResult IPACTwareProjectNode.BeginGetObjectPointer(string invokeid, AsyncCallback callback, object state)
        {
            // Packs the caller's invoke id with a new object result and starts
            // ActionGetObjectPointer. EndGetObjectPointer returns the DTM object or null.
            return AsyncResultFactory.StartAction(new ActionParameter(new AsyncResult<object>(callback, state), invokeid), ActionGetObjectPointer);
        }
        object IPACTwareProjectNode.EndGetObjectPointer(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndAction<object>(asyncResult);
        }
        event EventHandler<PACTwareEventActionObjectArgs> IPACTwareProjectNode.GetObjectPointerEvent
        {
            add
            {
                lock (this)
                {
                    m_GetObjectPointerEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_GetObjectPointerEvent -= value;
                }
            }
        }


        #endregion

        #endregion

        #region IPACTwareNodePersistentData

        #region Funktionen

        #region GetPersistentData
        /// <summary>
        /// Worker for BeginGetPersistentData. It looks up the descriptor's Id in m_PersDataCol and
        /// reports the stored string, or "" when there is none. The event's success flag is "result
        /// is non-empty", so a stored empty string is reported the same way as a missing key.
        /// </summary>
        private void ActionGetPersistentData(object state)
        {
            try
            {
                clsTimeMeasure tm = null;

                PWDebug.TraceIn();
                ActionParameterResult1<IPACTwareDescriptor> param = (ActionParameterResult1<IPACTwareDescriptor>)state;
                AsyncResult<string> result = (AsyncResult<string>)param.AsyncResult;
                Exception ex = null;
                string res = "";

                try
                {
                    // If the lookup throws, for example on a null descriptor, the exception is
                    // kept. The event still fires with it, and the result completes with it
                    // instead of a string.
                    if (!m_PersDataCol.TryGetValue(param.Result1.Id, out res))
                    {
                        // TryGetValue sets the out value to null on a miss, so it is reset to ""
                        // to keep the result non-null.
                        res = "";
                    }
                }
                catch (Exception exc)
                {
                    ex = exc;
                }
                EventHandler<PACTwareEventActionPersistentDataArgs> ev = m_GetPersistentDataEvent;

                if (ev != null)
                {
                    ev(this, new PACTwareEventActionPersistentDataArgs(param.InvokeId, !(string.IsNullOrEmpty(res)), ex, res));
                }
                if (ex != null)
                {
                    result.SetAsCompleted(ex, false);
                }
                else
                {
                    result.SetAsCompleted(res, false);
                }
                PWDebug.TraceOut(tm);
            }
            catch (Exception exc)
            {
                PWDebug.ShowException(exc);
            }
        }
        #endregion
        #endregion

        #region IPACTwareNodePersistentData Members

        IAsyncResult IPACTwareNodePersistentData.BeginGetPersistentData(string invokeid, IPACTwareDescriptor Descriptor, AsyncCallback callback, object state)
        {
            // Packs the invoke id and descriptor with a new string result and starts
            // ActionGetPersistentData. The End method reads it back through EndActionString.
            return AsyncResultFactory.StartAction(new ActionParameterResult1<IPACTwareDescriptor>(new AsyncResult<string>(callback, state), invokeid, Descriptor), ActionGetPersistentData);
        }

        string IPACTwareNodePersistentData.EndGetPersistentData(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionString(asyncResult);
        }
        event EventHandler<PACTwareEventActionPersistentDataArgs> IPACTwareNodePersistentData.GetPersistentDataEvent
        {
            // Like the other node events, the subscription is changed under lock(this).
            add
            {
                lock (this)
                {
                    m_GetPersistentDataEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_GetPersistentDataEvent -= value;
                }
            }
        }

        #endregion
        #endregion

        #endregion
    }
}
