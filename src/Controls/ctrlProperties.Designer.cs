namespace PWDO_FDT.Controls
{
#pragma warning disable 0108

    partial class ctrlProperties
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_Language != null)
                {
                    m_Language.Dispose();
                }
            }

            m_Language = null;
            m_MainLanguage = null;

            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblModuleDesc = new System.Windows.Forms.Label();
            this.lblModule = new System.Windows.Forms.Label();
            this.tabData = new System.Windows.Forms.TabControl();
            this.TabPage1 = new System.Windows.Forms.TabPage();
            this.TabPage2 = new System.Windows.Forms.TabPage();
            this.txtDesc = new System.Windows.Forms.TextBox();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtChangeDate = new System.Windows.Forms.TextBox();
            this.txtCreationDate = new System.Windows.Forms.TextBox();
            this.lblProjectOnly = new System.Windows.Forms.Label();
            this.imgCompany = new System.Windows.Forms.PictureBox();
            this.lblLastChanged = new System.Windows.Forms.Label();
            this.lblGenerated = new System.Windows.Forms.Label();
            this.panelButtons = new PWUtil5.ButtonLibrary.ButtonBar();
            this.btClose = new PWUtil5.ButtonLibrary.CommandButton();
            this.ctrlDTMVersionInfo = new PWDO_FDT.Controls.ctrlDTMVersionInfo();
            this.tabData.SuspendLayout();
            this.TabPage1.SuspendLayout();
            this.TabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgCompany)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblModuleDesc
            // 
            this.lblModuleDesc.BackColor = System.Drawing.SystemColors.Control;
            this.lblModuleDesc.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblModuleDesc.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblModuleDesc.Location = new System.Drawing.Point(12, 21);
            this.lblModuleDesc.Name = "lblModuleDesc";
            this.lblModuleDesc.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblModuleDesc.Size = new System.Drawing.Size(85, 17);
            this.lblModuleDesc.TabIndex = 49;
            // 
            // lblModule
            // 
            this.lblModule.BackColor = System.Drawing.SystemColors.Control;
            this.lblModule.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblModule.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblModule.Location = new System.Drawing.Point(12, 5);
            this.lblModule.Name = "lblModule";
            this.lblModule.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblModule.Size = new System.Drawing.Size(49, 17);
            this.lblModule.TabIndex = 48;
            // 
            // tabData
            // 
            this.tabData.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.tabData.Controls.Add(this.TabPage1);
            this.tabData.Controls.Add(this.TabPage2);
            this.tabData.Location = new System.Drawing.Point(4, 4);
            this.tabData.Name = "tabData";
            this.tabData.SelectedIndex = 0;
            this.tabData.Size = new System.Drawing.Size(566, 376);
            this.tabData.TabIndex = 8;
            // 
            // TabPage1
            // 
            this.TabPage1.Controls.Add(this.ctrlDTMVersionInfo);
            this.TabPage1.Location = new System.Drawing.Point(4, 22);
            this.TabPage1.Name = "TabPage1";
            this.TabPage1.Size = new System.Drawing.Size(558, 350);
            this.TabPage1.TabIndex = 0;
            this.TabPage1.Text = "DTM Info";
            // 
            // ctrlDTMVersionInfo
            // 
            this.ctrlDTMVersionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlDTMVersionInfo.Location = new System.Drawing.Point(0, 0);
            this.ctrlDTMVersionInfo.Name = "ctrlDTMVersionInfo";
            this.ctrlDTMVersionInfo.Size = new System.Drawing.Size(558, 350);
            this.ctrlDTMVersionInfo.TabIndex = 0;
            // 
            // TabPage2
            // 
            this.TabPage2.Controls.Add(this.txtDesc);
            this.TabPage2.Controls.Add(this.lblComment);
            this.TabPage2.Controls.Add(this.txtChangeDate);
            this.TabPage2.Controls.Add(this.txtCreationDate);
            this.TabPage2.Controls.Add(this.lblProjectOnly);
            this.TabPage2.Controls.Add(this.imgCompany);
            this.TabPage2.Controls.Add(this.lblLastChanged);
            this.TabPage2.Controls.Add(this.lblGenerated);
            this.TabPage2.Location = new System.Drawing.Point(4, 22);
            this.TabPage2.Name = "TabPage2";
            this.TabPage2.Size = new System.Drawing.Size(558, 350);
            this.TabPage2.TabIndex = 1;
            this.TabPage2.Text = "Historie";
            this.TabPage2.Visible = false;
            // 
            // txtDesc
            // 
            this.txtDesc.AcceptsReturn = true;
            this.txtDesc.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.txtDesc.BackColor = System.Drawing.SystemColors.Window;
            this.txtDesc.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.txtDesc.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtDesc.Location = new System.Drawing.Point(119, 84);
            this.txtDesc.MaxLength = 0;
            this.txtDesc.Multiline = true;
            this.txtDesc.Name = "txtDesc";
            this.txtDesc.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDesc.Size = new System.Drawing.Size(437, 262);
            this.txtDesc.TabIndex = 34;
            this.txtDesc.Tag = "NOLANG";
            this.txtDesc.TextChanged += new System.EventHandler(this.txtDesc_TextChanged);
            // 
            // lblComment
            // 
            this.lblComment.BackColor = System.Drawing.SystemColors.Control;
            this.lblComment.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblComment.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblComment.Location = new System.Drawing.Point(8, 88);
            this.lblComment.Name = "lblComment";
            this.lblComment.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblComment.Size = new System.Drawing.Size(94, 17);
            this.lblComment.TabIndex = 18;
            this.lblComment.Text = "Kommentar";
            // 
            // txtChangeDate
            // 
            this.txtChangeDate.BackColor = System.Drawing.SystemColors.Control;
            this.txtChangeDate.Location = new System.Drawing.Point(119, 27);
            this.txtChangeDate.Name = "txtChangeDate";
            this.txtChangeDate.ReadOnly = true;
            this.txtChangeDate.Size = new System.Drawing.Size(132, 20);
            this.txtChangeDate.TabIndex = 38;
            this.txtChangeDate.TabStop = false;
            // 
            // txtCreationDate
            // 
            this.txtCreationDate.BackColor = System.Drawing.SystemColors.Control;
            this.txtCreationDate.Location = new System.Drawing.Point(119, 3);
            this.txtCreationDate.Name = "txtCreationDate";
            this.txtCreationDate.ReadOnly = true;
            this.txtCreationDate.Size = new System.Drawing.Size(132, 20);
            this.txtCreationDate.TabIndex = 37;
            this.txtCreationDate.TabStop = false;
            // 
            // lblProjectOnly
            // 
            this.lblProjectOnly.BackColor = System.Drawing.SystemColors.Control;
            this.lblProjectOnly.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblProjectOnly.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblProjectOnly.Location = new System.Drawing.Point(6, 58);
            this.lblProjectOnly.Name = "lblProjectOnly";
            this.lblProjectOnly.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblProjectOnly.Size = new System.Drawing.Size(400, 18);
            this.lblProjectOnly.TabIndex = 36;
            this.lblProjectOnly.Text = "Eingaben, die Sie auf dieser Seite machen, werden nicht im Gerät gespeichert.";
            this.lblProjectOnly.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // imgCompany
            // 
            this.imgCompany.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgCompany.Cursor = System.Windows.Forms.Cursors.Default;
            this.imgCompany.Location = new System.Drawing.Point(520, 8);
            this.imgCompany.Name = "imgCompany";
            this.imgCompany.Size = new System.Drawing.Size(32, 32);
            this.imgCompany.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgCompany.TabIndex = 47;
            this.imgCompany.TabStop = false;
            // 
            // lblLastChanged
            // 
            this.lblLastChanged.BackColor = System.Drawing.SystemColors.Control;
            this.lblLastChanged.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblLastChanged.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblLastChanged.Location = new System.Drawing.Point(6, 28);
            this.lblLastChanged.Name = "lblLastChanged";
            this.lblLastChanged.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblLastChanged.Size = new System.Drawing.Size(119, 30);
            this.lblLastChanged.TabIndex = 19;
            this.lblLastChanged.Text = "Letzte Änderung";
            // 
            // lblGenerated
            // 
            this.lblGenerated.BackColor = System.Drawing.SystemColors.Control;
            this.lblGenerated.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblGenerated.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblGenerated.Location = new System.Drawing.Point(6, 8);
            this.lblGenerated.Name = "lblGenerated";
            this.lblGenerated.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblGenerated.Size = new System.Drawing.Size(119, 16);
            this.lblGenerated.TabIndex = 17;
            this.lblGenerated.Text = "Erfasst";
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btClose);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 379);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(576, 33);
            this.panelButtons.TabIndex = 9;
            this.panelButtons.UseMaxLeftOffset = false;
            // 
            // btClose
            // 
            this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btClose.BackColor = System.Drawing.SystemColors.Control;
            this.btClose.Cursor = System.Windows.Forms.Cursors.Default;
            this.btClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btClose.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btClose.Location = new System.Drawing.Point(488, 6);
            this.btClose.Name = "btClose";
            this.btClose.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btClose.Size = new System.Drawing.Size(80, 22);
            this.btClose.TabIndex = 6;
            this.btClose.Text = "&Schließen";
            this.btClose.UseVisualStyleBackColor = false;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // ctrlProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.tabData);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Location = new System.Drawing.Point(0, 52);
            this.Name = "ctrlProperties";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Size = new System.Drawing.Size(576, 412);
            this.tabData.ResumeLayout(false);
            this.TabPage1.ResumeLayout(false);
            this.TabPage2.ResumeLayout(false);
            this.TabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgCompany)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public System.Windows.Forms.ToolTip ToolTip;
        internal System.Windows.Forms.Label lblModuleDesc;
        internal System.Windows.Forms.Label lblModule;
        internal System.Windows.Forms.TabControl tabData;
        internal System.Windows.Forms.TabPage TabPage1;
        internal System.Windows.Forms.TabPage TabPage2;
        internal System.Windows.Forms.TextBox txtDesc;
        internal System.Windows.Forms.Label lblProjectOnly;
        internal System.Windows.Forms.PictureBox imgCompany;
        internal System.Windows.Forms.Label lblLastChanged;
        internal System.Windows.Forms.Label lblGenerated;
        internal System.Windows.Forms.Label lblComment;
        internal System.Windows.Forms.TextBox txtCreationDate;
        internal System.Windows.Forms.TextBox txtChangeDate;
        internal PWDO_FDT.Controls.ctrlDTMVersionInfo ctrlDTMVersionInfo;
        internal PWUtil5.ButtonLibrary.ButtonBar panelButtons;
        internal PWUtil5.ButtonLibrary.CommandButton btClose;
    }
#pragma warning restore 0108
}
