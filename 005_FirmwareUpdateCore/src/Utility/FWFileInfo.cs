/*
 * Plain data holders with no behavior. FWFileInfo gathers the strings that identify one firmware
 * target, plus the command-line arguments and file names used with its tool. The four
 * version-history classes each hold nullable version strings for one board family.
 */
namespace FirmwareUpdateCore.Utility
{
    /// <summary>
    /// String properties default to empty, so an unset value reads as "" rather than null. Only the
    /// three argument properties and ResultFileName start with non-empty defaults, which callers
    /// can overwrite.
    /// </summary>
    public class FWFileInfo
    {
        // CPU/模組類別，例如 "HUB1", "HUB2", "M30"
        public string Device { get; set; } = "";

        // 顯示名稱，例如 "XL-SLMH920C 主版"
        public string Name { get; set; } = "";

        // 軟體結構名稱，例如 "XL-SLMH920C.Main"
        public string StructureName { get; set; } = "";

        // 韌體檔名（不含擴充名），例如 "HB920_MCU"
        public string FileName { get; set; } = "";

        // 執行工具名稱，例如 "HB920pi"
        public string ToolName { get; set; } = "";

        // 讀取韌體版本的參數，例如 "/F1"
        public string ReadHub1Arg { get; set; } = "/F1";

        // 讀取韌體版本的參數，例如 "/F2"
        public string ReadHub2Arg { get; set; } = "/F2";

        // 更新韌體的參數，例如 "/UD"
        public string UpdateArg { get; set; } = "/UD";

        // 工具執行結果檔名，例如 "Result.txt"
        public string ResultFileName { get; set; } = "Result.txt";

        // 韌體檔名，例如 "HB920_MCU.bin"
        public string BinfileName { get; set; } = "";
    }

    /// <summary>
    /// Has the same three properties as HB921VersionHistory. Each is nullable but starts as an
    /// empty string, so null appears only if a caller assigns it.
    /// </summary>
    public class  HB920VersionHistory
    {
        // 主版本
        public string? MainVersion { get; set; } = "";
        // VL817韌體
        public string? VL817 { get; set; } = "";
        // GSV2201S韌體
        public string? GSV2201S { get; set; } = "";
    }

    public class HB921VersionHistory
    {
        // 主版本
        public string? MainVersion { get; set; } = "";
        // VL817韌體
        public string? VL817 { get; set; } = "";
        // GSV2201S韌體
        public string? GSV2201S { get; set; } = "";
    }

    /// <summary>
    /// Differs from the HB920 and HB921 shapes only in its third property, which is RTD2145 in
    /// place of GSV2201S.
    /// </summary>
    public class HB922VersionHistory
    {
        // 主版本
        public string? MainVersion { get; set; } = "";
        // VL817韌體
        public string? VL817 { get; set; } = "";
        // RTD2145韌體
        public string? RTD2145 { get; set; } = "";
    }

    /// <summary>
    /// Has just two properties: the main version and the M30 firmware version.
    /// </summary>
    public class M30VersionHistory
    {
        // 主版本
        public string? MainVersion { get; set; } = "";
        // M30韌體
        public string? M30 { get; set; } = "";
    }
}
