/*
 * Hands out read streams over zip archives embedded as manifest resources in the assembly that
 * defines BinarySource. Each static factory fixes one resource name, and the assembly is only
 * looked up when a stream is first requested. The test subclass replaces the stream with fixed
 * bytes, so its resource name is never read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace WinRecs.Updater.Content
{
    public class BinarySource
    {
        private readonly string resourceName;
        /// <summary>
        /// Resolved on first access through GetAssembly; Lazy's default thread-safety mode runs
        /// that lookup once, even under concurrent calls.
        /// </summary>
        private readonly Lazy<Assembly> assembly;

        protected BinarySource(string resourceName)
        {
            this.resourceName = resourceName;
            assembly = new Lazy<Assembly>(GetAssembly);
        }

        private Assembly Assembly
        {
            get
            {
                return assembly.Value;
            }
        }

        /// <summary>
        /// GetManifestResourceStream returns null when no resource with this name is embedded. The
        /// caller owns the returned stream and must dispose it.
        /// </summary>
        public virtual Stream GetResourceStream()
        {
            return Assembly.GetManifestResourceStream(resourceName);
        }
        public static BinarySource WinRecsClientBinarySource()
        {
            return new BinarySource("WinRecs.Updater.Content.Resources.wrclient.zip");
        }
        public static BinarySource AutoBatchBinarySource()
        {
            return new BinarySource("WinRecs.Updater.Content.Resources.autobatch.zip");
        }
        public static BinarySource Hl7ListenerBinarySource()
        {
            return new BinarySource("WinRecs.Updater.Content.Resources.hl7listener.zip");
        }
        public static BinarySource Hl7QueueBinarySource()
        {
            return new BinarySource("WinRecs.Updater.Content.Resources.hl7queue.zip");
        }
        private static Assembly GetAssembly()
        {
            return Assembly.GetAssembly(typeof(BinarySource));
        }

    }

    public class TestWinRecsClientBinarySource : BinarySource
    {
        public TestWinRecsClientBinarySource()
            : base("")
        { }

        /// <summary>
        /// Never touches the assembly: each call returns a fresh stream over the four UTF-8 bytes
        /// of TEST.
        /// </summary>
        public override Stream GetResourceStream()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes("TEST"));
        }

    }
}
