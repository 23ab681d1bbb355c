// Stand-in for the MetaVideoEditorEvolved host's download helper: fetches an image over
// http, or gives null when none could be had.
using System.Drawing;
using System.IO;
using System.Net;

namespace MetaVideoEditorEvolved.Helper
{
    public static class DownloadManager
    {
        public static Image RetrieveImage(string url)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    return Image.FromStream(new MemoryStream(client.DownloadData(url)));
                }
            }
            catch (WebException)
            {
                return null;
            }
            catch (System.ArgumentException)
            {
                return null;
            }
        }
    }
}
