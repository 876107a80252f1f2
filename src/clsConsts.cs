using System;

namespace PWDO_FDT
{
	/// <summary>
	/// Summary description for clsConsts.
	/// </summary>
	internal class clsConsts
	{
	    /// <summary>
		/// Applicationname
		/// </summary>
		internal const string CCOMPONENT_NAME = "PWDO_FDT";
		/// <summary>
		/// Node type string for catalogue entries; it is a stored name, so changing it breaks
		/// matching against existing data.
		/// </summary>
		internal const string CNODETYPE_CATNODE = "CATALOGUENODE";
		/// <summary>
        /// AKTVersion Nummer
		/// </summary>
        internal const string CAKTVERSION = "1";
		/// <summary>
		/// Key names used for catalogue entries; they are matched as exact strings, so renaming one
		/// breaks reading data written under the old name.
		/// </summary>
		internal const string CCAT_VERSION = "Version";
		internal const string CCAT_DATAID = "DataId";
		internal const string CCAT_DATA = "Data";
		internal const string CCAT_DEVICEID = "DeviceId";
		internal const string CCAT_NAME = "Name";
		internal const string CCAT_VISIBLE = "Visible";
				
		/// <summary>
		/// Keys looked up in the language strings rather than display text; the visible wording
		/// comes from the translation files.
		/// </summary>
		public const string CLABEL_HIDECHANNELS = "HideChannels";

		public const string CLABEL_SHOWCHANNELS = "ShowChannels";

		public const string CLABEL_CHANNELS = "Channels";

		/// <summary>
		/// Spelled "Menue" as it stands; the key must match the language file entry exactly.
		/// </summary>
		public const string CLABEL_SCANMENU =	"ScanMenue";
		public const string CLABEL_INSTALLFDT3DTMMENU =	"InstallFdt3DtmMenue";

		public const string CLABEL_INSTALLFDT3DTMPROGRESSTITLE = "InstallFdt3DtmProgressTitle";

		/// <summary>
		/// Der Filter für den FDT3.x Messagebox.
		/// </summary>
		public const string CLABEL_INSTALLFDT3DTMFILEFILTER =	"InstallFdt3DtmFileFilter";

		/// <summary>
		/// Text für die FDT3 Install Success Messagebox.
		/// Params: FDT DTM Filenames
		/// </summary>
		public const string CLABEL_INSTALLFDT3SUCCESSMSG =	"InstallFdt3DtmSuccessMsg";

		/// <summary>
		/// String of the fdtParameter.
		/// </summary>
		public const string CFDT_PWPARAMETER		 =	"pwParameter";

		/// <summary>
		/// Placeholder text kept verbatim, including the dollar sign and parentheses; anything that
		/// expands it must match this exact string.
		/// </summary>
		public const string CPACTWARE_PATH_PLACEHOLDER = @"$(PACTwarePath)";

		/// <summary>
		/// Required to determine if the device supports diagnosis.
		/// PACTware.Diagnosis.Registry.ValueName of the DiagnosisRegistry
		/// Contains a link to the Diagnosis Object
		/// </summary>
		public const string CREG_DIAGNOSIS_VALUENAME_OBJECT	= "Object";

		/// <summary>
		/// Required to determine if the device supports diagnosis.
		/// PACTware.Diagnosis.Registry.ValueName of the DiagnosisRegistry
		/// Contains the path fo the Diagnosis component
		/// </summary>
		public const string CREG_DIAGNOSIS_VALUENAME_PATH = "Path";

		/// <summary>
		/// Required to find the FDT Types of a Device
		/// </summary>
		public const string CREG_DIAGNOSIS_KEYNAME_SUPPORTED = "Supported";

		/// <summary>
		/// Required to find the FDT Types of a Device
		/// </summary>
		public const string CREG_DIAGNOSIS_FDTVERSION_121 = "FDT_1_2_1";

		/// <summary>
		/// Required to find the FDT Types of a Device
		/// </summary>
		public const string CREG_DIAGNOSIS_FDTVERSION_20 = "FDT_2_0";

		/// <summary>
		/// Required to find the FDT Types of a Device
		/// </summary>
		public const string CREG_DIAGNOSIS_VALUENAME_FDTTYPE = "FDTTYPE";

		/// <summary>
		/// Required to find the FDT Types of a Device
		/// </summary>
		public const string CREG_DIAGNOSIS_VALUENAME_PROT = "PROT";

		/// <summary>
		/// Required to find the FDT Types of a Device
		/// </summary>
		public const string CREG_DIAGNOSIS_VALUENAME_DEVICE = "DEVICE";

		/// <summary>
		/// Required to find the Type of the Diagnosis
		/// </summary>
		public const string CREG_DIAGNOSIS_SCAN = "DiagnosisScan";
	}
}
