/*
 * Loads the plug-in the way a frame does. One test finds the factory type by name and creates it
 * with Activator.CreateInstance, which here allows a non-public constructor. The other goes
 * through TestFrame without a catalogue update, which leaves the catalogue empty.
 */
using System;
using PWID.Interfaces;
using Xunit;

namespace PWDO_FDT.Tests
{
    public class StartTests
    {
        [Fact]
        public void FactoryLoadsTheDeviceObject()
        {
            Type factoryType = typeof(PWDO_FDT.Classes.clsPWDO).Assembly.GetType("PWDO_FDT.Classes.clsPWDOFactory");
            var factory = (IPACTwareFactory)Activator.CreateInstance(factoryType, true);
            Assert.IsType<PWDO_FDT.Classes.clsPWDO>(factory.FactoryLoadObject());
        }

        [Fact]
        public void DeviceObjectInitialisesWithTheFrameKernel()
        {
            using (var frame = new TestFrame(false))
            {
                var pwdo = Assert.IsType<PWDO_FDT.Classes.clsPWDO>(frame.Device);
                Assert.Same(frame.Kernel, pwdo.PWBO);
                Assert.NotNull(pwdo.CCDtmCatalog);
                Assert.Empty(frame.Device.CatalogueNodes);
            }
        }
    }
}
