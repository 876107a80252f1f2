/*
 * Shows a DTM's status as a row of small status-bar labels: connection state, communication
 * activity, data source, dataset state, parameter summary state, service mode and diagnosis. After
 * construction, Initialize hands over the status facade and subscribes to its change events. Those
 * handlers ignore their arguments and re-read the current value, mostly through SafeGet. Each
 * Update method turns a value into a key, and UpdateStateValue uses that key to pick the text from
 * m_StateText and the image from imgListState, moving to the GUI thread first. SetLanguage
 * rebuilds the texts and redraws every label, and Dispose unsubscribes again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Fdt.Dtm;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Ui;
using Fdt.Communication;

using OEMFDTContainer.Runtime.Callbacks;

using PWID.Interfaces;
using PWID.Classes;
using PWID.EventArgs;

namespace PWDO_FDT.Controls
{
    public partial class ctrlStatusArea : UserControl
    {
        /// <summary>
        /// SafeGet passes every exception it catches to this method.
        /// </summary>
        static private void LogExcepiton(Exception exception)
        {
        }

        // Helper function to handle exceptions of begin called callback methods
        private static T SafeGet<T>(Func<T> getter, out bool succeed)
        {
            // Stays default(T), with succeed false, when the getter throws; callers must check
            // succeed before trusting the value, since a failed bool read simply returns false.
            T result = default(T);
            succeed = false;

            try
            {
                result = getter();
                // Set only after the getter has returned, so an exception leaves it false.
                succeed = true;
            }
            catch (System.Exception exception)
            {
                LogExcepiton(exception);
            }

            return result;
        }

        private static string SafeGetToString<T>(Func<T> getter)
        {
            string result = "";
            bool succeed = false;
            // On failure the default value is still turned into a string, so the check below
            // replaces it with an empty one. A failed OnlineState read then yields the bare key
            // "OnlineState", which matches no text and no image.
            result = SafeGet<T>(getter, out succeed).ToString();

            if (!succeed)
                result = "";

            return result;
        }

        /// <summary>
        /// Built-in texts keyed by a prefix plus an enum name. Most keys equal the image keys in
        /// imgListState, so one key picks both the text and the picture. Values are written as a
        /// label part and a tooltip part separated by '|'.
        /// </summary>
        private static Dictionary<string, string> m_StateTextDefault = new Dictionary<string, string>();

        static ctrlStatusArea()
        {
            // Example: "OnlineState" + Connecting gives "OnlineStateConnecting", the same name as
            // image 1 in imgListState.
            m_StateTextDefault.Add("OnlineState" + OnlineState.NotConnectedStandby.ToString(), "Nicht verbunden|Der DTM ist bereit für den Aufbau einer Verbindung zum Gerät");
            m_StateTextDefault.Add("OnlineState" + OnlineState.Connecting.ToString(), "Verbinden|Der DTM verbindet sich mit dem Gerät");
            m_StateTextDefault.Add("OnlineState" + OnlineState.ConnectedCheckingDevice.ToString(), "Verbindungsprüfung|Der DTM überprüft die Verbindung zum Gerät");
            m_StateTextDefault.Add("OnlineState" + OnlineState.ConnectedOnline.ToString(), "Verbunden|Der DTM ist mit dem Gerät verbunden");
            m_StateTextDefault.Add("OnlineState" + OnlineState.Disconnecting.ToString(), "Trennen|Der DTM trennt die Verbindung mit dem Gerät");
            m_StateTextDefault.Add("OnlineState" + OnlineState.NotConnectedDisturbed.ToString(), "Gestört|Der DTM ist nicht mit dem Gerät verbunden: Falscher Gerätetyp gefunden oder Verbindungsabruch");
            m_StateTextDefault.Add("OnlineState" + OnlineState.NotConnectedInactive.ToString(), "Getrennt|Der DTM ist nicht mit dem Gerät verbunden");

            m_StateTextDefault.Add("DataSource" + DataSource.InstanceDataSet.ToString(), "Instanz-Daten");
            m_StateTextDefault.Add("DataSource" + DataSource.InstanceDatasetLocked.ToString(), "Instanz-Daten gesperrt");
            m_StateTextDefault.Add("DataSource" + DataSource.Device.ToString(), "Gerät");
            m_StateTextDefault.Add("DataSource" + DataSource.DeviceLocked.ToString(), "Gerät gesperrt");
            m_StateTextDefault.Add("DataSource" + DataSource.Both.ToString(), "Gerät und Instanz-Daten");
            m_StateTextDefault.Add("DataSource" + DataSource.BothLocked.ToString(), "Gerät und Instanz-Daten gesperrt");

            // These two keys are chosen by UpdateDatasetState rather than built from an enum.
            m_StateTextDefault.Add("DataSetStateEqualDevice", "|DTM Datensatz synchron mit Gerätedatensatz");
            m_StateTextDefault.Add("DataSetStateUnequalDevice", "|DTM Datensatz ungleich Gerätedatensatz");

            m_StateTextDefault.Add("ParametersSummaryState" + ParametersSummaryState.Uncertain.ToString(), "|Unsicher");
            m_StateTextDefault.Add("ParametersSummaryState" + ParametersSummaryState.Invalid.ToString(), "|Ungültig");
            m_StateTextDefault.Add("ParametersSummaryState" + ParametersSummaryState.Modified.ToString(), "|Verändert");
            // Okay has an empty text and no image in imgListState, so its label shows nothing and
            // falls back to the default width.
            m_StateTextDefault.Add("ParametersSummaryState" + ParametersSummaryState.Okay.ToString(), "");

            // Keys picked by UpdateServiceMode; neither has an image in imgListState, so only text
            // can show.
            m_StateTextDefault.Add("ServieModeActive", "Servicemode");
            m_StateTextDefault.Add("ServieModeNotActive", "");
        }

        /// <summary>
        /// Per-instance texts used for display; SetLanguage replaces the dictionary as a whole.
        /// </summary>
        private Dictionary<string, string> m_StateText;

        /// <summary>
        /// Width that fixed-size labels return to when they have neither an image nor text.
        /// </summary>
        private int m_DefaultWidth;

        private IPACTwareKernel m_PWBO;
        private IPACTwareGUIThreadInvoker m_GUIThreadInvoker;
        private string m_SystemTag = "";
        private IUiStatusFacade m_UiStatus;

        /// <summary>
        /// Index 0 or 1 into imgListCommunication, flipped on each toggle to animate the progress
        /// icon.
        /// </summary>
        private int m_CommInProgressTickCount;
        /// <summary>
        /// Last diagnosis item accepted for this node, kept so SetLanguage can redraw it.
        /// </summary>
        private PACTwareDiagnosisDataItem m_DiagnosisItem;

        public ctrlStatusArea(IPACTwareKernel pwbo, IPACTwareGUIThreadInvoker guithreadinvoker, string systemtag)
        {
            InitializeComponent();

            m_PWBO = pwbo;
            m_GUIThreadInvoker = guithreadinvoker;
            m_SystemTag = systemtag;

            // The timer only starts once UpdateCommunicationInProgress sees communication in
            // progress.
            this.communicationIconTimer.Tick += new EventHandler(HandleCommunicationIconTimerTick);

            // The built-in texts apply until a language is set.
            m_StateText = new Dictionary<string, string>(m_StateTextDefault);

            // Read after InitializeComponent, so it holds the connection label's designer width,
            // which is 22 in the designer.
            m_DefaultWidth = toolstripConnectionState.Width;
        }

        public void Initialize(PWUtil5.clsLanguage language, IUiStatusFacade uiStatus)
        {
            m_UiStatus = uiStatus;

            // Subscribing needs m_UiStatus to be set first, because ConnectEvents does nothing
            // while it is null.
            ConnectEvents(true);

            // Without a language, the built-in texts copied in the constructor stay in use.
            if (language != null)
                SetLanguage(language);
        }

        public void SetLanguage(PWUtil5.clsLanguage language)
        {
            // The control's Name is the section the texts are looked up under.
            var section = this.Name;

            m_StateText = new Dictionary<string, string>();
            foreach (var kvp in m_StateTextDefault)
            {
                // Each key is looked up with its built-in text passed along, so the new dictionary
                // has exactly the keys of m_StateTextDefault.
                m_StateText.Add(kvp.Key, language.GetString(section, kvp.Key, kvp.Value));
            }

            // Every label is redrawn so the new texts show at once; the diagnosis label reuses the
            // stored item.
            UpdateConnectionState();
            UpdateCommunicationInProgress();
            UpdateDataSource();
            UpdateDatasetState();
            UpdateSummarizedParameterState();
            UpdateServiceMode();
            UpdateDiagnosisState(this.m_DiagnosisItem);
        }

        private Image GetImage(string name)
        {
            Image image = null;

            // Keys without an image, such as ServieModeActive or the empty key, give null rather
            // than throwing.
            if (imgListState.Images.ContainsKey(name))
            {
                image = imgListState.Images[name];
            }

            return image;
        }

        private void UpdateStateValue(ToolStripStatusLabel lbl, string key, string tooltiptext = null, Image stateimage = null)
        {
            if (!this.IsDisposed)
            {
                // Calls from other threads are queued with BeginInvoke and return at once; the
                // queued call runs this method again on the GUI thread.
                if (m_GUIThreadInvoker.InvokeRequired)
                {
                    m_GUIThreadInvoker.BeginInvoke(new Action<ToolStripStatusLabel, string, string, Image>(UpdateStateValue), new object[] { lbl, key, tooltiptext, stateimage });
                }
                else
                {
                    string stateText = "";
                    // An explicitly passed image wins; otherwise the key picks the image as well
                    // as the text.
                    if (stateimage == null)
                        stateimage = GetImage(key);

                    // Unknown keys, including the empty key, leave the text empty.
                    if (m_StateText.ContainsKey(key))
                        stateText = m_StateText[key];

                    // Each image is a copy of its own, so the one it replaces is disposed.
                    Image oldimage = lbl.Image;
                    lbl.Image = stateimage;
                    if (oldimage != null && oldimage != stateimage)
                        oldimage.Dispose();
                    // stateText is passed by ref, so the tooltip below gets whatever NextString
                    // leaves in it. Texts such as "|Unsicher" have an empty label part before the
                    // '|'.
                    lbl.Text = PWUtil5.clsStringUtil.NextString(ref stateText, "|");
                    if (tooltiptext == null)
                        lbl.ToolTipText = stateText;
                    else
                        lbl.ToolTipText = tooltiptext;

                    // A label with neither an image nor text is fixed to m_DefaultWidth so it
                    // keeps its place in the strip. Example: ParametersSummaryStateOkay gives no
                    // image and empty text.
                    if (stateimage == null && string.IsNullOrEmpty(lbl.Text))
                        lbl.AutoSize = false;
                    else
                        lbl.AutoSize = true;

                    if (lbl.AutoSize == false)
                    {
                        lbl.Width = m_DefaultWidth;
                    }
                }
            }
        }

        private void ConnectEvents(bool connect)
        {
            // With no facade there is nothing to attach or detach, so a Dispose before Initialize
            // skips this block.
            if (m_UiStatus != null)
            {
                if (connect)
                {
                    m_UiStatus.CommunicationInProgressChanged += UiStatus_CommunicationInProgressChanged;
                    m_UiStatus.DataSourceChanged += UiStatus_DataSourceChanged;
                    m_UiStatus.ModifiedInDtmChanged += UiStatus_ModifiedInDtmChanged;
                    m_UiStatus.ModifiedInDeviceChanged += UiStatus_ModifiedInDeviceChanged;
                    m_UiStatus.ParametersSummaryStateChanged += UiStatus_ParametersSummaryStateChanged;
                    m_UiStatus.OnlineStateChanged += UiStatus_OnlineStateChanged;
                    m_UiStatus.ServiceModeActiveChanged += HandleServiceModeActiveChanged;

                    // The diagnosis event comes from the kernel, not the facade, and is only wired
                    // when a kernel was passed in.
                    if (m_PWBO != null)
                        m_PWBO.Diagnosis.ProjectNodeDiagnosisUpdateEvent += new EventHandler<PACTwareEventDiagnosisDataItemArgs>(Diagnosis_ProjectNodeDiagnosisUpdateEvent);
                }
                else
                {
                    // Stopping the timer here keeps it from animating the icon after the handlers
                    // are gone.
                    if (communicationIconTimer.Enabled)
                        communicationIconTimer.Stop();

                    m_UiStatus.CommunicationInProgressChanged -= UiStatus_CommunicationInProgressChanged;
                    m_UiStatus.DataSourceChanged -= UiStatus_DataSourceChanged;
                    m_UiStatus.ModifiedInDtmChanged -= UiStatus_ModifiedInDtmChanged;
                    m_UiStatus.ModifiedInDeviceChanged -= UiStatus_ModifiedInDeviceChanged;
                    m_UiStatus.ParametersSummaryStateChanged -= UiStatus_ParametersSummaryStateChanged;
                    m_UiStatus.OnlineStateChanged -= UiStatus_OnlineStateChanged;
                    m_UiStatus.ServiceModeActiveChanged -= HandleServiceModeActiveChanged;

                    if (m_PWBO != null)
                        m_PWBO.Diagnosis.ProjectNodeDiagnosisUpdateEvent -= new EventHandler<PACTwareEventDiagnosisDataItemArgs>(Diagnosis_ProjectNodeDiagnosisUpdateEvent);

                }
            }
        }

        private void UpdateCommunicationInProgress()
        {
            if (m_UiStatus != null && !this.IsDisposed)
            {
                if (m_GUIThreadInvoker.InvokeRequired)
                {
                    // Unlike UpdateStateValue, this uses Invoke, so the caller blocks until the
                    // GUI thread has updated the icon.
                    m_GUIThreadInvoker.Invoke(new Action(UpdateCommunicationInProgress));
                }
                else
                {
                    bool succeed = false;
                    // A failed read leaves the icon and the timer as they are.
                    var communicationInProgress = SafeGet(() => { return m_UiStatus.CommunicationInProgress; }, out succeed);
                    if (succeed)
                    {
                        if (communicationInProgress)
                        {
                            // The first frame shows now, and the 1000 ms timer keeps flipping
                            // between the two images. Example: the count goes from 0 to 1 here and
                            // back to 0 on the next tick.
                            this.m_CommInProgressTickCount = (this.m_CommInProgressTickCount + 1) % 2;
                            this.toolstripCommunicationInProgress.Image = this.imgListCommunication.Images[this.m_CommInProgressTickCount];
                            this.communicationIconTimer.Start();
                        }
                        else
                        {
                            this.communicationIconTimer.Stop();
                            // Clearing the image removes the icon when communication ends.
                            this.toolstripCommunicationInProgress.Image = null;
                        }
                    }
                }
            }
        }

        private void UpdateConnectionState()
        {
            if (m_UiStatus != null)
            {
                // Example: ConnectedOnline gives the key "OnlineStateConnectedOnline", which
                // selects both image 3 and its text.
                UpdateStateValue(this.toolstripConnectionState,
                    "OnlineState" + SafeGetToString(() => { return m_UiStatus.OnlineState; }),
                    null
                    );
            }
        }

        private void UpdateDataSource()
        {
            if (m_UiStatus != null)
            {
                // A failed read gives the bare key "DataSource", which matches no text or image,
                // so the label becomes an empty default-width box.
                UpdateStateValue(this.toolstripDataSource,
                    "DataSource" + SafeGetToString(() => { return m_UiStatus.DataSource; }),
                    null
                    );
            }
        }

        private void UpdateServiceMode()
        {
            if (m_UiStatus != null)
            {
                string msgkey = "";
                bool succeed = false;
                bool serviceModeIsActive = SafeGet(() => { return m_UiStatus.ServiceModeIsActive; }, out succeed);
                string descriptor = null;

                // If the flag cannot be read, the key stays empty and no text is shown.
                if (succeed)
                    msgkey = serviceModeIsActive ? "ServieModeActive" : "ServieModeNotActive";

                // When readable, the descriptor replaces the keyed tooltip; null lets
                // UpdateStateValue use the key's own text.
                descriptor = SafeGet(() => { return m_UiStatus.ServiceModeDescriptor; }, out succeed);
                if (!succeed) descriptor = null;

                UpdateStateValue(this.toolstripServiceMode,
                    msgkey,
                    descriptor
                    );
            }
        }

        private void UpdateDatasetState()
        {
            if (m_UiStatus != null)
            {
                bool succeed = false;
                string msgkey = "";
                ModificationInDtm modifiedInDTM;
                // Starts at No, though it is only used when both reads below succeed.
                ModificationInDevice modifiedInDevice = ModificationInDevice.No;

                modifiedInDTM = SafeGet(() => { return m_UiStatus.ModifiedInDtm; }, out succeed);
                if (succeed)
                {
                    // A missing device value counts as a failed read and leaves the key empty.
                    if (m_UiStatus.ModifiedInDevice.HasValue)
                    {
                        modifiedInDevice = SafeGet(() => { return m_UiStatus.ModifiedInDevice.Value; }, out succeed);
                    }
                    else
                        succeed = false;
                }

                if (succeed)
                {
                    // A device-side change means unequal, whatever the DTM side says.
                    if (modifiedInDevice == ModificationInDevice.Yes)
                    {
                        msgkey = "DataSetStateUnequalDevice";
                    }
                    else if (modifiedInDevice == ModificationInDevice.No)
                    {
                        // With the device unchanged, DownloadToDevice means equal, and
                        // UploadedModifiedFromDevice or Yes mean unequal. Any other value leaves
                        // the key empty and the label blank.
                        switch (modifiedInDTM)
                        {
                            case ModificationInDtm.DownloadToDevice:
                                msgkey = "DataSetStateEqualDevice";
                                break;
                            case ModificationInDtm.UploadedModifiedFromDevice:
                            case ModificationInDtm.Yes:
                                msgkey = "DataSetStateUnequalDevice";
                                break;
                        }
                    }
                }

                UpdateStateValue(this.toolstripDatasetState,
                    msgkey,
                    null
                    );
            }
        }

        private void UpdateSummarizedParameterState()
        {
            if (m_UiStatus != null)
            {
                // Example: Invalid gives "ParametersSummaryStateInvalid", which selects image 16,
                // an empty label and the tooltip after the '|'.
                UpdateStateValue(this.toolstripParameterState,
                    "ParametersSummaryState" + SafeGetToString(() => { return m_UiStatus.ParameterSummaryState; }),
                    null
                    );
            }
        }

        private void UpdateDiagnosisState(PACTwareDiagnosisDataItem item)
        {
            // Items for other nodes are ignored; null is accepted and resets the label to the
            // undefined state.
            if (item == null || item.Node.Id == m_SystemTag)
            {
                string tooltiptext = "";
                Image stateimage = null;
                // Stored before drawing so SetLanguage can repeat the last update.
                this.m_DiagnosisItem = item;
                if (item != null)
                {
                    // The tooltip reads as the state text, " - ", then the timestamp's short date
                    // and long time.
                    tooltiptext = string.Format("{0} - {1} {2}", PWUtil5.DiagnosisInfo.GetText(item.State), item.TimeStamp.ToShortDateString(), item.TimeStamp.ToLongTimeString());
                    stateimage = PWUtil5.DiagnosisInfo.GetIcon(item.State).ToBitmap();
                }
                else
                {
                    stateimage = PWUtil5.DiagnosisInfo.GetIcon(PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisState.UndefinedState).ToBitmap();
                    tooltiptext = PWUtil5.DiagnosisInfo.GetText(PWID.Enumerations.PACTwareEnumProjectNodeDiagnosisState.UndefinedState);
                }


                // The empty key matches no text, so the label shows only the image and the tooltip
                // given here.
                UpdateStateValue(this.toolstripDiagnosis,
                    "",
                    tooltiptext,
                    stateimage
                    );
            }
        }

        private void HandleCommunicationIconTimerTick(object sender, EventArgs e)
        {
            // Alternates 0 and 1 on each tick; as a Windows Forms timer, it runs on the GUI
            // thread.
            this.m_CommInProgressTickCount = (this.m_CommInProgressTickCount + 1) % 2;
            this.toolstripCommunicationInProgress.Image = this.imgListCommunication.Images[this.m_CommInProgressTickCount];
        }

        private void HandleServiceModeActiveChanged(bool serviceModeIsActive, string descriptor)
        {
            // The arguments are ignored; the current values are read again from the facade.
            UpdateServiceMode();
        }

        private void UiStatus_CommunicationInProgressChanged(Guid dtmSystemTag, bool isCommunicating)
        {
            UpdateCommunicationInProgress();
        }

        private void UiStatus_DataSourceChanged(DataSource newDataSource)
        {
            UpdateDataSource();
        }

        private void UiStatus_ModifiedInDeviceChanged(Guid dtmSystemTag, bool modifiedOnline)
        {
            // Both modification events update the same label, because its state depends on the
            // device side and the DTM side together.
            UpdateDatasetState();
        }

        private void UiStatus_ModifiedInDtmChanged(Guid dtmSystemTag, bool modifiedInDtm)
        {
            UpdateDatasetState();
        }

        private void UiStatus_ParametersSummaryStateChanged(ParametersSummaryState newSummaryState)
        {
            UpdateSummarizedParameterState();
        }

        private void UiStatus_OnlineStateChanged(Guid dtmSystemTag, OnlineState onlineState, CommunicationError error)
        {
            UpdateConnectionState();
        }

        private void Diagnosis_ProjectNodeDiagnosisUpdateEvent(object sender, PACTwareEventDiagnosisDataItemArgs e)
        {
            // The node filter in UpdateDiagnosisState decides whether this item applies to this
            // control.
            UpdateDiagnosisState(e.DataItem);
        }
    }
}
