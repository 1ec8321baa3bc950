/*
 * Base for a device made of firmware chips. The constructor loads the device's FWFileInfo.ini,
 * lets the subclass create its chips, hands each chip its matching entry, then lets the subclass
 * load latest versions from VersionHistory.ini. Both files are JSON read from
 * Resources/{DeviceName} under the application folder. Chip progress is forwarded through
 * ReportProgress to this device's ProgressChanged event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using FirmwareUpdateCore.Model.Chips;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Devices
{
    public abstract class BaseDevice
    {
        public abstract string DeviceName { get; }

        public event Action<float>? ProgressChanged;

        public BaseChip[] Chips { get; protected set; } = [];

        protected List<FWFileInfo> FWFileInfos { get; private set; } = [];

        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        /// <summary>
        /// The order matters: infos must be loaded before chips can be matched, and chips must
        /// exist before matching and before version history is written into them. A missing file or
        /// an unmatched chip throws here, so the device cannot be constructed.
        /// </summary>
        protected BaseDevice()
        {
            LoadFWFileInfos();
            InitChips();
            AssignFWFileInfoToChips();
            LoadVersionHistory();
        }

        protected string DeviceResourcePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", DeviceName); }
        }

        private void LoadFWFileInfos()
        {
            var path = Path.Combine(DeviceResourcePath, "FWFileInfo.ini");
            if (!File.Exists(path))
                throw new FileNotFoundException($"FWFileInfo.ini not found for device {DeviceName}.", path);

            var json = File.ReadAllText(path);
            // A JSON null literal deserializes to null and throws InvalidDataException; malformed
            // JSON throws from the serializer itself.
            FWFileInfos = JsonSerializer.Deserialize<List<FWFileInfo>>(json, JsonOptions)
                ?? throw new InvalidDataException($"Failed to parse FWFileInfo.ini for device {DeviceName}.");
        }

        private void AssignFWFileInfoToChips()
        {
            foreach (var chip in this.Chips)
            {
                // Matching is exact and case-sensitive on Name == ChipName; with duplicate entries
                // the first one wins.
                var info = FWFileInfos.FirstOrDefault(x => x.Name == chip.ChipName)
                    ?? throw new InvalidDataException($"FWFileInfo for chip {chip.ChipName} not found in device {DeviceName}.");
                chip.FWFileInfo = info;
            }
        }

        protected abstract void InitChips();

        protected List<T> ReadVersionHistory<T>()
        {
            var path = Path.Combine(DeviceResourcePath, "VersionHistory.ini");
            if (!File.Exists(path))
                throw new FileNotFoundException($"VersionHistory.ini not found for device {DeviceName}.", path);

            var json = File.ReadAllText(path);
            // Unlike FWFileInfo.ini, a null result becomes an empty list instead of throwing.
            return JsonSerializer.Deserialize<List<T>>(json, JsonOptions) ?? new List<T>();
        }

        protected abstract void LoadVersionHistory();

        public abstract Task<bool> UpdateAllChipsFWAsync();

        /// <summary>
        /// Read firmware versions of all chips that support version check.
        /// Chips that do not support version check are skipped.
        /// </summary>
        public virtual async Task ReadAllChipsVersionAsync()
        {
            // Chips are read one at a time, in Chips order.
            foreach (var chip in this.Chips)
            {
                if (chip.IsFirmwareVersionCheck)
                    await chip.ReadChipFWVersionAsync();
            }
        }

        protected void ReportProgress(float progress)
        {
            try
            {
                ProgressChanged?.Invoke(progress);
            }
            catch
            {
            }
        }
    }
}
