/*
 * Saves a project and loads it into a second TestFrame, checking that the tag, comment, parent
 * channel, DTM data and node-specific persistent data come back. The persistent data is keyed by a
 * catalogue entry. The test then deletes the pressure transmitter's file from the Dtms folder,
 * updates the catalogue and loads again. The node must be dropped and an error reported that names
 * its old catalogue id.
 */
using System.IO;
using System.Linq;
using PWDO_FDT.Classes;
using PWID.Interfaces;
using PWUtil5;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void SavedProjectLoadsBackWithDataSetAndComment()
        {
            string file = Path.Combine(TestFrame.Dir, "project.xml");
            using (var frame = new TestFrame())
            {
                IPACTwareProjectNode node = frame.AddDevice();
                node.EndSetTagname(node.BeginSetTagname(clsGuid.GetGuid(), "PT-1", null, null));
                ((PWDO_FDT.Interfaces.IPropertySupport)node).Comment = "installed 2026";
                TestFrame.Dtm(node).SetValue("Damping", "4");
                var data = (IPACTwareNodePersistentData)node;
                // The data is stored under the communication DTM's catalogue entry, and after
                // loading it is read back with that same entry.
                data.EndSetPersistentData(data.BeginSetPersistentData(clsGuid.GetGuid(), frame.Entry("Communication DTM"), "plant 1", null, null));
                // The changes above mark the node Modified, and Save resets it to OK.
                Assert.Equal(PWID.Enumerations.PACTwareEnumNodeChangeState.Modified, node.ChangeState);
                frame.Kernel.Save(file);
                Assert.Equal(PWID.Enumerations.PACTwareEnumNodeChangeState.OK, node.ChangeState);
            }
            // Dir is one folder per process, so the second frame works in the same folder and
            // finds the saved file.
            using (var frame = new TestFrame())
            {
                frame.Kernel.Load(file);
                IPACTwareProjectNode node = frame.Kernel.Project.Collection.Single(n => n.CatalogueObject.Name == "StandIn Pressure Transmitter");
                Assert.Equal("<PT-1>StandIn Pressure Transmitter", node.Caption);
                Assert.Equal("installed 2026", node.Comment);
                Assert.Equal("Channel 1", node.Parents.Single().Caption);
                Assert.Equal("4", TestFrame.Dtm(node).GetValue("Damping"));
                var data = (IPACTwareNodePersistentData)node;
                Assert.Equal("plant 1", data.EndGetPersistentData(data.BeginGetPersistentData(clsGuid.GetGuid(), frame.Entry("Communication DTM"), null, null)));

                // The id is kept before the entry is removed, since the expected error message is
                // built from it.
                string id = node.CatalogueObject.Id;
                File.Delete(Path.Combine(TestFrame.Dir, "Dtms", "StandInPressureTransmitter.xml"));
                frame.Kernel.UpdateCatalogue();
                frame.Kernel.Load(file);
                Assert.DoesNotContain(frame.Kernel.Project.Collection, n => n.CatalogueObject.Name == "StandIn Pressure Transmitter");
                Assert.Contains(frame.Kernel.ErrorMessages, m => m.EndsWith(modMessage.GetMessage(((clsPWDO)frame.Device).PWMainLanguage, enumMessage.CatalogueEntryNotFound, id)));
            }
        }
    }
}
