using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace qualelia.CaptureCAM
{
    /// <summary>Unit of a storage amount: bytes to the power of 1024, or a share of the drive.</summary>
    [DataContract]
    public enum StorageDataUnit
    {
        [EnumMember] MB,
        [EnumMember] GB,
        [EnumMember] TB,
        [EnumMember] Percent,
    }

    /// <summary>Where and how much a camera records: folder, volume, protected share, file size (KB), age limit.</summary>
    public interface ICameraStorageConfig
    {
        string Directory { get; set; }
        bool Enabled { get; set; }
        int FileSize { get; set; }
        /// <summary>The file size when the configuration was loaded (a changed size reinitialises the storage).</summary>
        int OriginalFileSize { get; set; }
        int MaxDays { get; set; }
        bool ReadOnly { get; set; }
        List<string> GetUnits();
        string GetUnitText(StorageDataUnit unit);
        StorageDataUnit GetUnit(string unitText);
        double GetVolume(ref StorageDataUnit unit);
        void SetVolume(double volume, StorageDataUnit unit);
        double GetProtected(ref StorageDataUnit unit);
        void SetProtected(double amount, StorageDataUnit unit);
    }

    /// <summary>Storage of a camera of a pre-V4 server: amounts in GB only.</summary>
    [DataContract]
    [KnownType(typeof(CameraStorageConfigV4))]
    [XmlInclude(typeof(CameraStorageConfigV4))]
    public class CameraStorageConfig : ICameraStorageConfig
    {
        /// <summary>Default size of a storage file in KB (512 MB, the least the storage page allows; the wizard doubles it for wide cameras).</summary>
        public const int DefaultFileSize = 512 * 1024;

        public CameraStorageConfig()
        {
            Enabled = true;
            FileSize = DefaultFileSize;
            VolumeUnit = StorageDataUnit.GB;
            ProtectedUnit = StorageDataUnit.GB;
        }

        [DataMember] public string Directory { get; set; }
        [DataMember] public bool Enabled { get; set; }
        [DataMember] public int FileSize { get; set; }
        [DataMember] public int MaxDays { get; set; }
        [DataMember] public double Volume { get; set; }
        [DataMember] public StorageDataUnit VolumeUnit { get; set; }
        [DataMember] public double Protected { get; set; }
        [DataMember] public StorageDataUnit ProtectedUnit { get; set; }
        [XmlIgnore] public int OriginalFileSize { get; set; }
        [XmlIgnore] public bool ReadOnly { get; set; }

        protected virtual StorageDataUnit[] Units
        {
            get { return new[] { StorageDataUnit.GB }; }
        }

        public List<string> GetUnits()
        {
            return Units.Select(GetUnitText).ToList();
        }

        public string GetUnitText(StorageDataUnit unit)
        {
            return unit == StorageDataUnit.Percent ? "%" : unit.ToString();
        }

        /// <summary>The unit shown as <paramref name="unitText"/>; an unknown text gives the first unit.</summary>
        public StorageDataUnit GetUnit(string unitText)
        {
            foreach (var unit in Units)
                if (string.Equals(GetUnitText(unit), unitText, StringComparison.OrdinalIgnoreCase))
                    return unit;
            return Units[0];
        }

        public double GetVolume(ref StorageDataUnit unit)
        {
            unit = Units.Contains(VolumeUnit) ? VolumeUnit : Units[0];
            return Volume;
        }

        public void SetVolume(double volume, StorageDataUnit unit)
        {
            Volume = volume;
            VolumeUnit = unit;
        }

        public double GetProtected(ref StorageDataUnit unit)
        {
            unit = Units.Contains(ProtectedUnit) ? ProtectedUnit : Units[0];
            return Protected;
        }

        public void SetProtected(double amount, StorageDataUnit unit)
        {
            Protected = amount;
            ProtectedUnit = unit;
        }
    }

    /// <summary>Storage of a camera of a V4 server: amounts in GB, TB or a share of the drive.</summary>
    [DataContract]
    public class CameraStorageConfigV4 : CameraStorageConfig
    {
        protected override StorageDataUnit[] Units
        {
            get { return new[] { StorageDataUnit.GB, StorageDataUnit.TB, StorageDataUnit.Percent }; }
        }
    }
}
