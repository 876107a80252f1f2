/*
 * Lists the channels of a channel selector and reports the one the user picks. OnInitialized takes
 * the selector from the base Source, along with its main language. OnLoad fills one row per
 * channel with a running number, the device name (also kept in the row's Tag) and the captions of
 * the channel's children, then selects the first row. OK or a double-click passes the selected
 * row's Tag to SetSelectedChannel and asks the window to unload. Cancel unloads without reporting
 * anything. OnLoad reads m_Source, so it needs OnInitialized to have run first; otherwise the
 * exception is caught and shown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using PWDO_FDT.Classes.Helpers;
using PWID.Interfaces;
using PWUtil5;

namespace PWDO_FDT.Controls;

public class ctrlChannelSelection : ctrlPWBase
{
    private clsDTMChannelSelector m_Source;

    private clsControlLanguageHelper m_Language;
    private clsLanguage m_MainLanguage;

    private IContainer components;

    public Button btCancel;

    public Button btOk;

    public ctrlListView lsvChannel;

    internal ColumnHeader colChannel;

    internal ColumnHeader colChannelId;

    internal ColumnHeader colAssignedTo;

    public ctrlChannelSelection()
    {
        InitializeComponent();
        btOk.Click += btOk_Click;
        btCancel.Click += btCancel_Click;
        lsvChannel.DoubleClick += lsvChannel_DoubleClick;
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

        m_Language = null;
        m_MainLanguage = null;
        base.Dispose(disposing);
    }

    private void SetLanguage()
    {
        // The full type name is passed as the first two arguments of the caption lookup, followed
        // by a fixed text.
        string name = GetType().ToString();
        m_Language.Update();
        base.Wnd.BeginSetCaption(clsGuid.GetGuid(), m_MainLanguage.GetString(name, name, "Kanalauswahl"));
    }

    protected override bool OnInitialized()
    {
        bool result = false;
        try
        {
            PWDebug.TraceIn();
            if (base.OnInitialized())
            {
                m_Source = (clsDTMChannelSelector)base.Source;
                m_MainLanguage = m_Source.PWDO.PWMainLanguage;
                m_Language = new clsControlLanguageHelper(m_MainLanguage, this);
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
            m_MainLanguage.SetLanguageLcid(base.Language);
            SetLanguage();
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }
    }

    private void btOk_Click(object sender, EventArgs e)
    {
        // With no row selected, for example when the list is empty, no channel is reported, but
        // the window still unloads just as it does on Cancel.
        if (lsvChannel.SelectedItems.Count > 0)
        {
            // Tag holds the DeviceName stored in OnLoad. MultiSelect is off, so at most one row
            // can be selected.
            m_Source.SetSelectedChannel(lsvChannel.SelectedItems[0].Tag as string);
        }

        base.Wnd.BeginUnload(clsGuid.GetGuid());
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
        base.Wnd.BeginUnload(clsGuid.GetGuid());
    }

    protected override void OnLoad(EventArgs e)
    {
        try
        {
            PWDebug.TraceIn();
            ListViewItem listViewItem = null;
            int rowNumber = 0;
            // ParentForm is null when the control is not inside a form; Enter and Escape are then
            // not bound to OK and Cancel.
            if (base.ParentForm != null)
            {
                base.ParentForm.AcceptButton = btOk;
                base.ParentForm.CancelButton = btCancel;
            }

            foreach (IPACTwareProjectNode channel in m_Source.ChannelCol)
            {
                // Numbering starts at 1, so the first channel's row shows "1" and the second shows
                // "2".
                rowNumber++;
                listViewItem = lsvChannel.Items.Add(rowNumber.ToString());
                listViewItem.Tag = channel.DeviceName;
                listViewItem.SubItems.Add(channel.DeviceName);
                string text = "";
                foreach (IPACTwareProjectNode item in channel.Children)
                {
                    // The separator goes only between captions: children "A", "B" and "C" give "A;
                    // B; C", and a channel with no children gets an empty column.
                    text = text + ((text != "") ? "; " : "") + item.Caption;
                }

                listViewItem.SubItems.Add(text);
            }

            // With an empty ChannelCol the list stays empty and nothing is selected.
            if (lsvChannel.Items.Count > 0)
                lsvChannel.Items[0].Selected = true;
            PWDebug.TraceOut();
        }
        catch (Exception ex)
        {
            PWDebug.ShowException(ex);
        }

        // base.OnLoad runs after the try/catch, so the Load event still fires if filling the list
        // failed.
        base.OnLoad(e);
    }

    /// <summary>
    /// A double-click on the list does exactly what pressing OK does, including unloading when no
    /// row is selected.
    /// </summary>
    private void lsvChannel_DoubleClick(object sender, EventArgs e)
    {
        btOk_Click(sender, e);
    }

    [DebuggerStepThrough]
    private void InitializeComponent()
    {
        this.btCancel = new System.Windows.Forms.Button();
        this.btOk = new System.Windows.Forms.Button();
        this.lsvChannel = new PWUtil5.ctrlListView();
        this.colChannel = new System.Windows.Forms.ColumnHeader();
        this.colChannelId = new System.Windows.Forms.ColumnHeader();
        this.colAssignedTo = new System.Windows.Forms.ColumnHeader();
        base.SuspendLayout();
        this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
        this.btCancel.BackColor = System.Drawing.SystemColors.Control;
        this.btCancel.Cursor = System.Windows.Forms.Cursors.Default;
        this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.btCancel.ForeColor = System.Drawing.SystemColors.ControlText;
        this.btCancel.Location = new System.Drawing.Point(294, 252);
        this.btCancel.Name = "btCancel";
        this.btCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.btCancel.Size = new System.Drawing.Size(80, 22);
        this.btCancel.TabIndex = 2;
        this.btCancel.Text = "&Abbruch";
        this.btCancel.UseVisualStyleBackColor = false;
        this.btOk.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
        this.btOk.BackColor = System.Drawing.SystemColors.Control;
        this.btOk.Cursor = System.Windows.Forms.Cursors.Default;
        this.btOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.btOk.ForeColor = System.Drawing.SystemColors.ControlText;
        this.btOk.Location = new System.Drawing.Point(204, 252);
        this.btOk.Name = "btOk";
        this.btOk.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.btOk.Size = new System.Drawing.Size(80, 22);
        this.btOk.TabIndex = 1;
        this.btOk.Text = "&OK";
        this.btOk.UseVisualStyleBackColor = false;
        this.lsvChannel.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Top;
        this.lsvChannel.BackColor = System.Drawing.SystemColors.Window;
        this.lsvChannel.Columns.AddRange(new System.Windows.Forms.ColumnHeader[3] { this.colChannel, this.colChannelId, this.colAssignedTo });
        this.lsvChannel.FullRowSelect = true;
        this.lsvChannel.GridLines = true;
        this.lsvChannel.HideSelection = false;
        this.lsvChannel.Location = new System.Drawing.Point(8, 8);
        this.lsvChannel.MultiSelect = false;
        this.lsvChannel.Name = "lsvChannel";
        this.lsvChannel.Size = new System.Drawing.Size(368, 234);
        this.lsvChannel.TabIndex = 0;
        this.lsvChannel.UseCompatibleStateImageBehavior = false;
        this.lsvChannel.View = System.Windows.Forms.View.Details;
        this.colChannel.Text = "Kanal";
        this.colChannel.Width = 58;
        this.colChannelId.Text = "Channel Id";
        this.colChannelId.Width = 70;
        this.colAssignedTo.Text = "assigned to";
        this.colAssignedTo.Width = 236;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        base.Controls.Add(this.lsvChannel);
        base.Controls.Add(this.btCancel);
        base.Controls.Add(this.btOk);
        base.Name = "ctrlChannelSelection";
        base.Size = new System.Drawing.Size(384, 284);
        base.ResumeLayout(false);
    }
}
