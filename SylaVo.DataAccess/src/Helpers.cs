using System;
using System.IO;

namespace SylaVo.DataAccess
{
    public static class Helpers
    {
        // The current time in Unix epoch seconds, as the pick times are stored.
        public static long EpochNow
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        // Copies the stream to the file at path, making its folder if missing.
        public static void CopyBinaryFile(Stream source, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var target = File.Create(path))
            {
                source.CopyTo(target);
            }
        }
    }
}
