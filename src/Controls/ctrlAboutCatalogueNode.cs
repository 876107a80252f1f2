/*
 * Shows information about a catalogue node inside the host window. OnInitialized casts the base
 * Source to a catalogue node and takes the main language from that node's device object. It then
 * builds a language helper for this control, sets the window caption and passes the language and
 * node to the embedded version-info control. A language change first sets the main language's LCID
 * from the base Language, then refreshes the helper and the version-info control. Unload drops the
 * source reference, and Dispose releases the helper.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using PWDO_FDT.Classes;
using PWID.Interfaces;
using PWUtil5;

namespace PWDO_FDT.Controls;

public class ctrlAboutCatalogueNode : ctrlPWBase
{
    private clsCatalogueNode m_Source;

    private clsControlLanguageHelper m_Language;
    private clsLanguage m_MainLanguage;

    private IContainer components;

    public Label lblTitle;

    public Button btOK;

    internal ctrlDTMVersionInfo ctrlDTMVersionInfo;

    public PictureBox picLogo;

    /// <summary>
    /// Refreshes this control's texts through the helper, then the embedded version-info control;
    /// both rely on the objects that OnInitialized creates.
    /// </summary>
    private void SetLanguage()
    {
        m_Language.Update();
        ctrlDTMVersionInfo.SetLanuguage();
    }

    public ctrlAboutCatalogueNode()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }

            m_Language?.Dispose();
        }

        // Both fields are cleared on every call, but the helper is disposed only when disposing is
        // true.
        m_Language = null;
        m_MainLanguage = null;
        base.Dispose(disposing);
    }

    protected override bool OnInitialized()
    {
        bool result = false;
        try
        {
            PWDebug.TraceIn();
            if (base.OnInitialized())
            {
                // The cast requires the source to be a clsCatalogueNode whose DeviceObject is a
                // clsPWDO. Any other type throws, the exception is caught below, and the method
                // returns false.
                IPACTwareCatalogueNode source = (m_Source = (clsCatalogueNode)base.Source);
                m_MainLanguage = ((clsPWDO)source.DeviceObject).PWMainLanguage;
                m_Language = new clsControlLanguageHelper(m_MainLanguage, this);
                // For a node named "X" the caption becomes "X Info".
                base.Wnd.BeginSetCaption(clsGuid.GetGuid(), source.Name + " Info");
                ctrlDTMVersionInfo.SetDtmInfo(m_MainLanguage, source, null);
                result = true;
            }

            PWDebug.TraceOut();
            return result;
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
            return result;
        }
    }

    protected override bool OnUnload()
    {
        bool result = false;
        try
        {
            PWDebug.TraceIn();
            if (base.OnUnload())
            {
                m_Source = null;
                result = true;
            }

            PWDebug.TraceOut();
            return result;
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
            return result;
        }
    }

    protected override void OnLanguage()
    {
        try
        {
            PWDebug.TraceIn();
            base.OnLanguage();
            // m_MainLanguage is set only in OnInitialized; if this runs first, the null reference
            // is caught and shown.
            m_MainLanguage.SetLanguageLcid(base.Language);
            SetLanguage();
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
    }

    [DebuggerStepThrough]
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlAboutCatalogueNode));
        this.lblTitle = new System.Windows.Forms.Label();
        this.btOK = new System.Windows.Forms.Button();
        this.picLogo = new System.Windows.Forms.PictureBox();
        this.ctrlDTMVersionInfo = new PWDO_FDT.Controls.ctrlDTMVersionInfo();
        ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
        base.SuspendLayout();
        this.lblTitle.Cursor = System.Windows.Forms.Cursors.Default;
        this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.lblTitle.ForeColor = System.Drawing.SystemColors.ControlText;
        this.lblTitle.Location = new System.Drawing.Point(17, 23);
        this.lblTitle.Name = "lblTitle";
        this.lblTitle.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.lblTitle.Size = new System.Drawing.Size(200, 24);
        this.lblTitle.TabIndex = 14;
        this.lblTitle.Text = "FDT DTM Information";
        this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
        this.btOK.BackColor = System.Drawing.SystemColors.Control;
        this.btOK.CausesValidation = false;
        this.btOK.Cursor = System.Windows.Forms.Cursors.Default;
        this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.btOK.ForeColor = System.Drawing.SystemColors.ControlText;
        this.btOK.Location = new System.Drawing.Point(392, 436);
        this.btOK.Name = "btOK";
        this.btOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.btOK.Size = new System.Drawing.Size(80, 22);
        this.btOK.TabIndex = 1;
        this.btOK.Text = "&OK";
        this.btOK.UseVisualStyleBackColor = false;
        this.picLogo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.picLogo.Cursor = System.Windows.Forms.Cursors.Default;
        this.picLogo.Image = (System.Drawing.Image)resources.GetObject("picLogo.Image");
        this.picLogo.Location = new System.Drawing.Point(312, 0);
        this.picLogo.Name = "picLogo";
        this.picLogo.Size = new System.Drawing.Size(160, 64);
        this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        this.picLogo.TabIndex = 18;
        this.picLogo.TabStop = false;
        this.ctrlDTMVersionInfo.Location = new System.Drawing.Point(8, 70);
        this.ctrlDTMVersionInfo.Name = "ctrlDTMVersionInfo";
        this.ctrlDTMVersionInfo.Size = new System.Drawing.Size(464, 356);
        this.ctrlDTMVersionInfo.TabIndex = 17;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        base.Controls.Add(this.ctrlDTMVersionInfo);
        base.Controls.Add(this.btOK);
        base.Controls.Add(this.lblTitle);
        base.Controls.Add(this.picLogo);
        this.ForeColor = System.Drawing.SystemColors.ControlText;
        base.Name = "ctrlAboutCatalogueNode";
        base.Size = new System.Drawing.Size(480, 468);
        ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
        base.ResumeLayout(false);
    }
}
