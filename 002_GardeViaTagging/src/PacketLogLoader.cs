/*
 * Defines the loader contract, a synchronous and an asynchronous load from a file with progress
 * messages, and the loader for logs already saved in RawLog JSON form.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace GardeVia.Tagging
{
    public abstract class PacketLogLoader<T>
    {
        public abstract T LoadLog(FileInfo filePath);
        public abstract Task<T> LoadLogAsync(FileInfo filePath, IProgress<string> progress);
    }

    public class GardeViaRawLogLoader : PacketLogLoader<RawLog>
    {
        public override RawLog LoadLog(FileInfo filePath)
        {
            return RawLog.Deserialize(filePath.FullName);
        }

        public override async Task<RawLog> LoadLogAsync(FileInfo filePath, IProgress<string> progress)
        {
            // Deserialization runs on the thread pool, so both progress reports are raised from
            // that thread.
            return await Task.Run(() =>
            {
                progress.Report("Loading GardeVia Raw Log");
                var log = RawLog.Deserialize(filePath.FullName);
                progress.Report("Load Complete");
                return log;
            });
        }
    }
}
