using Fdt;
using OEMFDTContainer.Runtime;

// ***********************************************************************************************************
// Info Gerätekennung nach FDT
// Die nachfolgende Implementierung ist nur konform zu einer Mindestimplementierung.
// Es ist erforderlich, dass für Geräteimplementierungen sehr viel mehr Informationen
// zur Erkennung herangezogen werden, als hier zu Demo bezeichneten Zwecken vom einfachsten Gerät benutzt wird.
// Siehe auch "MI-Information 74723774 FDT.EDD Zuordnung"
// ***********************************************************************************************************

namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    /// Gerätekennung
    /// </summary>
    /// <remarks>
    /// Implementierung der Geräteidentifizierung.
    /// die hier eingetragene Implementierung ist nur konform zur Mindestimplementierung
    /// derin Produktion eingesetzte Instanz MUSS von den FDT Features Gebrauch machenmit
    /// denen die Gerätekennung in umfangreicherer Form verwendet wird.
    /// (Siehe auch Interface-Spezifikation TOD 3.3)
    /// Die Beschreibung der Instanz vom Typ der Gerätekennung kann mit den
    /// private Membern der Klasse abgelegt werden und in Properties
    /// zur Verfügung gestellt werden.
    /// 
    /// Das kann für die Hostintegration mittels vordefinierten Datenmodell oder
    /// unter Benutzung der API erfolgen.
    /// </remarks>
    internal class clsGeneralDeviceIdentificationInfo : IGeneralDeviceIdentificationInfo
    {
        /// <summary>
        /// Leaves every attribute null, including ProtocolID.
        /// </summary>
        public clsGeneralDeviceIdentificationInfo() { }

        /// <summary>
        ///  GeneralDeviceIdentification.
        /// Hierzu gibt es viel mehr zu tun als es hier gezeigt wird.
        /// </summary>
        /// <param name="buscat">BusCategory Instance of this EDD</param>
        public clsGeneralDeviceIdentificationInfo(BusCategory buscat) {
            // Only the protocol ID is filled, taken from the bus category's ProtocolId. Bus
            // category is required, and a null value throws here.
            ProtocolID = new SimpleIdentAttribute("NOT_APPLICABLE", buscat.ProtocolId.ToString());
        }

        /// <summary>
        /// Gets or sets protocol ID.
        /// </summary>
        /// <value>
        /// The protocol ID.
        /// </value>
        public SimpleIdentAttribute ProtocolID {
            get;
            set;
        }

        /// <summary>
        /// The attributes below are plain storage, with no validation or defaults.
        /// </summary>
        public SimpleIdentAttribute IdAddress {
            get;
            set;
        }

        public SimpleIdentAttribute IdBusProtocoll {
            get;
            set;
        }

        public SimpleIdentAttribute IdBusProtocolVersion {
            get;
            set;
        }

        public SimpleIdentAttribute IdManufacturer {
            get;
            set;
        }

        public SimpleIdentAttribute IdType {
            get;
            set;
        }

        public SimpleIdentAttribute IdSoftwareRevision {
            get;
            set;
        }

        public SimpleIdentAttribute IdDeviceTag {
            get;
            set;
        }

        public SimpleIdentAttribute IdHardwareRevision {
            get;
            set;
        }

        public SimpleIdentAttribute IdSerialNumber {
            get;
            set;
        }

        public SimpleIdentAttribute IdSupportLevel {
            get;
            set;
        }

        public ICustomIdentAttributes IdValues {
            get;
            set;
        }
    }
}
