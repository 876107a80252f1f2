// Stand-in for the DTM setups: installs the stand-in DTM types into a frame's folder (description files, the simulated bus and the
// scan identification transformation). Call DtmStandIn.Setup.Install(systemPath) before the runtime reads the catalogue.
using System;
using System.IO;
using Microsoft.Win32;

namespace DtmStandIn
{
    public static class Setup
    {
        // The HART protocol id of the stand-in DTMs (PACTwareProtocol.Id form: lower case, no braces).
        public const string HartProtocolId = "6f2b3a10-4c1d-4e8a-9b7e-2d5c8a1f0e31";
        public const string RegistryPath = "SOFTWARE\\PACTware\\PACTware 6.0\\";

        private const string Communication =
            "<DtmType id=\"StandIn.CommunicationDtm\" name=\"StandIn Communication DTM\" vendor=\"StandIn Devices\" version=\"1.0.0\" date=\"2026-01-15\"\n" +
            "         fdtVersion=\"1.2\" progId=\"StandIn.CommDTM.1\" class=\"DtmStandIn.CommunicationDtm\" deviceType=\"HART-MUX\"\n" +
            "         classification=\"Gateway\" domain=\"Communication\" tag=\"HART-Interface\" description=\"HART communication interface with two channels\">\n" +
            "  <Protocol use=\"supported\" id=\"" + HartProtocolId + "\" name=\"HART\"/>\n" +
            "  <Channel name=\"Channel 1\" protocol=\"" + HartProtocolId + "\"/>\n" +
            "  <Channel name=\"Channel 2\" protocol=\"" + HartProtocolId + "\"/>\n" +
            "  <Parameter name=\"Port\" value=\"COM1\"/>\n" +
            "  <Parameter name=\"Retries\" value=\"3\" type=\"number\"/>\n" +
            "</DtmType>\n";

        private const string Pressure =
            "<DtmType id=\"StandIn.PressureTransmitter\" name=\"StandIn Pressure Transmitter\" vendor=\"StandIn Devices\" version=\"2.1.0\" date=\"2026-02-01\"\n" +
            "         fdtVersion=\"1.2\" progId=\"StandIn.PressureDTM.1\" class=\"DtmStandIn.DeviceDtm\" deviceType=\"PT-100\"\n" +
            "         classification=\"Pressure\" domain=\"Measurement\" tag=\"PT-NEW\" address=\"1\" description=\"HART pressure transmitter\">\n" +
            "  <Protocol use=\"required\" id=\"" + HartProtocolId + "\" name=\"HART\"/>\n" +
            "  <Parameter name=\"Unit\" value=\"bar\"/>\n" +
            "  <Parameter name=\"LowerRange\" value=\"0\" unit=\"bar\" type=\"number\"/>\n" +
            "  <Parameter name=\"UpperRange\" value=\"10\" unit=\"bar\" type=\"number\"/>\n" +
            "  <Parameter name=\"Damping\" value=\"1\" unit=\"s\" type=\"number\"/>\n" +
            "</DtmType>\n";

        private const string Temperature =
            "<DtmType id=\"StandIn.TemperatureTransmitter\" name=\"StandIn Temperature Transmitter\" vendor=\"StandIn Devices\" version=\"1.4.0\" date=\"2026-02-01\"\n" +
            "         fdtVersion=\"1.2\" progId=\"StandIn.TemperatureDTM.1\" class=\"DtmStandIn.DeviceDtm\" deviceType=\"TT-200\"\n" +
            "         classification=\"Temperature\" domain=\"Measurement\" tag=\"TT-NEW\" address=\"2\" description=\"HART temperature transmitter\">\n" +
            "  <Protocol use=\"required\" id=\"" + HartProtocolId + "\" name=\"HART\"/>\n" +
            "  <Parameter name=\"Unit\" value=\"degC\"/>\n" +
            "  <Parameter name=\"LowerRange\" value=\"-50\" unit=\"degC\" type=\"number\"/>\n" +
            "  <Parameter name=\"UpperRange\" value=\"150\" unit=\"degC\" type=\"number\"/>\n" +
            "  <Parameter name=\"Damping\" value=\"0.5\" unit=\"s\" type=\"number\"/>\n" +
            "  <Parameter name=\"SensorType\" value=\"Pt100\"/>\n" +
            "</DtmType>\n";

