/*
 * Lets the user pick a channel from a grid. Initialisation casts SourceObject to
 * clsDTMChannelSelector and takes the language from its PWDO. It binds a clsVMChannelSelection
 * whose close callback is UnloadUi, then applies the language, and that step also sets the window
 * caption. Once loaded, keyboard focus moves to the grid, and a double-click on the grid runs the
 * view model's command that sets the selected channel id.
 */
using System;
using PWUtil5;
using PWID.Interfaces;
using PWUtil.Language.Classes;
using PWUtil.Language.Interfaces;
using PWUtil.WPF.Classes.AbstractBaseClasses.ViewModel;
using PWUtil.WPF.Classes.GridControl;
using PWUtil.WPF.Commands;
using PWDO_FDT.Classes.Helpers;
using PWDO_FDT.Classes.ViewModel;


namespace PWDO_FDT.Controls
{
	/// <summary>
	/// Interaction logic for ctrlWPFChannelSelection.xaml
	/// </summary>
	public partial class ctrlWPFChannelSelection
	{
		/// <summary>
		/// Null until OnControlInitialise succeeds, and SetLanguage reads it for the caption.
		/// </summary>
		private Language m_MainLanguage;

		public ctrlWPFChannelSelection()
		: base()
		{
			InitializeComponent();

			// Intialize Language
			this.AddTranslateControl(this.gridData);
			this.AddTranslateControl(this.btOK);
			this.AddTranslateControl(this.btCancel);
			this.SetStandardSize(new System.Drawing.Size(600, 400));
		}

		protected override bool OnControlInitialise()
		{
			var result = false;
			try {
				PWDebug.TraceIn();
				
				// If base initialisation fails, nothing is bound and the method returns false.
				if (base.OnControlInitialise()) {
					m_MainLanguage = ((clsDTMChannelSelector)this.SourceObject).PWDO.PWLanguage;
					// A SourceObject of any other type throws here; ShowException reports it and
					// the method returns false.
					var vm = new clsVMChannelSelection((clsDTMChannelSelector)this.SourceObject, this.UnloadUi);

					this.DataContext = vm;

					// Do language on Initialising
					this.SetLanguage(m_MainLanguage);
					result = true;
				}
				PWDebug.TraceOut(null);
			} catch (Exception ex) {
				PWDebug.ShowException(ex);
			}
			return result;
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

			// set focus on datagrid
			System.Windows.Input.Keyboard.Focus(this.gridData);
		}

		protected override void OnLanguage()
		{
			try {
				PWDebug.TraceIn();
				base.OnLanguage();
				m_MainLanguage.SetLanguageLCID(((IPACTwareControl)this).Language);
				SetLanguage(m_MainLanguage);
				PWDebug.TraceOut(null);
			} catch (Exception ex) {
				PWDebug.ShowException(ex);
			}
		}

		public override void SetLanguage(Language language)
		{
			base.SetLanguage(language);
			// The caption is rebuilt on every SetLanguage call, so a language switch through
			// OnLanguage also retitles the window. LanguageSectionName serves as both the first
			// and second argument, with "Kanalauswahl" and an empty argument array passed as well.
			this.Wnd.BeginSetCaption(clsGuid.GetGuid(), m_MainLanguage.GetString(this.LanguageSectionName, this.LanguageSectionName, "Kanalauswahl", Array.Empty<string>()), null, null);
		}

		private void UnloadUi()
		{
			this.Wnd.BeginUnload(clsGuid.GetGuid(), null, null);
		}

		private void gridData_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Only a DataGrid sender triggers the command. The DataContext cast relies on the view
			// model set in OnControlInitialise, and the command receives a null parameter.
			if (sender is System.Windows.Controls.DataGrid) {
				((clsVMChannelSelection)this.DataContext).CommandSetSelectedChannelId.Execute(null);
			}
		}
	}
}
