// Stand-in for the MetaVideoEditorEvolved host's tracer: one instance, whose errors are
// appended to a log file named after FileName in the temporary folder.
using System;
using System.IO;

namespace MetaVideoEditorEvolved.Helper
{
    public enum TracerLevel
    {
        Error,
        Info
    }

    public class Tracer
    {
        private static readonly Tracer tracerInstance = new Tracer();

        public static Tracer TracerInstance
        {
            get
            {
                return tracerInstance;
            }
        }

        public TracerLevel Level { get; set; }

        public string FileName { get; set; }

        public void TraceError(string message, Exception exception)
        {
            File.AppendAllText(Path.Combine(Path.GetTempPath(), this.FileName + ".log"), string.Format("{0:s} Error {1}: {2}{3}", DateTime.Now, message, exception, Environment.NewLine));
        }
    }
}
