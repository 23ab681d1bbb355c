/*
 * Holds the two settings the add-in saves as XML: the folder where per-disc metadata files are
 * written and the name of the tracer level. Both are kept as plain strings.
 */
namespace SaverDvdLibrary
{
    public class ConfigurationAddIn
    {
        private string infoCacheFolderField;
    
        public string InfoCacheFolder
        {
            get
            {
                return this.infoCacheFolderField;
            }
            set
            {
                this.infoCacheFolderField = value;
            }
        }

        private string traceLevelField;

        public string TraceLevel
        {
            get
            {
                return this.traceLevelField;
            }
            set
            {
                this.traceLevelField = value;
            }
        }
    }
}
