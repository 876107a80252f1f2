/*
 * String constants for building FDT XML requests and for addressing nodes in FDT XML documents.
 * Three constants are complete documents, two of which carry a $(...) placeholder that callers
 * replace with text before use. The remaining constants are XPath expressions or element and
 * attribute names. Their prefixes (x, fdt, btm, appId) resolve only through whatever namespace
 * manager the caller supplies.
 */
using System;

namespace PWDO_FDT.Classes.Helpers
{
    static class clsFdtXmlConts
    {
        /// <summary>
        /// Fixed environment document that declares a frame version under the FDT root; it has no
        /// placeholder and is used as is.
        /// </summary>
        public const string CFDT_ENVIRONMENT_INSTANCE = "<?xml version=\"1.0\"?>" +
                                                        "\n<FDT xmlns=\"x-schema:DTMEnvironmentSchema.xml\" xmlns:fdtvers=\"x-schema:DTMInformationSchema.xml\"" +
                                                        "\nxmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:fdtappid=\"x-schema:FDTApplicationIdSchema.xml\"" +
                                                        "\n>" +
                                                        "<FrameVersion>" +
                                                        "\n<fdtvers:FDTVersion major=\"1\" minor=\"2\" release=\"1\" build=\"0\" />" +
                                                        "\n</FrameVersion>" +
                                                        "\n</FDT>";

        /// <summary>
        /// The placeholder text must match exactly the $(FUNCID) token in
        /// CFDT_FUNCTIONCALL_INSTANCE, or a replace on the template changes nothing.
        /// </summary>
        public const string CFTD_FUNCID_PLACEHOLDER = "$(FUNCID)";


        /// <summary>
        /// Function-call request template; the functionId attribute carries the $(FUNCID) token to
        /// be replaced with the id of the function to call.
        /// </summary>
        public const string CFDT_FUNCTIONCALL_INSTANCE = "<?xml version=\"1.0\"?>" +
                                                         "\n<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"" +
                                                         "\nxmlns:appId=\"x-schema:FDTApplicationIdSchema.xml\" xmlns:ops=\"x-schema:FDTOperationPhaseSchema.xml\"" +
                                                         "\n>" +
                                                         "<FDTFunctionCall func:functionId=\"$(FUNCID)\"/>" +
                                                         "\n</FDT>";

        /// <summary>
        /// Must match exactly the token inside CFDT_SYSTEMGUILABEL_INSTANCE for a replace to take
        /// effect.
        /// </summary>
        public const string CFDT_SYSTEMGUILABEL_PLACEHOLDER = "$(SYSTEMGUILABEL)";
        public const string CFDT_SYSTEMGUILABEL_INSTANCE = "<?xml version=\"1.0\"?>\n<FDT xmlns=\"x-schema:DTMSystemGuiLabelSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                                                          "\n<SystemGuiLabel fdt:systemGuiLabel=\"$(SYSTEMGUILABEL)\"/>" +
                                                          "\n</FDT>";


        public const string CFDT_VERSIONINFO = "fdt:VersionInformation";
        public const string CFDT_DEVICETYPE = "fdt:DtmDeviceType";
        public const string CFDT_BTM_DEVICETYPE = "btm:BtmBlockType";
        public const string CFDT_DEVICETYPE_INFORMATION = "deviceTypeInformation";
        public const string CFDT_DEVICETYPE_CLASSIFICATION = "classificationId";

        /// <summary>
        /// These paths are relative, with no leading root, so they are evaluated from a device-type
        /// node rather than from the document.
        /// </summary>
        public const string CFDT_VERSIONINFO_VENDOR = "fdt:VersionInformation/vendor";
        public const string CFDT_VERSIONINFO_DEVICE = "fdt:VersionInformation/name";
        public const string CFDT_VERSIONINFO_VERSION = "fdt:VersionInformation/version";
        public const string CFDT_VERSIONINFO_DATE = "fdt:VersionInformation/date";
        /// <summary>
        /// Absolute-style paths starting at the FDT root element; the BTM variants mirror the DTM
        /// ones under BtmInfo.
        /// </summary>
        public const string CFDT_DEVICES = "x:FDT/x:DtmInfo/x:DtmDeviceTypes";
        public const string CFDT_BTM_DEVICES = "x:FDT/x:BtmInfo/x:BtmBlockTypes";
        public const string CFDT_MAIN_INFO = "x:FDT/x:DtmInfo";
        public const string CFDT_BTM_MAIN_INFO = "x:FDT/x:BtmInfo";
        public const string CFDT_FUNCTION = "Function";
        public const string CFDT_FUNCTIONS = "x:FDT/x:Functions";
        public const string CFDT_FUNCTIONNAME = "fdt:name";
        public const string CFDT_APPID = "appId:ApplicationId";
        public const string CFDT_DEFAULTFUNCTION = "x:FDT/defaultFunctionId";
        
    }
}
