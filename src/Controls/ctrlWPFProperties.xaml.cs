/*
 * Shows version information for a project node. The project node comes from SourceObject, and its
 * CatalogueObject provides the clsPWDO language and the caption name. The window reuses
 * clsVMAboutCatalogueNode only so it can close through UnloadUi, and it gives the nested
 * version-info control both the catalogue and the project node.
 */
using System;
using System.Drawing;

using PWDO_FDT.Classes.ViewModel;
using PWUtil5;
using PWUtil.Language.Classes;


namespace PWDO_FDT.Controls
{
	/// <summary>
	/// Interaction logic for ctrlWPFProperties.xaml
	/// </summary>
	public partial class ctrlWPFProperties
	{
		/// <summary>
		/// Null until OnControlInitialise succeeds; OnLanguage calls into it.
		/// </summary>
		Language m_MainLanguage;


		public ctrlWPFProperties()
		{
			InitializeComponent();
			this.AddTranslateControl(this.btOK);
			this.SetStandardSize(new Size(600, 400));
		}

		protected override bool OnControlInitialise()
		{
			var result = false;
			try {
				PWDebug.TraceIn();
				if (base.OnControlInitialise()) {
					var projectNode = (PWID.Interfaces.IPACTwareProjectNode)this.SourceObject;
					// The catalogue's DeviceObject must be a clsPWDO; otherwise the cast throws
					// and initialisation returns false.
					var catalogueNode = projectNode.CatalogueObject;


					var pwdo = (Classes.clsPWDO)catalogueNode.DeviceObject;
					m_MainLanguage = pwdo.PWLanguage;

					var vm = new clsVMAboutCatalogueNode(UnloadUi);

					// InitialiseView with DTM Version Information (In Project, this is a project specific DTM)
					this.ctrlWPFDTMVersionInfo.SetViewmodel(new clsVMDTMVersionInfo(catalogueNode, projectNode));

					this.DataContext = vm;

					// The caption uses the catalogue node's name, not the project node's.
					this.Wnd.BeginSetCaption(clsGuid.GetGuid(), $"{catalogueNode.Name} Info", null, null);

					this.SetLanguage(m_MainLanguage);
					result = true;
				}
				PWDebug.TraceOut(null);
			} catch (Exception ex) {
				PWDebug.ShowException(ex);
			}
			return result;
		}

		protected override void OnLanguage()
		{
			try {
				PWDebug.TraceIn();
				base.OnLanguage();
				m_MainLanguage.SetLanguageLCID(((PWID.Interfaces.IPACTwareControl)this).Language);
				SetLanguage(m_MainLanguage);
				PWDebug.TraceOut(null);
			} catch (Exception ex) {
				PWDebug.ShowException(ex);
			}
		}

		public override void SetLanguage(Language language)
		{
			base.SetLanguage(language);
			// Forwards the stored language, not the argument, to the nested control.
			this.ctrlWPFDTMVersionInfo.SetLanguage(m_MainLanguage);
		}


		private void UnloadUi()
		{
			this.Wnd.BeginUnload(clsGuid.GetGuid(), null, null);
		}
	}
}
