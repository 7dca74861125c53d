/*
 * Checks that a video server configuration keeps its settings when saved to a temporary file and
 * loaded into a fresh instance, and when cloned. It also checks how storage volumes and units
 * differ between the older storage type and the V4 one. The first test fills many sections, reads
 * each value back after the load, and covers camera sources of different types, storage, RTSP,
 * SNMP, PDA signals and live-view licences. The clone test changes the original after cloning, to
 * show the copy shares nothing with it.
 */
using System;
using System.IO;
using qualelia.CaptureCAM;
using Xunit;

namespace qualelia.Tests
{
    public class VideoServerConfigurationTests
    {
        [Fact]
        public void SaveAndLoad_KeepsCameraSourcesStorageAndServerSettings()
        {
            var configuration = VideoServerConfiguration.CreateDefaultConfiguration(true);
            var onvif = new CameraConfig(CameraType.ONVIFCam, true) { Id = "1", Name = "Gate" };
            var source = (OnvifSourceConfig)onvif.Source;
            source.URI = new Uri("rtsp://127.0.0.1:19001/stream");
            source.Width = 1920;
            // The volume is given as a percentage so the load is checked to keep the unit, not
            // only the number.
            onvif.Storage.SetVolume(25, StorageDataUnit.Percent);
            onvif.Storage.Directory = @"D:\Video\Gate";
            onvif.AlternativeLiveSources = new System.Collections.Generic.List<AlternativeLiveSourceConfig> { new AlternativeLiveSourceConfig(CameraType.ONVIFCam) { Id = 2, PortNr = -26000 } };
            configuration.Cameras.Add(onvif);
            configuration.Cameras.Add(new CameraConfig(CameraType.Axis, true) { Id = "2", Name = "Hall" });
            configuration.RtspServerConfig.SelectedCameras.Add("1");
            configuration.Snmp.V3_User.EncrAlgorithm = QualeliaSnmpEncryptionAlgorithm.Aes128;
            // Only two signals are assigned, and after the load the third slot is expected to read
            // -1.
            configuration.PdaComm.SignalAssignments = PdaSignalConfig.CreateDefaultConfig(new System.Collections.Generic.List<int> { 1, 2 });
            configuration.LiveViewPriorities.Licenses.Add(new SACPriorityLicense { Name = "desk", Priority = 3 });

            // GetTempFileName creates an empty file, and the finally block deletes it even when an
            // assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                configuration.SaveToFile(file);
                var loaded = new VideoServerConfiguration();
                loaded.LoadFromFile(file, true);

                var gate = loaded.Cameras[0];
                var gateSource = Assert.IsType<OnvifSourceConfig>(gate.Source);
                Assert.Equal("rtsp://127.0.0.1:19001/stream", gateSource.URI.OriginalString);
                Assert.Equal(1920, gateSource.Width);
                Assert.IsType<CameraStorageConfigV4>(gate.Storage);
                // The unit is seeded with GB, so reading Percent back proves that GetVolume wrote
                // the stored unit through the ref argument.
                StorageDataUnit unit = StorageDataUnit.GB;
                Assert.Equal(25, gate.Storage.GetVolume(ref unit));
                Assert.Equal(StorageDataUnit.Percent, unit);
                // The alternative live source was saved with only its camera type, and its source
                // must come back as the ONVIF type that matches it.
                Assert.IsType<OnvifSourceConfig>(Assert.Single(gate.AlternativeLiveSources).CamSource);
                Assert.IsType<AxisSourceConfig>(loaded.Cameras[1].Source);
                Assert.Equal("1", Assert.Single(loaded.RtspServerConfig.SelectedCameras));
                Assert.Equal(QualeliaSnmpEncryptionAlgorithm.Aes128, loaded.Snmp.V3_User.EncrAlgorithm);
                Assert.Equal(new[] { 1, 2, -1 }, System.Linq.Enumerable.Take(loaded.PdaComm.SignalAssignments.Assignments, 3));
                Assert.Equal(3, Assert.IsType<SACPriorityLicense>(Assert.Single(loaded.LiveViewPriorities.Licenses)).Priority);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Clone_CopiesCamerasAndSettingsWithoutSharingThem()
        {
            var configuration = VideoServerConfiguration.CreateDefaultConfiguration(true);
            configuration.Cameras.Add(new CameraConfig(CameraType.Axis, true) { Id = "2", Name = "Hall" });
            configuration.RtspServerConfig.SelectedCameras.Add("2");

            var clone = VideoServerConfiguration.Clone(configuration);
            // Cameras[0] is the Hall camera, since the clone is shown to hold a single camera.
            // Renaming it and clearing the selection after cloning must leave the clone's values
            // unchanged.
            configuration.Cameras[0].Name = "Renamed";
            configuration.RtspServerConfig.SelectedCameras.Clear();

            Assert.True(clone.IsV4);
            Assert.Equal("Hall", Assert.Single(clone.Cameras).Name);
            Assert.IsType<AxisSourceConfig>(clone.Cameras[0].Source);
            Assert.Equal("2", Assert.Single(clone.RtspServerConfig.SelectedCameras));
        }

        [Fact]
        public void StorageUnits_PreV4OffersGigabytesOnly()
        {
            // The pre-V4 storage type offers only GB. It accepts a Percent volume, yet GetVolume
            // overwrites the TB passed in and reports GB.
            var storage = new CameraStorageConfig();
            Assert.Equal(new[] { "GB" }, storage.GetUnits());
            storage.SetVolume(10, StorageDataUnit.Percent);
            StorageDataUnit unit = StorageDataUnit.TB;
            storage.GetVolume(ref unit);
            Assert.Equal(StorageDataUnit.GB, unit);
            Assert.Equal(StorageDataUnit.Percent, new CameraStorageConfigV4().GetUnit("%"));
        }
    }
}
