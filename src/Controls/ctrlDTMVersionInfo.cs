/*
 * A user control that shows read-only details about a device type and its DTM, taken from a
 * catalogue node and optionally a project node. SetDtmInfo fills the text boxes, scales the device
 * bitmap, lists the variants and finds the component file, either from a manifest under the common
 * program files folder or from the COM registry. The file path is shortened by GetBoundText and
 * shown in full as a tooltip. DoResize stretches the text boxes to their group boxes and runs on
 * every resize and visibility change. SetDtmInfo creates the language helper, so it must run
 * before SetLanuguage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using PWUtil5;
using PWID;
using PWID.Classes;
using PWID.Interfaces;
using PWID.Intern;
using Microsoft.Win32;

using PWDO_FDT.Classes;


namespace PWDO_FDT.Controls
{
	public class ctrlDTMVersionInfo : System.Windows.Forms.UserControl
	{
		#region Lokale private Variablen

		/// <summary>
		/// Stays null until SetDtmInfo creates it. SetLanuguage calls Update on it without a check,
		/// and Dispose releases it.
		/// </summary>
		private clsControlLanguageHelper m_Language = null;

		#endregion

		#region Windows Form Designer

		//UserControl overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}

				if (m_Language != null)
					m_Language.Dispose();
			}
			// Cleared on both dispose paths, including when disposing is false.
			m_Language = null;
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		public System.Windows.Forms.GroupBox frameDtm;
		internal System.Windows.Forms.TextBox txtDtmVersion;
		internal System.Windows.Forms.TextBox txtDtmVendor;
		internal System.Windows.Forms.TextBox txtDtm;
		public  System.Windows.Forms.Label lblDtmVersion;
		public System.Windows.Forms.Label lblDtm;
		public System.Windows.Forms.Label lblDTMVendor;
		
		internal System.Windows.Forms.TextBox txtFdtVersion;
		public System.Windows.Forms.Label lblFDTVersion;
		
		public System.Windows.Forms.GroupBox frameDevice;
		public System.Windows.Forms.TextBox txtVariants;
		public System.Windows.Forms.Label lblVariants;
		internal System.Windows.Forms.TextBox txtVersion;
		public System.Windows.Forms.TextBox txtInfo;
		public System.Windows.Forms.Label lblVendor;
		public System.Windows.Forms.Label lblDevice;
		public System.Windows.Forms.Label lblInfo;
		public System.Windows.Forms.Label lblVersion;
		internal System.Windows.Forms.TextBox txtVendor;
		internal System.Windows.Forms.TextBox txtDevice;
		internal System.Windows.Forms.Panel pnlPicDevice;
		internal System.Windows.Forms.PictureBox picDevice;
		
		internal System.Windows.Forms.TextBox txtComponent;
		public System.Windows.Forms.Label lblComponent;
		
		internal System.Windows.Forms.TextBox txtFile;
		internal System.Windows.Forms.ToolTip ToolTip;
		internal System.Windows.Forms.Panel panelTop;
		internal System.Windows.Forms.Panel panelBottom;
		public System.Windows.Forms.Label lblFile;

		public ctrlDTMVersionInfo() : base()
		{
			
			//This call is required by the Windows Form Designer.
			InitializeComponent();
			
		}
		
		private void DoResize()
		{
			try {
				// Each DTM box ends at the same distance from the frame's right edge as the labels
				// start from its left edge. With a 497 px frame, Left 96 and lblDtm.Left 8, the
				// width is 497 - 96 - 8 = 393.
				txtDtm.Width = frameDtm.Width - txtDtm.Left - lblDtm.Left;
				txtDtmVendor.Width = frameDtm.Width - txtDtmVendor.Left - lblDtm.Left;
				txtDtmVersion.Width = frameDtm.Width - txtDtmVersion.Left - lblDtm.Left;
				txtFdtVersion.Width = frameDtm.Width - txtFdtVersion.Left - lblDtm.Left;
				txtComponent.Width = frameDtm.Width - txtComponent.Left - lblDtm.Left;
				txtFile.Width = frameDtm.Width - txtFile.Left - lblDtm.Left;
				
				// Sets the picture panel flush right, with a right gap equal to its top offset.
				// With a 497 px frame, Top 16 and width 115, Left = 497 - 16 - 115 = 366.
				pnlPicDevice.Left = frameDevice.Width - pnlPicDevice.Top - pnlPicDevice.Width;
				
				// These device boxes stop short of the picture panel by the label margin. With the
				// numbers above, the width is 366 - 96 - 8 = 262.
				txtDevice.Width = pnlPicDevice.Left - txtDevice.Left - lblDevice.Left;
				txtVariants.Width = pnlPicDevice.Left - txtVariants.Left - lblDevice.Left;
				txtVendor.Width = pnlPicDevice.Left - txtVendor.Left - lblDevice.Left;
				txtVersion.Width = pnlPicDevice.Left - txtVersion.Left - lblDevice.Left;
				
				// The info box is below the picture, so it uses the full frame width. Its height
				// runs to the frame bottom minus the label margin: 266 - 140 - 8 = 118.
				txtInfo.Width = frameDevice.Width - txtInfo.Left - lblDevice.Left;
				txtInfo.Height = frameDevice.Height - txtInfo.Top - lblDevice.Left;
			} catch {
			}
		}

		/// <summary>
		/// Shortens text until it fits maxsize minus a 6 px margin by cutting the two characters
		/// around the middle on each pass, then puts " ... " at the cut. Text of 8 characters or
		/// fewer is returned unchanged. A 20-character path that is too wide is next measured as 18
		/// characters with " ... " in the middle, then 16, and so on. Cutting stops at 8
		/// characters, even when the text still does not fit.
		/// </summary>
		private string GetBoundText(string text, int maxsize)
		{
			string result = null;
			SizeF sizeF;
			sizeF = new SizeF();
			Graphics g = null;
			
			g = this.CreateGraphics();
			result = text;
			while (result.Length > 8) {
				// The first pass measures the untouched text, so text that already fits is
				// returned without an ellipsis.
				if (result.Length == text.Length) {
					sizeF = g.MeasureString(result, this.Font);
				} else {
					sizeF = g.MeasureString(result.Substring(0, result.Length / 2) + " ... " + result.Substring(result.Length / 2), this.Font);
				}
				if (sizeF.Width <= maxsize - 6) {
					// Adds " ... " only when at least one cut was made, which matches the string
					// that passed the measurement.
					if (result.Length > 8 & result.Length < text.Length) {
						result = result.Substring(0, result.Length / 2) + " ... " + result.Substring(result.Length / 2);
					}
					break;
				} else {
					result = result.Substring(0, result.Length / 2 - 1) + result.Substring(result.Length / 2 + 1);
				}
			}
			g.Dispose();
			g = null;
			return result;
		}
		
		internal void SetLanuguage()
		{
			m_Language.Update();
		}
		
		/// <summary>
		/// catnode is used without null checks. For the TypeInfoProvider test it is cast with "as"
		/// to clsCatalogueNode, so other node types reach that line as null.
		/// </summary>
		internal void SetDtmInfo(clsLanguage mainlanguage, IPACTwareCatalogueNode catnode, IPACTwareProjectNode prjnode)
		{
			clsCatalogueNode catalogueNode = catnode as clsCatalogueNode;
            string sName = "";
			string sClassGuid = string.Empty;

			// A new helper is built on every call and replaces the reference without disposing the
			// previous one.
			m_Language = new clsControlLanguageHelper(mainlanguage, this, null);

			// When a project node is given, its device name is shown instead of the catalogue
			// name.
			if (prjnode == null) {
				txtDevice.Text = catnode.Name;
			} else {
				txtDevice.Text = prjnode.DeviceName;
			}
			
			// Versionsinfos Gerät
			txtVersion.Text = catnode.DeviceTypeVersionDisplayString();
			txtVendor.Text = catnode.Vendor;
			
			// Geräteinfo
			if (catalogueNode.TypeInfoProvider is OEMFDTContainer.Runtime.ITypeInfoProviderFdt1) {
				clsXml xml = null;
				xml = new clsXml();
				xml.XmlStream = catnode.DeviceTypeId;
                // The device type id is read as XML. Bare "\n" breaks become "\r\n" for the
                // multiline box, and the following Replace collapses the doubled "\r" left by
                // breaks that were already "\r\n". For example, "a\r\nb" becomes "a\r\r\nb" and
                // then "a\r\nb" again.
                txtInfo.Text = xml.GetInformation("fdt:DtmDeviceType/deviceTypeInformation", null, "").Replace("\n", "\r\n").Replace("\r\r", "\r");
			} else {
				txtInfo.Text = catnode.Description;
			}
			
			// Versionsinfos DTM
			txtDtm.Text = catnode.Name;
			txtDtmVendor.Text = catnode.Vendor;
			txtDtmVersion.Text = catnode.DTMVersionDisplayString();
			txtFdtVersion.Text = catnode.SpecVersion;
			
			//
			// privates Bild laden
            //
            if (catnode.DeviceBitmap != null) {
				float fWidth = 0;
				float fHeight = 0;
                float fOriginalHeight = 0;
                float fOriginalWidth = 0;
                fOriginalHeight = catnode.DeviceBitmap.Height;
                fOriginalWidth = catnode.DeviceBitmap.Width;
				// The longer side of the bitmap is fitted to the picture box and the other side
				// keeps the aspect ratio. A 200x100 bitmap in a 115 px box gives 115 x 57.5, and
				// 57.5 rounds to 58. The box keeps this reduced size, so a later call starts from
				// the smaller dimensions.
				if (fOriginalWidth > fOriginalHeight) {
					fWidth = picDevice.Width;
					fHeight = fWidth * fOriginalHeight / fOriginalWidth;
				} else {
					fHeight = picDevice.Height;
					fWidth = fHeight * fOriginalWidth / fOriginalHeight;
				}
				picDevice.Width = Convert.ToInt32(fWidth);
				picDevice.Height = Convert.ToInt32(fHeight);
				picDevice.Image = catnode.DeviceBitmap;
			}
            //
            //Variantensuche. Die Variantenmenge muss dazu auf das Node-Info-Interface
            //gecastet werden.
			//
			if (catnode is IPACTwareCatalogueNodeInfo) {
                //Die Menge der Varianten auslesen
                IPACTwareCatalogueNodeInfo nodeInfo = (IPACTwareCatalogueNodeInfo)catnode;
                string sVariants = "";
                // Puts one variant on each line as "- Name (OrderCode)", leaving out the
                // parentheses when the order code is empty. If there are no variants, the text is
                // empty. Nodes without this interface leave txtVariants unchanged.
                foreach (PACTwareDeviceVariant deviceVariant in nodeInfo.DeviceVariants) {
                    if (!string.IsNullOrEmpty(sVariants)) {
                        sVariants += "\r\n";
                    }
                    sVariants = sVariants + "- " + deviceVariant.Name;
                    if (!string.IsNullOrEmpty(deviceVariant.OrderCode)) {
                        sVariants = sVariants + " (" + deviceVariant.OrderCode + ")";
                    }
                }
                txtVariants.Text = sVariants;
            }
			
			// DTM-Dateiname ermitteln
			sName = "";
			
			if (String.IsNullOrEmpty(catnode.ProgId)) {
				// DTM
				txtComponent.Text = catnode.DtmRootPath;
				// Nodes without a ProgId are located under the FDT\DTMs folder in the common
				// program files, using DtmRootPath.
				string sRoot = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"FDT\DTMs\" + catnode.DtmRootPath);
				string sManifest = System.IO.Path.Combine(sRoot, "DtmConfiguration.manifest");
				if (System.IO.File.Exists(sManifest)) {

					try {
						clsXml xmlObj = new clsXml();
						xmlObj.XmlStream = System.IO.File.ReadAllText(sManifest);
						XmlElement xmlNode = xmlObj.GetFirstElement("//x:DtmConfigurationManifest/x:DtmDeviceModel/x:AssemblyName", null);
						if (xmlNode != null) {
							System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(xmlNode.InnerText);
							sName = System.IO.Path.Combine(sRoot, assemblyName.Name) + ".dll";
						}
					} catch {}
				}
			} else {
				// COM
				txtComponent.Text = catnode.ProgId;
				// Looks up the registered class id for the ProgId under HKEY_CLASSES_ROOT. The
				// InprocServer32 CodeBase value is read first, and if it is empty, the value read
				// with an empty value name is used.
				sClassGuid = Convert.ToString(clsRegistry.GetRegValue(Registry.ClassesRoot, catnode.ProgId, "Clsid", "", ""));
				if (!string.IsNullOrEmpty(sClassGuid)) {
					sName = Convert.ToString(clsRegistry.GetRegValue(Registry.ClassesRoot, "CLSID\\" + sClassGuid, "InprocServer32", "CodeBase", ""));
					if (string.IsNullOrEmpty(sName)) {
						sName = Convert.ToString(clsRegistry.GetRegValue(Registry.ClassesRoot, "CLSID\\" + sClassGuid, "InprocServer32", "", ""));
					}
				}
			}
			// The path is shortened to the box width at this moment. A later resize does not
			// shorten it again, but the tooltip always holds the full path.
			txtFile.Text = GetBoundText(sName, txtFile.Width);
			
			ToolTip.SetToolTip(txtFile, sName);
		}

		
		protected override void OnResize(System.EventArgs e)
		{
			// The base handler runs first, so the new size has been applied before the layout is
			// recomputed.
			base.OnResize(e);
			DoResize();
		}
		
		protected override void OnVisibleChanged(System.EventArgs e)
		{
			base.OnVisibleChanged(e);
			DoResize();
		}

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.	
		//Do not modify it using the code editor.

		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			frameDtm = new System.Windows.Forms.GroupBox();
			txtFile = new System.Windows.Forms.TextBox();
			lblFile = new System.Windows.Forms.Label();
			txtComponent = new System.Windows.Forms.TextBox();
			lblComponent = new System.Windows.Forms.Label();
			txtFdtVersion = new System.Windows.Forms.TextBox();
			lblFDTVersion = new System.Windows.Forms.Label();
			txtDtmVersion = new System.Windows.Forms.TextBox();
			txtDtmVendor = new System.Windows.Forms.TextBox();
			txtDtm = new System.Windows.Forms.TextBox();
			lblDtmVersion = new System.Windows.Forms.Label();
			lblDtm = new System.Windows.Forms.Label();
			lblDTMVendor = new System.Windows.Forms.Label();
			frameDevice = new System.Windows.Forms.GroupBox();
			pnlPicDevice = new System.Windows.Forms.Panel();
			picDevice = new System.Windows.Forms.PictureBox();
			txtVariants = new System.Windows.Forms.TextBox();
			lblVariants = new System.Windows.Forms.Label();
			txtVersion = new System.Windows.Forms.TextBox();
			txtInfo = new System.Windows.Forms.TextBox();
			lblVendor = new System.Windows.Forms.Label();
			lblDevice = new System.Windows.Forms.Label();
			lblInfo = new System.Windows.Forms.Label();
			lblVersion = new System.Windows.Forms.Label();
			txtVendor = new System.Windows.Forms.TextBox();
			txtDevice = new System.Windows.Forms.TextBox();
			ToolTip = new System.Windows.Forms.ToolTip(components);
			panelTop = new System.Windows.Forms.Panel();
			panelBottom = new System.Windows.Forms.Panel();
			frameDtm.SuspendLayout();
			frameDevice.SuspendLayout();
			pnlPicDevice.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)picDevice).BeginInit();
			panelTop.SuspendLayout();
			panelBottom.SuspendLayout();
			this.SuspendLayout();
			//
			//frameDtm
			//
			frameDtm.BackColor = System.Drawing.SystemColors.Control;
			frameDtm.Controls.Add(txtFile);
			frameDtm.Controls.Add(lblFile);
			frameDtm.Controls.Add(txtComponent);
			frameDtm.Controls.Add(lblComponent);
			frameDtm.Controls.Add(txtFdtVersion);
			frameDtm.Controls.Add(lblFDTVersion);
			frameDtm.Controls.Add(txtDtmVersion);
			frameDtm.Controls.Add(txtDtmVendor);
			frameDtm.Controls.Add(txtDtm);
			frameDtm.Controls.Add(lblDtmVersion);
			frameDtm.Controls.Add(lblDtm);
			frameDtm.Controls.Add(lblDTMVendor);
			frameDtm.Dock = System.Windows.Forms.DockStyle.Fill;
			frameDtm.FlatStyle = System.Windows.Forms.FlatStyle.System;
			frameDtm.ForeColor = System.Drawing.SystemColors.ControlText;
			frameDtm.Location = new System.Drawing.Point(0, 0);
			frameDtm.Name = "frameDtm";
			frameDtm.RightToLeft = System.Windows.Forms.RightToLeft.No;
			frameDtm.Size = new System.Drawing.Size(497, 158);
			frameDtm.TabIndex = 21;
			frameDtm.TabStop = false;
			frameDtm.Text = " DTM  ";
			//
			//txtFile
			//
			txtFile.BackColor = System.Drawing.SystemColors.Control;
			txtFile.Location = new System.Drawing.Point(96, 126);
			txtFile.Name = "txtFile";
			txtFile.ReadOnly = true;
			txtFile.Size = new System.Drawing.Size(248, 20);
			txtFile.TabIndex = 28;
			txtFile.TabStop = false;
			txtFile.Tag = "NOLANG";
			//
			//lblFile
			//
			lblFile.BackColor = System.Drawing.SystemColors.Control;
			lblFile.Cursor = System.Windows.Forms.Cursors.Default;
			lblFile.ForeColor = System.Drawing.SystemColors.ControlText;
			lblFile.Location = new System.Drawing.Point(8, 129);
			lblFile.Name = "lblFile";
			lblFile.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblFile.Size = new System.Drawing.Size(84, 17);
			lblFile.TabIndex = 27;
			lblFile.Text = "Datei";
			//
			//txtComponent
			//
			txtComponent.BackColor = System.Drawing.SystemColors.Control;
			txtComponent.Location = new System.Drawing.Point(96, 104);
			txtComponent.Name = "txtComponent";
			txtComponent.ReadOnly = true;
			txtComponent.Size = new System.Drawing.Size(248, 20);
			txtComponent.TabIndex = 26;
			txtComponent.TabStop = false;
			txtComponent.Tag = "NOLANG";
			//
			//lblComponent
			//
			lblComponent.BackColor = System.Drawing.SystemColors.Control;
			lblComponent.Cursor = System.Windows.Forms.Cursors.Default;
			lblComponent.ForeColor = System.Drawing.SystemColors.ControlText;
			lblComponent.Location = new System.Drawing.Point(8, 107);
			lblComponent.Name = "lblComponent";
			lblComponent.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblComponent.Size = new System.Drawing.Size(84, 17);
			lblComponent.TabIndex = 25;
			lblComponent.Text = "Komponente";
			//
			//txtFdtVersion
			//
			txtFdtVersion.BackColor = System.Drawing.SystemColors.Control;
			txtFdtVersion.Location = new System.Drawing.Point(96, 82);
			txtFdtVersion.Name = "txtFdtVersion";
			txtFdtVersion.ReadOnly = true;
			txtFdtVersion.Size = new System.Drawing.Size(248, 20);
			txtFdtVersion.TabIndex = 24;
			txtFdtVersion.TabStop = false;
			txtFdtVersion.Tag = "NOLANG";
			//
			//lblFDTVersion
			//
			lblFDTVersion.BackColor = System.Drawing.SystemColors.Control;
			lblFDTVersion.Cursor = System.Windows.Forms.Cursors.Default;
			lblFDTVersion.ForeColor = System.Drawing.SystemColors.ControlText;
			lblFDTVersion.Location = new System.Drawing.Point(8, 85);
			lblFDTVersion.Name = "lblFDTVersion";
			lblFDTVersion.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblFDTVersion.Size = new System.Drawing.Size(84, 17);
			lblFDTVersion.TabIndex = 23;
			lblFDTVersion.Text = "FDT Version";
			//
			//txtDtmVersion
			//
			txtDtmVersion.BackColor = System.Drawing.SystemColors.Control;
			txtDtmVersion.Location = new System.Drawing.Point(96, 60);
			txtDtmVersion.Name = "txtDtmVersion";
			txtDtmVersion.ReadOnly = true;
			txtDtmVersion.Size = new System.Drawing.Size(248, 20);
			txtDtmVersion.TabIndex = 22;
			txtDtmVersion.TabStop = false;
			txtDtmVersion.Tag = "NOLANG";
			//
			//txtDtmVendor
			//
			txtDtmVendor.BackColor = System.Drawing.SystemColors.Control;
			txtDtmVendor.Location = new System.Drawing.Point(96, 38);
			txtDtmVendor.Name = "txtDtmVendor";
			txtDtmVendor.ReadOnly = true;
			txtDtmVendor.Size = new System.Drawing.Size(248, 20);
			txtDtmVendor.TabIndex = 21;
			txtDtmVendor.TabStop = false;
			txtDtmVendor.Tag = "NOLANG";
			//
			//txtDtm
			//
			txtDtm.BackColor = System.Drawing.SystemColors.Control;
			txtDtm.Location = new System.Drawing.Point(96, 16);
			txtDtm.Name = "txtDtm";
			txtDtm.ReadOnly = true;
			txtDtm.Size = new System.Drawing.Size(248, 20);
			txtDtm.TabIndex = 20;
			txtDtm.TabStop = false;
			txtDtm.Tag = "NOLANG";
			//
			//lblDtmVersion
			//
			lblDtmVersion.BackColor = System.Drawing.SystemColors.Control;
			lblDtmVersion.Cursor = System.Windows.Forms.Cursors.Default;
			lblDtmVersion.ForeColor = System.Drawing.SystemColors.ControlText;
			lblDtmVersion.Location = new System.Drawing.Point(8, 63);
			lblDtmVersion.Name = "lblDtmVersion";
			lblDtmVersion.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblDtmVersion.Size = new System.Drawing.Size(84, 17);
			lblDtmVersion.TabIndex = 16;
			lblDtmVersion.Text = "Version";
			//
			//lblDtm
			//
			lblDtm.BackColor = System.Drawing.SystemColors.Control;
			lblDtm.Cursor = System.Windows.Forms.Cursors.Default;
			lblDtm.ForeColor = System.Drawing.SystemColors.ControlText;
			lblDtm.Location = new System.Drawing.Point(8, 19);
			lblDtm.Name = "lblDtm";
			lblDtm.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblDtm.Size = new System.Drawing.Size(86, 17);
			lblDtm.TabIndex = 14;
			lblDtm.Text = "DTM";
			//
			//lblDTMVendor
			//
			lblDTMVendor.BackColor = System.Drawing.SystemColors.Control;
			lblDTMVendor.Cursor = System.Windows.Forms.Cursors.Default;
			lblDTMVendor.ForeColor = System.Drawing.SystemColors.ControlText;
			lblDTMVendor.Location = new System.Drawing.Point(8, 41);
			lblDTMVendor.Name = "lblDTMVendor";
			lblDTMVendor.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblDTMVendor.Size = new System.Drawing.Size(86, 17);
			lblDTMVendor.TabIndex = 12;
			lblDTMVendor.Text = "Hersteller";
			//
			//frameDevice
			//
			frameDevice.BackColor = System.Drawing.SystemColors.Control;
			frameDevice.Controls.Add(pnlPicDevice);
			frameDevice.Controls.Add(txtVariants);
			frameDevice.Controls.Add(lblVariants);
			frameDevice.Controls.Add(txtVersion);
			frameDevice.Controls.Add(txtInfo);
			frameDevice.Controls.Add(lblVendor);
			frameDevice.Controls.Add(lblDevice);
			frameDevice.Controls.Add(lblInfo);
			frameDevice.Controls.Add(lblVersion);
			frameDevice.Controls.Add(txtVendor);
			frameDevice.Controls.Add(txtDevice);
			frameDevice.Dock = System.Windows.Forms.DockStyle.Fill;
			frameDevice.FlatStyle = System.Windows.Forms.FlatStyle.System;
			frameDevice.ForeColor = System.Drawing.SystemColors.ControlText;
			frameDevice.Location = new System.Drawing.Point(0, 0);
			frameDevice.Name = "frameDevice";
			frameDevice.RightToLeft = System.Windows.Forms.RightToLeft.No;
			frameDevice.Size = new System.Drawing.Size(497, 266);
			frameDevice.TabIndex = 21;
			frameDevice.TabStop = false;
			frameDevice.Text = "Gerät";
			//
			//pnlPicDevice
			//
			pnlPicDevice.Controls.Add(picDevice);
			pnlPicDevice.Location = new System.Drawing.Point(352, 16);
			pnlPicDevice.Name = "pnlPicDevice";
			pnlPicDevice.Size = new System.Drawing.Size(115, 115);
			pnlPicDevice.TabIndex = 25;
			//
			//picDevice
			//
			picDevice.Location = new System.Drawing.Point(2, 2);
			picDevice.Name = "picDevice";
			picDevice.Size = new System.Drawing.Size(115, 115);
			picDevice.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			picDevice.TabIndex = 25;
			picDevice.TabStop = false;
			//
			//txtVariants
			//
			txtVariants.AcceptsReturn = true;
			txtVariants.BackColor = System.Drawing.SystemColors.Control;
			txtVariants.Cursor = System.Windows.Forms.Cursors.IBeam;
			txtVariants.ForeColor = System.Drawing.SystemColors.WindowText;
			txtVariants.HideSelection = false;
			txtVariants.Location = new System.Drawing.Point(96, 38);
			txtVariants.MaxLength = 0;
			txtVariants.Multiline = true;
			txtVariants.Name = "txtVariants";
			txtVariants.ReadOnly = true;
			txtVariants.RightToLeft = System.Windows.Forms.RightToLeft.No;
			txtVariants.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			txtVariants.Size = new System.Drawing.Size(248, 50);
			txtVariants.TabIndex = 23;
			txtVariants.TabStop = false;
			txtVariants.Tag = "NOLANG";
			//
			//lblVariants
			//
			lblVariants.BackColor = System.Drawing.SystemColors.Control;
			lblVariants.Cursor = System.Windows.Forms.Cursors.Default;
			lblVariants.ForeColor = System.Drawing.SystemColors.ControlText;
			lblVariants.Location = new System.Drawing.Point(8, 40);
			lblVariants.Name = "lblVariants";
			lblVariants.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblVariants.Size = new System.Drawing.Size(88, 17);
			lblVariants.TabIndex = 22;
			lblVariants.Text = "Varianten";
			//
			//txtVersion
			//
			txtVersion.BackColor = System.Drawing.SystemColors.Control;
			txtVersion.Location = new System.Drawing.Point(96, 116);
			txtVersion.Name = "txtVersion";
			txtVersion.ReadOnly = true;
			txtVersion.Size = new System.Drawing.Size(248, 20);
			txtVersion.TabIndex = 21;
			txtVersion.TabStop = false;
			txtVersion.Tag = "NOLANG";
			//
			//txtInfo
			//
			txtInfo.AcceptsReturn = true;
			txtInfo.BackColor = System.Drawing.SystemColors.Control;
			txtInfo.Cursor = System.Windows.Forms.Cursors.IBeam;
			txtInfo.ForeColor = System.Drawing.SystemColors.WindowText;
			txtInfo.HideSelection = false;
			txtInfo.Location = new System.Drawing.Point(96, 140);
			txtInfo.MaxLength = 0;
			txtInfo.Multiline = true;
			txtInfo.Name = "txtInfo";
			txtInfo.ReadOnly = true;
			txtInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
			txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			txtInfo.Size = new System.Drawing.Size(248, 64);
			txtInfo.TabIndex = 18;
			txtInfo.TabStop = false;
			txtInfo.Tag = "NOLANG";
			//
			//lblVendor
			//
			lblVendor.BackColor = System.Drawing.SystemColors.Control;
			lblVendor.Cursor = System.Windows.Forms.Cursors.Default;
			lblVendor.ForeColor = System.Drawing.SystemColors.ControlText;
			lblVendor.Location = new System.Drawing.Point(8, 94);
			lblVendor.Name = "lblVendor";
			lblVendor.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblVendor.Size = new System.Drawing.Size(88, 17);
			lblVendor.TabIndex = 10;
			lblVendor.Text = "Hersteller";
			//
			//lblDevice
			//
			lblDevice.BackColor = System.Drawing.SystemColors.Control;
			lblDevice.Cursor = System.Windows.Forms.Cursors.Default;
			lblDevice.ForeColor = System.Drawing.SystemColors.ControlText;
			lblDevice.Location = new System.Drawing.Point(8, 20);
			lblDevice.Name = "lblDevice";
			lblDevice.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblDevice.Size = new System.Drawing.Size(88, 17);
			lblDevice.TabIndex = 8;
			lblDevice.Text = "Gerät";
			//
			//lblInfo
			//
			lblInfo.BackColor = System.Drawing.SystemColors.Control;
			lblInfo.Cursor = System.Windows.Forms.Cursors.Default;
			lblInfo.ForeColor = System.Drawing.SystemColors.ControlText;
			lblInfo.Location = new System.Drawing.Point(8, 142);
			lblInfo.Name = "lblInfo";
			lblInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblInfo.Size = new System.Drawing.Size(88, 17);
			lblInfo.TabIndex = 6;
			lblInfo.Text = "Info";
			//
			//lblVersion
			//
			lblVersion.BackColor = System.Drawing.SystemColors.Control;
			lblVersion.Cursor = System.Windows.Forms.Cursors.Default;
			lblVersion.ForeColor = System.Drawing.SystemColors.ControlText;
			lblVersion.Location = new System.Drawing.Point(8, 112);
			lblVersion.Name = "lblVersion";
			lblVersion.RightToLeft = System.Windows.Forms.RightToLeft.No;
			lblVersion.Size = new System.Drawing.Size(88, 28);
			lblVersion.TabIndex = 5;
			lblVersion.Text = "Erweiterte Version";
			lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			//txtVendor
			//
			txtVendor.BackColor = System.Drawing.SystemColors.Control;
			txtVendor.Location = new System.Drawing.Point(96, 92);
			txtVendor.Name = "txtVendor";
			txtVendor.ReadOnly = true;
			txtVendor.Size = new System.Drawing.Size(248, 20);
			txtVendor.TabIndex = 20;
			txtVendor.TabStop = false;
			txtVendor.Tag = "NOLANG";
			//
			//txtDevice
			//
			txtDevice.BackColor = System.Drawing.SystemColors.Control;
			txtDevice.Location = new System.Drawing.Point(96, 16);
			txtDevice.Name = "txtDevice";
			txtDevice.ReadOnly = true;
			txtDevice.Size = new System.Drawing.Size(248, 20);
			txtDevice.TabIndex = 19;
			txtDevice.TabStop = false;
			txtDevice.Tag = "NOLANG";
			//
			//panelTop
			//
			panelTop.Controls.Add(frameDevice);
			panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
			panelTop.Location = new System.Drawing.Point(0, 0);
			panelTop.Name = "panelTop";
			panelTop.Size = new System.Drawing.Size(497, 266);
			panelTop.TabIndex = 22;
			//
			//panelBottom
			//
			panelBottom.Controls.Add(frameDtm);
			panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			panelBottom.Location = new System.Drawing.Point(0, 266);
			panelBottom.Name = "panelBottom";
			panelBottom.Size = new System.Drawing.Size(497, 158);
			panelBottom.TabIndex = 23;
			//
			//ctrlDTMVersionInfo
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(panelTop);
			this.Controls.Add(panelBottom);
			this.Name = "ctrlDTMVersionInfo";
			this.Size = new System.Drawing.Size(497, 424);
			frameDtm.ResumeLayout(false);
			frameDtm.PerformLayout();
			frameDevice.ResumeLayout(false);
			frameDevice.PerformLayout();
			pnlPicDevice.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)picDevice).EndInit();
			panelTop.ResumeLayout(false);
			panelBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		#endregion
	}
}
