/*
 * Panel of device and DTM version labels. The constructor registers every label with
 * AddTranslateControl, and the owning window supplies the data through SetViewmodel, as both the
 * About and Properties windows do.
 */
using System.Windows.Controls;

using PWDO_FDT.Classes.ViewModel;

using PWUtil.WPF.Interfaces;


namespace PWDO_FDT.Controls
{
	/// <summary>
	/// Interaction logic for ctrlWPFDTMVersionInfo.xaml
	/// </summary>
	public partial class ctrlWPFDTMVersionInfo
	{
		public ctrlWPFDTMVersionInfo()
		{
			InitializeComponent();
			this.AddTranslateControl(this.lblDevice);
			this.AddTranslateControl(this.lblDeviceVariants);
			this.AddTranslateControl(this.lblDeviceVendor);
			this.AddTranslateControl(this.lblDeviceVersion);
			this.AddTranslateControl(this.lblDeviceInfo);
			this.AddTranslateControl(this.lblDTM);
			this.AddTranslateControl(this.lblDTMVendor);
			this.AddTranslateControl(this.lblDTMVersion);
			this.AddTranslateControl(this.lblDTMFDTVersion);
			this.AddTranslateControl(this.lblDTMComponent);
			this.AddTranslateControl(this.lblDTMFile);
		}

		/// <summary>
		/// Replacing DataContext makes the WPF bindings re-read from the new view model.
		/// </summary>
		internal void SetViewmodel(clsVMDTMVersionInfo vm)
		{
			this.DataContext = vm;
		}
	}
}
