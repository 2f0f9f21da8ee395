using System.IO;
using System.Text;

namespace SyveTia.Common.Windows.File
{
    /// <summary>
    /// A shell shortcut (.lnk file) to a local file, written in the Shell Link binary format
    /// ([MS-SHLLINK]): the header, a LinkInfo holding the target's local path, and the description
    /// and working folder strings.
    /// </summary>
    public class ShellShortcut
    {
        private const int HasLinkInfo = 0x02;
        private const int HasName = 0x04;
        private const int HasWorkingDir = 0x10;
        private const int IsUnicode = 0x80;

        private static readonly byte[] ShellLinkClassId = { 0x01, 0x14, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 };

        private readonly string mLinkPath;

        public ShellShortcut(string linkPath)
        {
            mLinkPath = linkPath;
        }

        public string Description { get; set; }

        /// <summary>
        /// The target's full local path.
        /// </summary>
        public string Path { get; set; }

        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Writes the shortcut file, replacing one that is there.
        /// </summary>
        public void Save()
        {
            using (var writer = new BinaryWriter(System.IO.File.Create(mLinkPath), Encoding.Unicode))
            {
                int flags = HasLinkInfo | IsUnicode;
                flags |= string.IsNullOrEmpty(Description) ? 0 : HasName;
                flags |= string.IsNullOrEmpty(WorkingDirectory) ? 0 : HasWorkingDir;

                // ShellLinkHeader: size, class id, flags, file attributes (normal), three file times,
                // file size, icon index, show command (normal), hot key and reserved fields
                writer.Write(0x4C);
                writer.Write(ShellLinkClassId);
                writer.Write(flags);
                writer.Write(0x80);
                writer.Write(new byte[3 * 8 + 4 + 4]);
                writer.Write(1);
                writer.Write(new byte[2 + 2 + 4 + 4]);

                // LinkInfo: a VolumeID (fixed drive, no label) and the local base path
                byte[] localBasePath = Encoding.Default.GetBytes(Path + "\0");
                const int headerSize = 0x1C, volumeIdSize = 0x11;
                writer.Write(headerSize + volumeIdSize + localBasePath.Length + 1);
                writer.Write(headerSize);
                writer.Write(1);
                writer.Write(headerSize);
                writer.Write(headerSize + volumeIdSize);
                writer.Write(0);
                writer.Write(headerSize + volumeIdSize + localBasePath.Length);
                writer.Write(volumeIdSize);
                writer.Write(3);
                writer.Write(0);
                writer.Write(0x10);
                writer.Write((byte)0);
                writer.Write(localBasePath);
                writer.Write((byte)0);

                WriteString(writer, flags & HasName, Description);
                WriteString(writer, flags & HasWorkingDir, WorkingDirectory);

                // Terminal block of the extra data
                writer.Write(0);
            }
        }

        // A StringData structure: its length in characters, then its UTF-16 characters
        private static void WriteString(BinaryWriter writer, int flag, string value)
        {
            if (flag != 0)
            {
                writer.Write((short)value.Length);
                writer.Write(value.ToCharArray());
            }
        }
    }
}
