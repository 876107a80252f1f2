/*
 * Shows a modal channel-selection dialog and returns the channel id that was stored while it was
 * open. SelectChannel asks the UI kernel to show a dialog, passing this object as the
 * control-information provider and the marker text CSELECTCHANNEL. The kernel then asks, through
 * the explicit IPACTwareControlInformation methods, which control to load.
 * ActionGetUserInterfaceInfo answers with either the WPF or the classic control type name. PWDO,
 * ChannelCol and SetSelectedChannel are the internal members offered to that control. After the
 * modal call returns, SelectChannel reads whatever channel id was stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using PWUtil5;
using PWID.Interfaces;
using PWID.Enumerations;
using PWID.Classes;
using PWID.Exceptions;

namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    /// Klasse zur Auswahl von Geräten im DTM
    /// </summary>
    /// <remarks>
    /// Implementierung einer benutzerdefinierbaren Komponente.
    /// Hier wird eine Auswahl zum Erkennen der Geräte bereitgestellt.
    /// 
    /// Hier gibt es sehr viele Möglichkeiten der Umsetzung, hier werden nur die des
    /// generischen Kommunikationskanals einer DTM implementiert.
    /// 
    /// </remarks>
    internal class clsDTMChannelSelector : clsPWBase, IPACTwareControlInformation
    {
        // SelectChannel-Control
        private const string CSELECTCHANNEL = "##SELECTCHANNEL##";

        /// <summary>
        /// Type names returned to the host as the control to load. ActionGetUserInterfaceInfo picks
        /// the WPF name when the UI kernel reports WPF support.
        /// </summary>
        private const string CCTRL_CHANNELSELECT = "PWDO_FDT.Controls.ctrlChannelSelection";
        private const string CCTRL_WPFCHANNELSELECT = "PWDO_FDT.Controls.ctrlWPFChannelSelection";

        private clsPWDO m_PWDO;
        private ReadOnlyCollection<IPACTwareProjectNode> m_ChannelCol;
        /// <summary>
        /// Starts as empty text, so SelectChannel returns empty text when SetSelectedChannel was
        /// not called before the dialog closed.
        /// </summary>
        private string m_SelectedChannel = "";

        public clsDTMChannelSelector(clsPWDO pwdo, ReadOnlyCollection<IPACTwareProjectNode> chcol)
        {
            m_PWDO = pwdo;
            m_ChannelCol = chcol;
        }

        protected override bool Dispose(bool disposing)
        {
            m_ChannelCol = null;
            m_PWDO = null;

            return base.Dispose(disposing);
        }

        /// <summary>
        /// A user cancel arrives as PACTwareExceptionUserCancel and is swallowed, so cancelling
        /// returns empty text. Any other exception is shown through PWDebug and also leaves empty
        /// text.
        /// </summary>
        public string SelectChannel()
        {
            string retval = "";
            try {
                PWDebug.TraceIn();
                try {
                    // Aktion im UI Thread starten und zum Abschluss warten
                    AsyncActionHelper.ShowModalWindow(m_PWDO.PWPOUiKernel, this, PACTwareEnumUserinterfaceType.Dialog, CSELECTCHANNEL, null);
                    retval = m_SelectedChannel;
                } catch (PACTwareExceptionUserCancel) {}
                PWDebug.TraceOut();
            } catch (Exception ex) {
                PWDebug.ShowException(ex);
            }
            return retval;
        }

        /// <summary>
        /// Stores the id that SelectChannel returns once the modal window has closed. A later call
        /// overwrites an earlier one.
        /// </summary>
        internal void SetSelectedChannel(string channelid)
        {
            m_SelectedChannel = channelid;
        }

        internal clsPWDO PWDO {
            get { return m_PWDO; }
        }

        internal ReadOnlyCollection<IPACTwareProjectNode> ChannelCol {
            get { return m_ChannelCol; }
        }

        #region IPACTwareControlInformation-Schnittstelle

        /// <summary>
        /// Runs as the action started by BeginGetUserInterfaceInfo. The state carries the requested
        /// interface type in Result1 and the type-info text in Result2, with null text treated as
        /// empty. Only a Dialog request carrying the CSELECTCHANNEL marker yields control
        /// information. Any other request completes the result with null.
        /// </summary>
        private void ActionGetUserInterfaceInfo(object state)
        {
            try {
                PWDebug.TraceIn();
                ActionParameterResult2<PACTwareEnumUserinterfaceType, string> ap = (ActionParameterResult2<PACTwareEnumUserinterfaceType, string>)state;
                AsyncResult<PACTwareUserInterfaceInformation> result = (AsyncResult<PACTwareUserInterfaceInformation>)ap.AsyncResult;
                Exception e = null;
                PACTwareUserInterfaceInformation retval = null;
                string textarg = "";
                if (ap.Result2 != null) {
                    textarg = ap.Result2;
                }
                try {
                    if (ap.Result1 == PACTwareEnumUserinterfaceType.Dialog) {
                        if (textarg == CSELECTCHANNEL) {
                            if (m_PWDO.PWPOUiKernel.WPFUiSupported) {
                                retval = new PACTwareUserInterfaceInformation(CCTRL_WPFCHANNELSELECT);
                            } else {
                                retval = new PACTwareUserInterfaceInformation(CCTRL_CHANNELSELECT);
                            }
                        }
                    }
                } catch (Exception ex) {
                    e = ex;
                }                
                // An exception while building the answer is placed into the result instead of a
                // value, so the error goes to whoever ends the call rather than to PWDebug.
                if (e != null) {
                    result.SetAsCompleted(e, false);
                } else {
                    result.SetAsCompleted(retval, false);
                }
                PWDebug.TraceOut();
            } catch (Exception ex) {
                PWDebug.ShowException(ex);
            }
        }

        IAsyncResult IPACTwareControlInformation.BeginGetUserInterfaceInfo(PACTwareEnumUserinterfaceType typ, string typinfo, AsyncCallback callback, object state)
        {
            // Packs a new AsyncResult, holding the caller's callback and state, together with typ
            // and typinfo, and starts ActionGetUserInterfaceInfo with it. The returned
            // IAsyncResult is what EndGetUserInterfaceInfo later receives.
            return AsyncResultFactory.StartAction(new ActionParameterResult2<PACTwareEnumUserinterfaceType, string>(new AsyncResult<PACTwareUserInterfaceInformation>(callback, state), "", typ, typinfo), ActionGetUserInterfaceInfo);
        }

        PACTwareUserInterfaceInformation IPACTwareControlInformation.EndGetUserInterfaceInfo(IAsyncResult asyncResult)
        {
            // Reads the value or error that ActionGetUserInterfaceInfo set on the result.
            return AsyncResultFactory.EndAction<PACTwareUserInterfaceInformation>(asyncResult);
        }

        #endregion
    }
}
