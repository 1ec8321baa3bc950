/*
 * Builds a signed firmware image by placing a signature block in front of a binary file's bytes
 * and saving the result beside the original, and computes a CRC-32 over a whole file. The nested
 * classes lay out a flash ID table as fixed-size byte fields: a 4-byte table header and a list of
 * 32-byte entries.
 */
namespace HIDCoreLibrary;
public class FwMerge
{
    public static FwMerge Instance { get; } = new FwMerge();
    public FwMerge() { }

    /// <summary>
    /// The result is SignedCode followed directly by the file bytes, with no separator. Any
    /// exception yields false instead of propagating, whether from a missing file, a null
    /// SignedCode or a failed write. Example: 256 signature bytes plus a 1000-byte fw.bin give a
    /// 1256-byte fw_Signed.bin in the same folder.
    /// </summary>
    public bool SignedFWImage(byte[] SignedCode, string BinFile)
    {

        try
        {
            byte[] ReadBinFileArr = File.ReadAllBytes(BinFile);

            byte[] outBinArray = new byte[SignedCode.Length + ReadBinFileArr.Length];

            Buffer.BlockCopy(SignedCode, 0, outBinArray, 0, SignedCode.Length);
            Buffer.BlockCopy(ReadBinFileArr, 0, outBinArray, SignedCode.Length, ReadBinFileArr.Length);

            string? directory = Path.GetDirectoryName(BinFile);
            // GetDirectoryName returns null for a root path, and the empty string then makes
            // Path.Combine yield a bare file name, which resolves against the current directory.
            directory ??= string.Empty;
            string filenameWithoutExt = Path.GetFileNameWithoutExtension(BinFile);
            string ext = Path.GetExtension(BinFile);

            // Combine them back
            File.WriteAllBytes(Path.Combine(directory, filenameWithoutExt + "_Signed" + ext), outBinArray);

            return true;
        }
        catch (Exception)
        {
            return false;
        }


    }

    /// <summary>
    /// Reads the entire file into memory and hashes it with Force.Crc32. Unlike SignedFWImage, I/O
    /// errors are rethrown to the caller.
    /// </summary>
    public uint CalculateFileCRC32(string filePath)
    {
        try
        {
            byte[] fileContent = File.ReadAllBytes(filePath);

            // Compute CRC32
            uint fileCRC32 = Force.Crc32.Crc32Algorithm.Compute(fileContent);

            return fileCRC32;
        }
        catch (Exception)
        {

            throw;
        }
    }
    public class TableInformation
    {
        public byte TotalNumber { get; set; }
        public byte[] Reserved { get; set; } = new byte[3]; // Reserved 3 byte
    }

    public class FlashID
    {
        /// <summary>
        /// Field sizes total 32 bytes: six 4-byte fields, two 1-byte fields and 6 reserved bytes.
        /// </summary>
        public byte[] PhysicalAddress { get; set; } = new byte[4];
        public byte[] MaxSize { get; set; } = new byte[4];
        public byte[] CurrentFWVersion { get; set; } = new byte[4];
        public byte[] TargetFWVersion { get; set; } = new byte[4];
        public byte[] TargetFWFileSize { get; set; } = new byte[4];
        public byte[] TargetFWFileCRC32 { get; set; } = new byte[4];
        public byte[] DigitalSignatureAlgorithm { get; set; } = new byte[1];
        public byte[] ComponentID { get; set; } = new byte[1];
        public byte[] Reserved { get; set; } = new byte[6]; // Reserved 6 byte
    }

    public class FlashIDTable
    {
        public TableInformation TableInformation { get; set; } = new TableInformation();
        public List<FlashID> FlashIDs { get; set; } = new List<FlashID>();
    }


}
