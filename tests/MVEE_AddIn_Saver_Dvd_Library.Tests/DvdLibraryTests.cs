/*
 * Tests the DvdLibrary saver: first construction writes a default configuration, the trace level
 * in the configuration sets the shared Tracer, SaveMovie writes a disc id file next to the movie
 * and metadata into the info cache folder under that id, posters and backdrops are copied or
 * downloaded, and a failed save is traced and rethrown. Each test configures the add-in by
 * serializing a ConfigurationAddIn before constructing DvdLibrary. The constructor snapshots the
 * machine-wide configuration file and creates a private temporary folder, and Dispose restores
 * both.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using MetaVideoEditorEvolved.AddIn.Entity;
using MetaVideoEditorEvolved.Helper;
using Xunit;

namespace SaverDvdLibrary.Tests
{
    // The add-in keeps one configuration file for the machine: the tests of this one class run in turn,
    // and each puts the file back as it found it.
    public class DvdLibraryTests : IDisposable
    {
        /// <summary>
        /// The file these tests expect ConfigurationManager to read and write; it is shared by
        /// every test, so it is saved and restored around each one.
        /// </summary>
        private static readonly string configurationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MetaVideoEditorEvolved\\AddIn\\SaverDvdLibrary.config");

        /// <summary>
        /// Null means no file existed before the test, so Dispose deletes whatever the test wrote
        /// instead of restoring bytes.
        /// </summary>
        private readonly byte[] savedConfiguration;

        private readonly DirectoryInfo folder;

        public DvdLibraryTests()
        {
            savedConfiguration = File.Exists(configurationPath) ? File.ReadAllBytes(configurationPath) : null;
            // A new GUID subfolder per test instance keeps files written by different tests apart;
            // CreateDirectory also creates the missing parent folders.
            folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DvdLibraryTests", Guid.NewGuid().ToString()));
        }

        public void Dispose()
        {
            if (savedConfiguration == null)
            {
                File.Delete(configurationPath);
            }
            else
            {
                File.WriteAllBytes(configurationPath, savedConfiguration);
            }
            // Recursive delete also removes the cache subfolders and every image or XML file the
            // saver wrote.
            folder.Delete(true);
        }

        /// <summary>
        /// The configuration is written before construction because the tests expect the
        /// constructor to read it, so serializing afterwards would not affect this instance.
        /// </summary>
        private DvdLibrary CreateDvdLibrary(string infoCacheFolder, string traceLevel)
        {
            ConfigurationManager.Serialize(new ConfigurationAddIn() { InfoCacheFolder = infoCacheFolder, TraceLevel = traceLevel });
            return new DvdLibrary();
        }

        /// <summary>
        /// Returns the full path so it can serve both as a media location and as a local image
        /// source for a file URI.
        /// </summary>
        private string CreateFile(string name, string content)
        {
            string path = Path.Combine(folder.FullName, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void FirstCreationWritesTheDefaultConfiguration()
        {
            // File.Delete does not throw when the file is absent, so the constructor always starts
            // with no configuration.
            File.Delete(configurationPath);

            new DvdLibrary();

            ConfigurationAddIn configuration = ConfigurationManager.Deserialize();
            Assert.Equal(string.Empty, configuration.InfoCacheFolder);
            Assert.Equal("Error", configuration.TraceLevel);
        }

        [Fact]
        public void CreationWithAnEmptyTraceLevelTracesInfo()
        {
            // Setting Error first means the Info assertion can only pass if the second
            // construction changed the single static Tracer instance.
            CreateDvdLibrary(string.Empty, "Error");

            CreateDvdLibrary(string.Empty, string.Empty);

            Assert.Equal(TracerLevel.Info, Tracer.TracerInstance.Level);
            // The empty trace level is expected to stay empty in the file rather than be replaced
            // by a default.
            Assert.Equal(string.Empty, ConfigurationManager.Deserialize().TraceLevel);
        }

        [Fact]
        public void SaveMovieWritesTheDiscIdInTheMovieFolder()
        {
            DvdLibrary dvdLibrary = CreateDvdLibrary(string.Empty, "Error");

            // The media location is a file, so the disc id file is expected in its folder; with an
            // empty InfoCacheFolder no folder.jpg is expected even though a local poster is given.
            dvdLibrary.SaveMovie(CreateFile("movie.avi", "video"), new Movie() { Title = "Alien", Posters = { new Uri(CreateFile("poster.jpg", "poster")) } });

            XElement disc = XElement.Load(Path.Combine(folder.FullName, "mvee.dvdid.xml"));
            Assert.Equal("Alien", disc.Element("Name").Value);
            Assert.True(Guid.TryParse(disc.Element("ID").Value, out _));
            Assert.False(File.Exists(Path.Combine(folder.FullName, "folder.jpg")));

            // Saving into the folder itself is expected to overwrite the Name in the same
            // mvee.dvdid.xml.
            dvdLibrary.SaveMovie(folder.FullName, new Movie() { Title = "Aliens" });

            Assert.Equal("Aliens", XElement.Load(Path.Combine(folder.FullName, "mvee.dvdid.xml")).Element("Name").Value);
        }

        [Fact]
        public void SaveMovieWritesTheMetadataInTheInfoCacheFolder()
        {
            DirectoryInfo infoCache = folder.CreateSubdirectory("cache");
            Movie movie = new Movie() { Title = "Alien", Overview = "In space.", MPAARating = "R", Year = 1979, Duration = 117 };
            movie.Studios.AddRange(new[] { "Fox", "Brandywine" });
            movie.Genres.AddRange(new[] { "Horror", "Sci-Fi" });
            movie.CastMembers.Add(new CastMember() { Activity = "Actor", FullName = "Sigourney Weaver" });
            movie.CastMembers.Add(new CastMember() { Activity = "Director", FullName = "Ridley Scott" });
            movie.CastMembers.Add(new CastMember() { Activity = "actress", FullName = "Veronica Cartwright" });
            movie.CastMembers.Add(new CastMember() { Activity = "Writer", FullName = "Dan O'Bannon" });

            CreateDvdLibrary(infoCache.FullName, "Error").SaveMovie(folder.FullName, movie);

            // The ID in the disc file names the metadata file in the cache: id + ".xml".
            string id = XElement.Load(Path.Combine(folder.FullName, "mvee.dvdid.xml")).Element("ID").Value;
            XElement metadata = XElement.Load(Path.Combine(infoCache.FullName, id + ".xml"));
            Assert.Equal(id, metadata.Element("DvdId").Value);
            XElement mdrDvd = metadata.Element("MDR-DVD");
            Assert.Equal("Alien", mdrDvd.Element("dvdTitle").Value);
            Assert.Equal("Fox;Brandywine", mdrDvd.Element("studio").Value);
            // Of the four cast members, Actor and actress are expected here, joined with ';' in
            // list order, while Director goes to its own element and Writer appears in neither.
            Assert.Equal("Sigourney Weaver;Veronica Cartwright", mdrDvd.Element("leadPerformer").Value);
            Assert.Equal("Ridley Scott", mdrDvd.Element("director").Value);
            Assert.Equal("R", mdrDvd.Element("MPAARating").Value);
            // Year 1979 is expected as "1979 01 01".
            Assert.Equal("1979 01 01", mdrDvd.Element("releaseDate").Value);
            Assert.Equal("Horror;Sci-Fi", mdrDvd.Element("genre").Value);
            Assert.Equal("117", mdrDvd.Element("duration").Value);
            Assert.Equal("Alien", mdrDvd.Element("title").Element("titleTitle").Value);
            Assert.Equal("In space.", mdrDvd.Element("title").Element("synopsis").Value);
        }

        [Fact]
        public void SaveMovieWithoutYearNorListsLeavesThemEmpty()
        {
            DirectoryInfo infoCache = folder.CreateSubdirectory("cache");

            CreateDvdLibrary(infoCache.FullName, "Error").SaveMovie(folder.FullName, new Movie() { Title = "Alien" });

            XElement mdrDvd = XElement.Load(infoCache.GetFiles().Single().FullName).Element("MDR-DVD");
            // Year left at 0 is expected to give no releaseDate element, while empty lists give
            // empty elements; Single also checks that the cache holds exactly one file.
            Assert.Null(mdrDvd.Element("releaseDate"));
            Assert.Equal(string.Empty, mdrDvd.Element("studio").Value);
            Assert.Equal(string.Empty, mdrDvd.Element("leadPerformer").Value);
            Assert.Equal(string.Empty, mdrDvd.Element("genre").Value);
        }

        [Fact]
        public async Task SaveMovieWritesThePosterAndTheBackdrops()
        {
            // A real 3 by 2 JPEG so the downloaded poster can be decoded as an image; its width is
            // checked at the end.
            byte[] jpeg;
            using (Bitmap bitmap = new Bitmap(3, 2))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // Port 0 lets the system pick a free port, read back from LocalEndpoint when building
            // the poster URL.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // One-shot HTTP server: it accepts a single connection, waits for the request line,
            // answers with an HTTP/1.0 header carrying Content-Length and then the body, and
            // closing the connection ends the response.
            Task server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    new StreamReader(stream).ReadLine();
                    byte[] header = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: image/jpeg\r\nContent-Length: " + jpeg.Length + "\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    stream.Write(jpeg, 0, jpeg.Length);
                }
            });
            // A stale backdrop5.jpg is expected to be removed by the save.
            CreateFile("backdrop5.jpg", "old");
            Movie movie = new Movie() { Title = "Alien" };
            // The http poster comes first, so folder.jpg is expected to be the downloaded image
            // (width 3) and the local poster after it is not used.
            movie.Posters.Add(new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/poster.jpg"));
            movie.Posters.Add(new Uri(CreateFile("poster.png", "local poster")));
            movie.Backdrops.Add(new Uri(CreateFile("first.jpg", "first")));
            movie.Backdrops.Add(new Uri(CreateFile("second.jpg", "second")));

            DvdLibrary dvdLibrary = CreateDvdLibrary(folder.CreateSubdirectory("cache").FullName, "Error");

            dvdLibrary.SaveMovie(folder.FullName, movie);
            // Awaiting the server task also rethrows any exception it raised.
            await server;
            listener.Stop();

            using (Image poster = Image.FromFile(Path.Combine(folder.FullName, "folder.jpg")))
            {
                Assert.Equal(3, poster.Width);
            }
            // Backdrops are expected as backdrop.jpg, backdrop1.jpg in list order, with the bytes
            // copied unchanged, since "first" is not a valid image.
            Assert.Equal("first", File.ReadAllText(Path.Combine(folder.FullName, "backdrop.jpg")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(folder.FullName, "backdrop1.jpg")));
            Assert.False(File.Exists(Path.Combine(folder.FullName, "backdrop5.jpg")));

            // With the http poster removed the local file is first, and its bytes are expected to
            // overwrite folder.jpg as they are.
            movie.Posters.RemoveAt(0);
            dvdLibrary.SaveMovie(folder.FullName, movie);

            Assert.Equal("local poster", File.ReadAllText(Path.Combine(folder.FullName, "folder.jpg")));
        }

        [Fact]
        public void SaveMovieIntoAMissingFolderTracesAndThrows()
        {
            // The log the tests expect the saver's Tracer to write, named after FileName in the
            // temporary folder; deleting it first means any text found came from this test.
            string log = Path.Combine(Path.GetTempPath(), "DvdLibrarySaver.log");
            File.Delete(log);

            // The exception is expected to reach the caller after being traced, not to be
            // swallowed.
            Assert.Throws<DirectoryNotFoundException>(() => CreateDvdLibrary(string.Empty, "Error").SaveMovie(Path.Combine(folder.FullName, "missing"), new Movie()));

            Assert.Contains("Exception in the saver dvd library", File.ReadAllText(log));
        }
    }
}
