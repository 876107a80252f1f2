/*
 * Hosts a DTM user interface inside a host window; the UI can be a Windows Forms control, a WPF
 * element, or a web UI created through a factory loaded at run time. Every add path ends in
 * AddControl, which docks the content, can add action and status areas below it, and sets the
 * standard size. SetLanuage picks the window caption from the node's function list. Closing is a
 * handshake guarded by one lock. ActionUnload stores a pending result and asks the DTM to close.
 * The DTM's CloseWindow call, or the close-fail callback registered with clsPWDO, completes that
 * result, and whichever runs first takes it by swapping the field to null.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using PWUtil5;
using PWID.Enumerations;
using PWID.Interfaces;
using Fdt.Dtm.Functions;        
using PWID.EventArgs;
using PWDO_FDT.Classes;
using PWDO_FDT.Classes.Helpers;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;
using System.Collections.Generic;

#endregion

namespace PWDO_FDT.Controls
{
	#region Declarations

	/// <summary>
	/// The FDT 1, 2 and 3, WPF and remote host interfaces all feed content into the same
	/// AddControl, so one instance holds at most one DTM UI at a time in m_UserControl.
	/// </summary>
	public class ctrlFDTUserControl : ctrlPWBase, IEnvironmentDialog, IEnvironmentWindow,
        IEnvironmentDtmUiHostRemote, // FDT 1.2
        IEnvironmentDtmUiHostWpf,
        IEnvironmentDtmUiHostFdt1UserControl, IEnvironmentDtmUiHostFdt2, IEnvironmentDtmUiHostFdt3
    {

		#region Internal objects and variables

        /// <summary>
        /// Guards m_CloseRequested and m_CloseResult, which the unload action, CloseWindow and the
        /// close-fail callback all read and swap.
        /// </summary>
        private object m_LockObject = new object();
		/// <summary>
		/// Set once CloseWindow has run. After that, ActionUnload completes its result with true at
		/// once instead of asking the DTM again.
		/// </summary>
		private bool m_CloseRequested;
        /// <summary>
        /// Unload result still waiting for the DTM to finish closing. Whoever nulls it under the
        /// lock completes it, so it is completed once.
        /// </summary>
        private AsyncResult<bool> m_CloseResult;

		private System.Windows.Forms.Control m_UserControl;
		private IEnvironmentWindowCallback m_EnvironmentWindowCallback;

		private IPACTwareWindow m_ModalWnd;
        private ctrlActionArea m_ActionArea;
        private ctrlStatusArea m_StatusArea;

		private clsLanguage m_Language;
		private clsPWDO m_PWDO;
        private IPACTwareKernel m_PWBO;
        private string m_SystemTag = "";
        private string m_FunctionId = "";

		/// <summary>
		/// When false, AddControl puts the content in a scrolling panel, because the window cannot
		/// grow to fit it.
		/// </summary>
		private bool m_Sizeable = true;

        /// <summary>
        /// Kept so that Dispose can dispose it and so that ActionUnload counts a web UI as content
        /// that needs a close request.
        /// </summary>
        private IDtmWebUiHost m_WebUiHost; // RuntimeFrame.Interfaces.Fdt3 interface

		#endregion

		#region Constructor/Destructor

        /// <summary>
        /// The base type info becomes "FUNCTIONID=" followed by functionid. SetLanuage later checks
        /// for that prefix to find the function item that gives the caption.
        /// </summary>
        internal ctrlFDTUserControl(clsProjectNode node, IEnvironmentWindowCallback callback, bool sizeable, string functionid)
            : base(node, PACTwareEnumUserinterfaceType.PAC_APPLICATION, "FUNCTIONID=" + functionid)
		{
			InitializeComponent();
            m_SystemTag = node.Id;
            m_FunctionId = functionid;
            m_PWDO = node.PWDO;
			m_PWBO = m_PWDO.PWBO;
			m_Language = m_PWDO.PWMainLanguage;

			m_EnvironmentWindowCallback = callback;

			m_Sizeable = sizeable;

		}

        /// <summary>
        /// Loads the assembly by display name, or from a file path when useloadfrom is true, then
        /// creates the named type with its parameterless constructor. Each failure step (load, type
        /// lookup, creation, cast to T) is rethrown as a RuntimeFrameException that carries the
        /// name involved, so the caller sees one exception type.
        /// </summary>
        private static T CreateInstance<T>(string assemblyname, string typename, bool useloadfrom) where T : class
        {
            System.Reflection.Assembly assembly;
            try
            {
                if (!useloadfrom)
                {
                    assembly = System.Reflection.Assembly.Load(assemblyname);
                }
                else
                {
                    assembly = System.Reflection.Assembly.LoadFrom(assemblyname);
                }
            }
            catch (Exception exc)
            {
                throw new RuntimeFrameException(null, "Load the runtime module [" + assemblyname + "] failed.", exc);
            }
            Type type = assembly.GetType(typename);
            if (type == null)
            {
                throw new RuntimeFrameException(null, "Can't find type [" + typename + "] from the assembly [" + assembly.Location + "].");
            }
            object instance;
            try
            {
                instance = Activator.CreateInstance(type);
            }
            catch (Exception exc)
            {
                throw new RuntimeFrameException(null, "Failed to create instance of type [" + type.AssemblyQualifiedName + "].", exc);
            }
            T res = instance as T;
            if (res == null)
            {
                throw new RuntimeFrameException(null, "The created instance of type [" + type.AssemblyQualifiedName + "] can't be converted to " + typeof(T).AssemblyQualifiedName + ".");
            }
            return res;
        }

		/// <summary>
		/// Child controls and the web host are disposed only on explicit disposal, but all
		/// references are dropped on both paths.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
				if (components != null)
					components.Dispose();

				if (m_UserControl != null)
					m_UserControl.Dispose();

                // The web host is disposed only if it implements IDisposable; otherwise it is just
                // released.
                if (m_WebUiHost is IDisposable)
                {
                    ((IDisposable)m_WebUiHost).Dispose();
                }
            }

            m_ModalWnd = null;
            m_UserControl = null;
			m_WebUiHost = null;
            m_EnvironmentWindowCallback = null;
            m_Language = null;
            m_PWDO = null;
            m_ActionArea = null;
            m_StatusArea = null;
			m_PWBO = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Methods

        /// <summary>
        /// Builds the layout size from the content's PreferredSize, or its current size when
        /// PreferredSize is empty, plus the heights of any action and status areas, and passes the
        /// total to SetStandardSize. Example: a preferred size of 400x300 with a 40-pixel action
        /// area and a 25-pixel status area gives 400x365. Errors are shown and swallowed, so a
        /// caller such as AddWebUi still continues.
        /// </summary>
        private void AddControl(Control control)
		{

            try
            {
                PWDebug.TraceIn();

				System.Drawing.Size maxSize = new System.Drawing.Size(0, 0);
				IEnvironmentWindowCallbackFdt2 wndcallBackFdt2 =
					m_EnvironmentWindowCallback as IEnvironmentWindowCallbackFdt2;

				m_UserControl = control;

				this.SuspendLayout();

				if (m_UserControl != null)
				{

					if( m_UserControl.PreferredSize != System.Drawing.Size.Empty)
					{
						maxSize.Height += m_UserControl.PreferredSize.Height;
						maxSize.Width += m_UserControl.PreferredSize.Width;
					}
					else
					{
						maxSize.Height += m_UserControl.Height;
						maxSize.Width += m_UserControl.Width;
					}

					m_UserControl.Dock = System.Windows.Forms.DockStyle.Fill;
					if( !m_Sizeable )  // if Form not sizeable no scollbar if too small, add a Panel
					{
                        System.Windows.Forms.Panel userControlHolder = new System.Windows.Forms.Panel();
                        userControlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
						userControlHolder.AutoScroll = true;
						// Seting the AutoScrollMinSize sets up the max valid scroll bounds
						// and enables the scrollbar.
						userControlHolder.AutoScrollMinSize = maxSize;
						userControlHolder.Controls.Add( m_UserControl );

						base.Controls.Add( userControlHolder );
					}
					else
					{
						base.Controls.Add( m_UserControl );
					}
				}
				// The action and status areas exist only when the window callback supports the FDT
				// 2 interface and supplies a UI status; otherwise the content fills the whole
				// control.
				if( wndcallBackFdt2 != null && wndcallBackFdt2.UiStatus != null)
				{
					// action area
					m_ActionArea = new ctrlActionArea(m_PWDO.PWPOUiKernel.GUIThreadInvoker);
					m_ActionArea.Dock = System.Windows.Forms.DockStyle.Bottom;
					m_ActionArea.BackColor = System.Drawing.SystemColors.Control;
					m_ActionArea.Name = "ctrlActionArea";
					m_ActionArea.TabIndex = 0;
					// The action area starts hidden, but its height is still reserved in the size
					// passed to SetStandardSize.
					m_ActionArea.Visible = false;
					m_ActionArea.Initialize(m_Language, 
						wndcallBackFdt2.StandardActions, 
						wndcallBackFdt2.CustomActions );

					maxSize.Height += m_ActionArea.Height;

					base.Controls.Add(m_ActionArea);

					// status area
					m_StatusArea = new ctrlStatusArea(m_PWBO, m_PWDO.PWPOUiKernel.GUIThreadInvoker, m_SystemTag);
					m_StatusArea.Dock = DockStyle.Bottom;
					m_StatusArea.Name = "ctrlStatusArea";
					m_StatusArea.TabIndex = 0;
					m_StatusArea.Initialize(m_Language, wndcallBackFdt2.UiStatus );

					maxSize.Height += m_StatusArea.Height;

					base.Controls.Add(m_StatusArea);
				}
				SetStandardSize(maxSize);

                base.ResumeLayout(true);

				if(m_UserControl != null)
					m_UserControl.Focus();

                PWDebug.TraceOut();

			}

            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
		
		}

        /// <summary>
        /// Chooses the caption. For an application UI whose type info starts with the function-id
        /// prefix, the application id comes from the node's UiFunction; for other UI types it is
        /// mapped from the UI type. With an id, the caption is the label "fdt" plus the enum name,
        /// except in the case below. Without an id, it is the function item's own label. Ampersands
        /// are then stripped, the action and status areas get the current language, and the caption
        /// is sent to the window.
        /// </summary>
        private void SetLanuage()
        {
            string caption = "";
            clsProjectNode node = this.Source as clsProjectNode;

            // Stays null when the function item is not a UiFunction, which makes the caption fall
            // back to the function item's label.
            Fdt.ApplicationId? appid = null; // #62178
            if (node != null && this.UiTyp == PACTwareEnumUserinterfaceType.PAC_APPLICATION && this.UiTypInfo.StartsWith("FUNCTIONID="))
            {
                UiFunction uiFunction = node.GetFunctionItem(this.UiTypInfo) as UiFunction;
                if (uiFunction != null)
                {
                    appid = uiFunction.ApplicationId;
                }
            }
            else
            {
                appid = clsFdtHelpers.GetFdtUserinterfaceType(this.UiTyp);
            }

            if (appid != null)
            {
                if (node != null)
                {
                    switch (appid)
                    {
                        case Fdt.ApplicationId.Hosting:
                        case Fdt.ApplicationId.ParameterConfiguration:
                        case Fdt.ApplicationId.DeviceConfiguration:
                            //This UI is set as ParameterConfiguration or DeviceConfiguration or Hosting.
                            //If there is only one UI with the current StaticIcon type, 
                            //then this UI is a plain parameter configuration.
                            List<Fdt.ApplicationId> appIDs = new List<Fdt.ApplicationId>();
                            appIDs.Add(Fdt.ApplicationId.Hosting);
                            appIDs.Add(Fdt.ApplicationId.DeviceConfiguration);
                            appIDs.Add(Fdt.ApplicationId.ParameterConfiguration);
                            // Only one such function means this UI is the node's only
                            // configuration view, so it gets the plain parameter label. Two or
                            // more keep the specific label, for example the label key
                            // "fdtDeviceConfiguration".
                            List<PWID.Classes.PACTwareMenuItem> list = node.GetFunctionList(appIDs);
                            if (list != null && list.Count == 1)
                            {
                                caption = node.PWDO.GetLabel("pwParameter", false, "");
                            }
                        
                            break;
                    }

                    if (caption == "")
                    {
                        // outherwise
                        caption = node.PWDO.GetLabel("fdt" + appid.ToString(), false, "");
                    }
                }
            }
            else
            {
                if (UiTypInfo != null)
                {
                    FunctionItem funcItem = node.GetFunctionItem(this.UiTypInfo);
                    if (funcItem != null)
                    {
                        caption = funcItem.Label;
                    }
                }
            }

            // FDT specification generates accessives code that Windows XP doesn't support -> remove it!
            caption = caption.Replace("&", "");

			// Areas exist only if AddControl created them, so a language change before content
			// arrives only updates the caption.
			if(m_ActionArea != null)
                m_ActionArea.SetLanguage(m_Language);
            if (m_StatusArea != null)
                m_StatusArea.SetLanguage(m_Language);

            // The caption is started asynchronously and its result is not awaited here.
            Wnd.BeginSetCaption(clsGuid.GetGuid(false), caption, null, null);
        }

        /// <summary>
        /// Must be called before IEnvironmentDialog.ShowModal; without it ShowModal does nothing.
        /// </summary>
        public void SetModalWnd(IPACTwareWindow wnd)
        {
            m_ModalWnd = wnd;
        }

        /// <summary>
        /// Copies the control's screen area, so whatever is drawn on top of it at that moment is
        /// captured too. Returns null when no content has been added.
        /// </summary>
        public override System.Drawing.Bitmap GetControlBitmap()
        {
            System.Drawing.Bitmap bmp = null;
            if (m_UserControl != null)
            {
                System.Drawing.Point ptScreen = m_UserControl.PointToScreen(new System.Drawing.Point(0, 0));
                System.Drawing.Rectangle screenRect =
                    new System.Drawing.Rectangle(ptScreen, m_UserControl.Size);
                bmp = new System.Drawing.Bitmap(screenRect.Width, screenRect.Height);
                using (System.Drawing.Graphics imgGraphics = System.Drawing.Graphics.FromImage(bmp))
                {
                    imgGraphics.CopyFromScreen(screenRect.Location, System.Drawing.Point.Empty, screenRect.Size);
                }
            }
            return bmp;
        }

		#endregion

		#region IEnvironmentWindow Members

		void IEnvironmentWindow.RequestFocus()
		{
			Focus();
		}

		/// <summary>
		/// Always lets the DTM close its window without asking the user.
		/// </summary>
		bool IEnvironmentWindow.OnDtmCloseRequest()
		{
			return true;
		}

        /// <summary>
        /// Handles a close started by the DTM. With no pending unload result, it raises the
        /// request-unload event and, unless a handler cancels, unloads the window and waits for the
        /// unload. With a pending result, the close answers an earlier ActionUnload, so it
        /// completes that result with true and removes the close-fail callback.
        /// </summary>
        void IEnvironmentWindow.CloseWindow()
        {
            Exception exc = null;
            try
            {
                PWDebug.TraceIn();

                AsyncResult<bool> asyncResult = null;
                // Taking the result and setting the flag under one lock means that a later
                // ActionUnload sees the close was already requested, and that the callback cannot
                // complete the same result again.
                lock (m_LockObject)
                {
                    asyncResult = m_CloseResult;
                    m_CloseResult = null;
                    m_CloseRequested = true;
                }

                if (asyncResult == null)
                {
                    PACTwareEventCancelBaseArgs e = new PACTwareEventCancelBaseArgs();
                    OnRequestUnloadEvent(e);

                    if (!e.Cancel)
                    {
                        IPACTwareWindow wnd = Wnd;
                        if (wnd != null)
                        {
                            IAsyncResult unloadResult = wnd.BeginUnload(clsGuid.GetGuid(false), null, null);
                            if (unloadResult != null)
                                wnd.EndUnload(unloadResult);
                        }
                    }
                }
                else
                {
                    clsPWDO pwdo = m_PWDO;

                    asyncResult.SetAsCompleted(true, false);

                    if (pwdo != null)
                    {                                    
                        pwdo.RemoveUICloseFailCallback(m_SystemTag, m_FunctionId);
                    }
                }

                PWDebug.TraceOut();
            }
            catch (Exception exc1)
            {
                PWDebug.ShowException(exc1);
            }

            if (exc != null)
                throw exc;
        }

		#endregion

        #region IEnvironmentDtmUiHostWpf Members

        /// <summary>
        /// Wraps the element in an ElementHost sized to the element's desired size in device
        /// pixels, as returned by clsWPFUIHelper. If either dimension is zero or less, the host
        /// keeps its default size, and docking decides the final size.
        /// </summary>
        public void AddWPFControl(System.Windows.UIElement uielement)
        {
            System.Drawing.Size desirdSize = clsWPFUIHelper.DipToDevice(
                clsWPFUIHelper.GetDesiredDipSize(uielement), uielement);

            System.Windows.Forms.Integration.ElementHost elHost =
                new System.Windows.Forms.Integration.ElementHost();
            elHost.Child = uielement;
            if (desirdSize.Width > 0 && desirdSize.Height > 0)
            {
                elHost.ClientSize = desirdSize;
            }

            AddControl(elHost);
        }

        #endregion

        #region IEnvironmentDtmUiHostFdt2 Members

        void IEnvironmentDtmUiHostFdt2.AddWinFormsControl(System.Windows.Forms.Control control)
        {
            this.AddControl(control);
        }
        #endregion

        #region IEnvironmentDtmUiHostFdt1 Members

        void IEnvironmentDtmUiHostFdt1UserControl.AddControl(UserControl control)
        {
            this.AddControl(control);
        }

        #endregion

        #region IEnvironmentDtmUiHostFdt3 Members

        /// <summary>
        /// Reads an optional external factory from the registry under the machine key. If an
        /// assembly name is set there, it is loaded from that path with the registry type name, or
        /// the default type name when none is set. Otherwise the default assembly is loaded by
        /// name. The factory's host is hosted through AddWPFControl. Any failure is shown and null
        /// is returned, and m_WebUiHost is then left unchanged.
        /// </summary>
        public IDtmWebUiHost AddWebUi(string webUiPackagePath, string startPage, string dtmSystemTag, Guid dtmTypeId) // RuntimeFrame.Interfaces.Fdt3 interface
        {
            IDtmWebUiHost dtmWebUiHost = null;
            try
            {
                string mainRegKeyPath = m_PWDO.PWPOUiKernel.SystemInformation.LocalMachineRegistryPath;
                bool useload = false;
                string typeName = "PWDO_FDT.WebUIHost.DtmWebUiHostFactory";
                string assemblyName = clsRegistry.GetRegValueString(Microsoft.Win32.Registry.LocalMachine, mainRegKeyPath + "\\PWDO\\{D9E8F758-745C-4729-B2A4-27BB838FA48D}", "ExternalWebUI", "AssemblyName", "");
                if (!string.IsNullOrEmpty(assemblyName))
                {
                    typeName = clsRegistry.GetRegValueString(Microsoft.Win32.Registry.LocalMachine, mainRegKeyPath + "\\PWDO\\{D9E8F758-745C-4729-B2A4-27BB838FA48D}", "ExternalWebUI", "TypeName", typeName);
                    useload = true;
                }
                else
                {
                    assemblyName = "PWDO_FDT.WebUIHost";
                }

                IDtmWebUiHostFactory factory = CreateInstance<IDtmWebUiHostFactory>(assemblyName, typeName, useload);
                IDtmWebUiHost webUiHost = factory.LoadDtmWebUi(webUiPackagePath, startPage, dtmSystemTag, dtmTypeId);
                // The returned host must be a WPF UIElement; otherwise the cast throws, and the
                // catch below returns null.
                AddWPFControl((System.Windows.UIElement)webUiHost);
                dtmWebUiHost = webUiHost;
                m_WebUiHost = webUiHost;
            }
            catch (Exception exc)
            {
                PWDebug.ShowException(exc);
            }

            return dtmWebUiHost;
        }

        #endregion

        /// <summary>
        /// Blocks until the modal window has finished showing, because EndShow is called right
        /// after BeginShow.
        /// </summary>
        void IEnvironmentDialog.ShowModal()
        {
            if(m_ModalWnd != null)
            {
                IAsyncResult r = m_ModalWnd.BeginShow(clsGuid.GetGuid(false), null, null);
                if(r != null)
                    m_ModalWnd.EndShow(r);
            }
        }

        #region Overrides

        /// <summary>
        /// The caption is set only when base initialization succeeds; a failure there is shown and
        /// the base result is still returned.
        /// </summary>
        protected override bool OnInitialized()
        {
            bool bInit = base.OnInitialized();

            try
            {
                PWDebug.TraceIn();

                if (bInit)
                {
                    SetLanuage();
                }

                PWDebug.TraceOut();
            }

            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }

            return bInit;
        }

        /// <summary>
        /// Rebuilds the caption and the area texts in the new language; errors are shown and not
        /// passed on.
        /// </summary>
        protected override void OnLanguage()
        {
            base.OnLanguage();

            try
            {
                PWDebug.TraceIn();

                SetLanuage();

                PWDebug.TraceOut();
            }

            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }

        }

        /// <summary>
        /// Runs the window unload as a close handshake. If CloseWindow already ran, it completes
        /// with true at once. Otherwise it stores the result and, when content exists, registers
        /// the close-fail callback and asks the DTM to close, leaving the result pending for
        /// CloseWindow or the callback. With no content it completes with true. Any exception it
        /// does not handle completes the result with that exception.
        /// </summary>
        protected override void ActionUnload(object state)
        {
            try
            {
                PWDebug.TraceIn();

                bool retvalue = false;
                bool setcompleted = false;

                // The action parameter must carry an AsyncResult<bool>; otherwise the cast throws
                // into the outer catch and the result is never completed.
                AsyncResult<bool> asyncResult = (AsyncResult<bool>)((ActionParameter)state).AsyncResult;

                Exception exc = null;

                try
                {
                    bool closeAlreadyRequested = false;
                    lock (m_LockObject)
                    {
                        closeAlreadyRequested = m_CloseRequested;
                        if (!closeAlreadyRequested)
                        {
                            m_CloseResult = asyncResult;
                        }
                    }

                    if (!closeAlreadyRequested)
                    {
                        if (m_UserControl != null || m_WebUiHost != null)
                        {
                            clsPWDO pwdo = m_PWDO;

                            retvalue = true;
                            if (pwdo != null)
                            {
                                pwdo.AddUICloseFailCallback(m_SystemTag, m_FunctionId,
                                    NotifyUiFunctionFailedToClose_Callback);
                            }

                            try
                            {
                                m_EnvironmentWindowCallback.CloseRequest(false);
                            }
                            catch (Exception exc1)
                            {
                                if (pwdo != null)
                                {
                                    // The callback is removed before a forced close, so after this
                                    // point only CloseWindow can complete the pending result.
                                    pwdo.RemoveUICloseFailCallback(m_SystemTag, m_FunctionId);
                                }
                                if (exc1 is RuntimeFrameException || exc1 is DTMException)
                                {
                                    if (pwdo != null)
                                    {
                                        // On a frame or DTM error the user decides. Yes forces the
                                        // close and leaves the result pending; No completes it
                                        // with false, so the window stays open.
                                        if (modMessage.ShowMessage(m_Language, pwdo.PWPOUiKernel,
                                            enumMessage.CloseUIFailed,
                                            PACTwareEnumMessageTypes.PAC_YESNO | PACTwareEnumMessageTypes.PAC_IMAGE_ERROR,
                                            exc1.Message) == PACTwareEnumMessageReturn.PAC_RET_BTN_YES)
                                        {
                                            m_EnvironmentWindowCallback.CloseRequest(true);
                                        }
                                        else
                                        {
                                            retvalue = false;
                                            setcompleted = true;
                                        }
                                    }
                                    else
                                    {
                                        PWDebug.ShowException(exc1);
                                        m_EnvironmentWindowCallback.CloseRequest(true);
                                    }
                                }
                                else
                                {
                                    PWDebug.ShowException(exc1);
                                    m_EnvironmentWindowCallback.CloseRequest(true);
                                }
                            }
                        }
                        else
                        {
                            retvalue = true;
                            setcompleted = true;
                        }
                    }
                    else
                    {
                        // Uups 
                        retvalue = true;
                        setcompleted = true;
                    }
                }
                catch (Exception exc1)
                {
                    exc = exc1;
                }

                if (exc != null)
                {
                    asyncResult.SetAsCompleted(exc, false);
                }
                else if (setcompleted)
                {
                    asyncResult.SetAsCompleted(retvalue, false);
                }

                // Clears the stored result once it is completed here or refused, so that a later
                // CloseWindow treats its close as started by the DTM.
                if (exc != null || !retvalue || setcompleted)
                {
                    m_CloseResult = null;
                }

                PWDebug.TraceOut();
            }

            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        /// <summary>
        /// Called through clsPWDO when the DTM fails to close. An unexpected error asks the user,
        /// and Yes gives true, or true is used with no clsPWDO. Otherwise the result is false,
        /// which refuses the unload. The pending result, if any, is taken under the lock, completed
        /// with that value, and the callback is unregistered.
        /// </summary>
        private bool NotifyUiFunctionFailedToClose_Callback(bool unexpectederror)
        {
            bool retval = false;
            AsyncResult<bool> asyncResult = null;
            clsPWDO pwdo = m_PWDO;

            if (unexpectederror)
            {
                if (pwdo != null)
                {
                    retval = (modMessage.ShowMessage(m_Language, pwdo.PWPOUiKernel,
                        enumMessage.CloseUIFailed, PACTwareEnumMessageTypes.PAC_YESNO | PACTwareEnumMessageTypes.PAC_IMAGE_ERROR,
                        "Unexpected error") == PACTwareEnumMessageReturn.PAC_RET_BTN_YES);
                }
                else
                {
                    retval = true;
                }
            }

            lock (m_LockObject)
            {
                asyncResult = m_CloseResult;
                m_CloseResult = null;
            }

            if (asyncResult != null)
            {
                asyncResult.SetAsCompleted(retval, false);

                if (pwdo != null)
                {
                    pwdo.RemoveUICloseFailCallback(m_SystemTag, m_FunctionId);
                }
            }

            return retval;
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Benötigte Designervariable.
        /// </summary>
		private System.ComponentModel.IContainer components = null;

  		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ctrlFDTUserControl
			//			
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "ctrlFDTUserControl";
			this.ResumeLayout(false);

		}
        #endregion
        #endregion        
    }
}