        private const string Bus =
            "<Bus>\n" +
            "  <Device channel=\"Channel 1\" address=\"1\" type=\"PT-100\" tag=\"PT-101\" status=\"OK\" manufacturer=\"StandIn Devices\" serial=\"100101\">\n" +
            "    <Parameter name=\"Unit\" value=\"bar\"/><Parameter name=\"LowerRange\" value=\"0\"/><Parameter name=\"UpperRange\" value=\"16\"/><Parameter name=\"Damping\" value=\"2\"/>\n" +
            "  </Device>\n" +
            "  <Device channel=\"Channel 1\" address=\"2\" type=\"TT-200\" tag=\"TT-201\" status=\"MaintenanceRequired\" manufacturer=\"StandIn Devices\" serial=\"200201\">\n" +
            "    <Parameter name=\"Unit\" value=\"degC\"/><Parameter name=\"LowerRange\" value=\"0\"/><Parameter name=\"UpperRange\" value=\"120\"/><Parameter name=\"Damping\" value=\"1\"/><Parameter name=\"SensorType\" value=\"Pt1000\"/>\n" +
            "  </Device>\n" +
            "  <Device channel=\"Channel 1\" address=\"5\" type=\"PT-100\" tag=\"PT-105\" status=\"Failure\" manufacturer=\"StandIn Devices\" serial=\"100105\">\n" +
            "    <Parameter name=\"Unit\" value=\"mbar\"/><Parameter name=\"LowerRange\" value=\"0\"/><Parameter name=\"UpperRange\" value=\"500\"/><Parameter name=\"Damping\" value=\"0\"/>\n" +
            "  </Device>\n" +
            "</Bus>\n";

        // Copies the scan answer through unchanged (the frame transforms FDT 1.2.1 scan answers with it).
        private const string ScanTransformation =
            "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">\n" +
            "  <xsl:template match=\"@*|node()\"><xsl:copy><xsl:apply-templates select=\"@*|node()\"/></xsl:copy></xsl:template>\n" +
            "</xsl:stylesheet>\n";

        // Writes <systemPath>\Dtms\ (3 description files, Bus.xml, ScanIdent.xsl) and the scan transformation for the HART
        // protocol: under <systemPath>\XMLSchemas\<protocol id>\ and registered (as $(PACTwarePath)\Dtms\ScanIdent.xsl) under
        // HKLM\<RegistryPath>TopologyScan\FDT1.2.1IdentTransformations (skipped when the registry refuses).
        public static void Install(string systemPath)
        {
            string dtms = Path.Combine(systemPath, "Dtms");
            string schemas = Path.Combine(Path.Combine(systemPath, "XMLSchemas"), HartProtocolId);
            Directory.CreateDirectory(dtms);
            Directory.CreateDirectory(schemas);
            File.WriteAllText(Path.Combine(dtms, "StandInCommunication.xml"), Communication);
            File.WriteAllText(Path.Combine(dtms, "StandInPressureTransmitter.xml"), Pressure);
            File.WriteAllText(Path.Combine(dtms, "StandInTemperatureTransmitter.xml"), Temperature);
            File.WriteAllText(Path.Combine(dtms, "Bus.xml"), Bus);
            File.WriteAllText(Path.Combine(dtms, "ScanIdent.xsl"), ScanTransformation);
            File.WriteAllText(Path.Combine(schemas, "ScanIdent.xsl"), ScanTransformation);
            SimulatedBus.Reset();
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryPath + "TopologyScan\\FDT1.2.1IdentTransformations"))
                    key.SetValue(HartProtocolId, Path.Combine(Path.Combine("$(PACTwarePath)", "Dtms"), "ScanIdent.xsl"));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("DtmStandIn.Setup: scan transformation not registered: " + ex.Message);
            }
        }
    }
}
