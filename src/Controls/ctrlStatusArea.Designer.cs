using System.Windows.Forms;
namespace PWDO_FDT.Controls
{
    partial class ctrlStatusArea
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolstripConnectionState;
        private System.Windows.Forms.ImageList imgListState;
        private System.Windows.Forms.ToolStripStatusLabel toolstripCommunicationInProgress;
        private System.Windows.Forms.Timer communicationIconTimer;
        private System.Windows.Forms.ImageList imgListCommunication;
        private System.Windows.Forms.ToolStripStatusLabel toolstripDataSource;
        private System.Windows.Forms.ToolStripStatusLabel toolstripDatasetState;
        private System.Windows.Forms.ToolStripStatusLabel toolstripParameterState;
        private System.Windows.Forms.ToolStripStatusLabel toolstripServiceMode;
        private ToolStripStatusLabel toolstripDiagnosis;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ConnectEvents(false);
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }
            this.m_PWBO = null;
            this.m_UiStatus = null;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlStatusArea));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolstripConnectionState = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolstripCommunicationInProgress = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolstripDataSource = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolstripDatasetState = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolstripParameterState = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolstripServiceMode = new System.Windows.Forms.ToolStripStatusLabel();
            this.communicationIconTimer = new System.Windows.Forms.Timer(this.components);
            this.imgListState = new System.Windows.Forms.ImageList(this.components);
            this.imgListCommunication = new System.Windows.Forms.ImageList(this.components);
            this.toolstripDiagnosis = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolstripConnectionState,
            this.toolstripCommunicationInProgress,
            this.toolstripDataSource,
            this.toolstripDatasetState,
            this.toolstripParameterState,
            this.toolstripServiceMode,
            this.toolstripDiagnosis});
            this.statusStrip.Location = new System.Drawing.Point(0, 0);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.statusStrip.ShowItemToolTips = true;
            this.statusStrip.Size = new System.Drawing.Size(606, 26);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 0;
            // 
            // toolstripConnectionState
            // 
            this.toolstripConnectionState.AutoSize = false;
            this.toolstripConnectionState.BackColor = System.Drawing.SystemColors.Control;
            this.toolstripConnectionState.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolstripConnectionState.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolstripConnectionState.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.toolstripConnectionState.Name = "toolstripConnectionState";
            this.toolstripConnectionState.Padding = new System.Windows.Forms.Padding(1);
            this.toolstripConnectionState.Size = new System.Drawing.Size(22, 22);
            // 
            // toolstripCommunicationInProgress
            // 
            this.toolstripCommunicationInProgress.AutoSize = false;
            this.toolstripCommunicationInProgress.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolstripCommunicationInProgress.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolstripCommunicationInProgress.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolstripCommunicationInProgress.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.toolstripCommunicationInProgress.Name = "toolstripCommunicationInProgress";
            this.toolstripCommunicationInProgress.Padding = new System.Windows.Forms.Padding(1);
            this.toolstripCommunicationInProgress.Size = new System.Drawing.Size(22, 22);
            // 
            // toolstripDataSource
            // 
            this.toolstripDataSource.AutoSize = false;
            this.toolstripDataSource.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolstripDataSource.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolstripDataSource.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.toolstripDataSource.Name = "toolstripDataSource";
            this.toolstripDataSource.Padding = new System.Windows.Forms.Padding(1);
            this.toolstripDataSource.Size = new System.Drawing.Size(22, 22);
            // 
            // toolstripDatasetState
            // 
            this.toolstripDatasetState.AutoSize = false;
            this.toolstripDatasetState.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolstripDatasetState.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolstripDatasetState.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolstripDatasetState.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.toolstripDatasetState.Name = "toolstripDatasetState";
            this.toolstripDatasetState.Padding = new System.Windows.Forms.Padding(1);
            this.toolstripDatasetState.Size = new System.Drawing.Size(22, 22);
            // 
            // toolstripParameterState
            // 
            this.toolstripParameterState.AutoSize = false;
            this.toolstripParameterState.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolstripParameterState.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolstripParameterState.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolstripParameterState.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.toolstripParameterState.Name = "toolstripParameterState";
            this.toolstripParameterState.Padding = new System.Windows.Forms.Padding(1);
            this.toolstripParameterState.Size = new System.Drawing.Size(22, 22);
            // 
            // toolstripServiceMode
            // 
            this.toolstripServiceMode.AutoSize = false;
            this.toolstripServiceMode.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolstripServiceMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolstripServiceMode.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolstripServiceMode.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.toolstripServiceMode.Name = "toolstripServiceMode";
            this.toolstripServiceMode.Padding = new System.Windows.Forms.Padding(1);
            this.toolstripServiceMode.Size = new System.Drawing.Size(22, 22);
            // 
            // communicationIconTimer
            // 
            this.communicationIconTimer.Interval = 1000;
            // 
            // imgListState
            // 
            this.imgListState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListState.ImageStream")));
            this.imgListState.TransparentColor = System.Drawing.Color.Transparent;
            this.imgListState.Images.SetKeyName(0, "OnlineStateNotConnectedStandby");
            this.imgListState.Images.SetKeyName(1, "OnlineStateConnecting");
            this.imgListState.Images.SetKeyName(2, "OnlineStateConnectedCheckingDevice");
            this.imgListState.Images.SetKeyName(3, "OnlineStateConnectedOnline");
            this.imgListState.Images.SetKeyName(4, "OnlineStateDisconnecting");
            this.imgListState.Images.SetKeyName(5, "OnlineStateNotConnectedDisturbed");
            this.imgListState.Images.SetKeyName(6, "OnlineStateNotConnectedInactive");
            this.imgListState.Images.SetKeyName(7, "DataSourceInstanceDataSet");
            this.imgListState.Images.SetKeyName(8, "DataSourceInstanceDatasetLocked");
            this.imgListState.Images.SetKeyName(9, "DataSourceDevice");
            this.imgListState.Images.SetKeyName(10, "DataSourceDeviceLocked");
            this.imgListState.Images.SetKeyName(11, "DataSourceBoth");
            this.imgListState.Images.SetKeyName(12, "DataSourceBothLocked");
            this.imgListState.Images.SetKeyName(13, "DataSetStateEqualDevice");
            this.imgListState.Images.SetKeyName(14, "DataSetStateUnequalDevice");
            this.imgListState.Images.SetKeyName(15, "ParametersSummaryStateModified");
            this.imgListState.Images.SetKeyName(16, "ParametersSummaryStateInvalid");
            this.imgListState.Images.SetKeyName(17, "ParametersSummaryStateUncertain");
            // 
            // imgListCommunication
            // 
            this.imgListCommunication.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListCommunication.ImageStream")));
            this.imgListCommunication.TransparentColor = System.Drawing.Color.Transparent;
            this.imgListCommunication.Images.SetKeyName(0, "CommunicationProgress.png");
            this.imgListCommunication.Images.SetKeyName(1, "CommunicationProgressRotated.png");
            // 
            // toolstripDiagnosis
            // 
            this.toolstripDiagnosis.AutoSize = false;
            this.toolstripDiagnosis.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolstripDiagnosis.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolstripDiagnosis.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolstripDiagnosis.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.toolstripDiagnosis.Name = "toolstripDiagnosis";
            this.toolstripDiagnosis.Padding = new System.Windows.Forms.Padding(1);
            this.toolstripDiagnosis.Size = new System.Drawing.Size(22, 22);
            // 
            // ctrlStatusArea
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statusStrip);
            this.Name = "ctrlStatusArea";
            this.Size = new System.Drawing.Size(606, 26);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
