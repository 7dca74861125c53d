/*
 * Checks that GigE camera sources keep their SDK through the server configuration. A CVB source,
 * an eBUS multicast slave and a plain GigE camera are saved to a file and loaded back. The CVB
 * camera is also round-tripped through a DataContractSerializer, as a service call would carry it.
 * A second test checks that each SDK's install check succeeds on this machine.
 */
using System.IO;
using System.Runtime.Serialization;
using qualelia.Capture.GigE;
using qualelia.CaptureCAM;
using Xunit;

namespace qualelia.Tests
{
    /// <summary>
    /// The GigE source settings per SDK (CVB, eBUS, eBUS multicast slave, MIL) as the server
    /// configuration carries them, and the SDK checks the Manager's GigE settings page makes.
    /// </summary>
    public class GigESourceConfigTests
    {
        [Fact]
        public void ServerConfiguration_KeepsTheSdkOfGigESources()
        {
            var configuration = VideoServerConfiguration.CreateDefaultConfiguration(true);
            var cvb = new CameraConfig(CameraType.GigeCvb, true) { Id = "1", Name = "Line" };
            ((CGigECamSourceConfig)cvb.Source).CameraMAC = 0x00010DC00003UL;
            configuration.Cameras.Add(cvb);
            configuration.Cameras.Add(new CameraConfig(CameraType.CebusSlave, true) { Id = "2", Name = "Copy" });
            configuration.Cameras.Add(new CameraConfig(CameraType.Gige, true) { Id = "3", Name = "Matrox" });

            string file = Path.GetTempFileName();
            try
            {
                configuration.SaveToFile(file);
                var loaded = new VideoServerConfiguration();
                loaded.LoadFromFile(file, true);
                // Each camera must come back with the source class that belongs to its type.
                var line = Assert.IsType<CCvbGigECamSourceConfig>(loaded.Cameras[0].Source);
                Assert.Equal(GigESDK.CVB, line.ActiveGigESDK);
                Assert.Equal(0x00010DC00003UL, line.CameraMAC);
                var copy = Assert.IsType<CebusSlaveSourceConfig>(loaded.Cameras[1].Source);
                Assert.True(copy.IsSlave);
                Assert.Equal(GigESDK.eBUS, copy.ActiveGigESDK);
                Assert.Equal(CameraType.GigeM, loaded.Cameras[2].CamType);   // the wizard's MIL type
                Assert.Equal(GigESDK.MIL, Assert.IsType<CGigECamSourceConfig>(loaded.Cameras[2].Source).ActiveGigESDK);
            }
            finally
            {
                // The temporary file is deleted even when an assertion fails.
                File.Delete(file);
            }

            // The same camera as a service call carries it.
            var serializer = new DataContractSerializer(typeof(CameraConfig));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, cvb);
                stream.Position = 0;
                // After a write and read on the same stream, the source must still be the CVB
                // class.
                Assert.IsType<CCvbGigECamSourceConfig>(((CameraConfig)serializer.ReadObject(stream)).Source);
            }
        }

        [Fact]
        public void SdkChecks_FindTheInstalledRuntimes()
        {
            Assert.True(CCvbGigECamSourceConfig.IsCVBInstalled());
            Assert.True(CebusGigECamSourceConfig.IsEBUSInstalled());
            string milPath;
            // The out path is the folder where the install check found the runtime, and MIL.dll
            // must lie there.
            Assert.True(MilAssembly.IsMILInstalled(out milPath));
            Assert.True(File.Exists(Path.Combine(milPath, "MIL.dll")));
        }
    }
}
