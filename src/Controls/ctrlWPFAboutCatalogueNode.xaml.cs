/*
 * Shows version information for a catalogue node in a window. OnControlInitialise casts
 * SourceObject to a catalogue node and takes the language from its clsPWDO device object. It then
 * binds a clsVMAboutCatalogueNode that can close the window through UnloadUi, and gives the nested
 * ctrlWPFDTMVersionInfo a view model with no project node. Finally it sets the caption to the node
 * name plus " Info" and applies the language.
 */
using System;
using System.Drawing;

using PWDO_FDT.Classes.ViewModel;
using PWUtil5;
using PWUtil.Language.Classes;


namespace PWDO_FDT.Controls
{
	/// <summary>
	/// Interaction logic for ctrlWPFAboutCatalogueNode.xaml
	/// </summary>
	public partial class ctrlWPFAboutCatalogueNode
	{
		/// <summary>
		/// Stays null until OnControlInitialise succeeds; OnLanguage and SetLanguage both read it.
		/// </summary>
		Language m_MainLanguage;


		public ctrlWPFAboutCatalogueNode()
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
					// If SourceObject is not a catalogue node, or its DeviceObject is not a
					// clsPWDO, the cast throws. ShowException reports it and the method returns
					// false.
					var catalogueNode = (PWID.Interfaces.IPACTwareCatalogueNode)this.SourceObject;

					var pwdo = (Classes.clsPWDO)catalogueNode.DeviceObject;
					m_MainLanguage = pwdo.PWLanguage;


					// UnloadUi is handed over so the view model can close this window.
					var vm = new clsVMAboutCatalogueNode(UnloadUi);

					// InitialiseView with DTM Version Information for Catalogue (Catalogue provides default Ident Instance Info and Data)
					this.ctrlWPFDTMVersionInfo.SetViewmodel(new clsVMDTMVersionInfo(catalogueNode, null));
				
					this.DataContext = vm;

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
				// Copies the control's LCID into the shared language object before re-applying it.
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
			// Passes the stored m_MainLanguage rather than the argument, so the nested control
			// follows this window's language object.
			this.ctrlWPFDTMVersionInfo.SetLanguage(m_MainLanguage);
		}


		private void UnloadUi()
		{
			this.Wnd.BeginUnload(clsGuid.GetGuid(), null, null);
		}
	}
}
