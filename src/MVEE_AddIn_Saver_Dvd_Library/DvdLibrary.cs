/*
 * Saves movie metadata in a disc-library layout. Each SaveMovie writes a small disc identity file
 * with a fresh GUID beside the media. When a cache folder is configured, it also writes a metadata
 * XML named after that GUID into that folder, and poster and backdrop images into the media
 * folder. Settings are loaded once when the add-in is constructed, and the options window edits
 * the same object. Episode, season and series saves do nothing.
 */
using System.AddIn;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MetaVideoEditorEvolved.AddIn.AddInViews;
using MetaVideoEditorEvolved.AddIn.Entity;
using System.IO;
using MetaVideoEditorEvolved.Helper;
using System;
using System.Diagnostics;

namespace SaverDvdLibrary
{
    [AddIn("Dvd Library Saver", Version = "1.0.0.0", Description = "Dvd Library Saver", Publisher = "Quatara Welvario")]
    public class DvdLibrary : SaverView
    {
        private ConfigurationAddIn configurationAddIn;

        public DvdLibrary()
        {
            configurationAddIn = ConfigurationManager.Deserialize();
            // A null result means no settings file exists yet. Defaults of an empty cache folder
            // and Error level are written out so the file is there on the next start.
            if (configurationAddIn == null)
            {
                configurationAddIn = new ConfigurationAddIn();
                configurationAddIn.InfoCacheFolder = string.Empty;
                configurationAddIn.TraceLevel = TracerLevel.Error.ToString();
                ConfigurationManager.Serialize(configurationAddIn);
            }
            // An empty level falls back to Info. Any other text must be a TracerLevel member name,
            // or Enum.Parse throws and construction fails.
            Tracer.TracerInstance.Level = string.IsNullOrEmpty(configurationAddIn.TraceLevel) ? TracerLevel.Info : (TracerLevel)Enum.Parse(typeof(TracerLevel), configurationAddIn.TraceLevel);
            Tracer.TracerInstance.FileName = "DvdLibrarySaver";
        }


        public override void SaveEpisode(string mediaLocation, MetaVideoEditorEvolved.AddIn.Entity.Episode episode)
        {
        }

        public override void SaveMovie(string mediaLocation, MetaVideoEditorEvolved.AddIn.Entity.Movie movie)
        {
            try
            {
                // mediaLocation can be a folder or a media file. For a file, output goes to its
                // containing folder.
                DirectoryInfo folder = new DirectoryInfo(mediaLocation);
                if (File.Exists(mediaLocation))
                {
                    folder = folder.Parent;
                }
                Disc disc = new Disc() { ID = Guid.NewGuid().ToString(), Name = movie.Title };
                using (StreamWriter sw = new StreamWriter(Path.Combine(folder.FullName, "mvee.dvdid.xml")))
                {
                    new XmlSerializer(typeof(Disc)).Serialize(sw, disc);
                }

                // With no cache folder set, only the disc identity file is written, with no
                // metadata XML and no images.
                if (!string.IsNullOrEmpty(configurationAddIn.InfoCacheFolder))
                {
                    METADATA metadata = new METADATA();
                    metadata.DvdId = disc.ID;
                    metadata.NeedsAttribution = true;
                    metadata.MDRDVD = new METADATAMDRDVD();
                    metadata.MDRDVD.MetadataExpires = DateTime.MinValue;
                    metadata.MDRDVD.version = 5.0m;
                    metadata.MDRDVD.dvdTitle = movie.Title;
                    //studio
                    string studio = string.Empty;
                    foreach (string studioName in movie.Studios)
                    {
                        studio += studioName + ";";
                    }
                    // Each list is joined by adding a semicolon after every item and then dropping
                    // the last character. For example, studios A and B give "A;B;" and then "A;B",
                    // while an empty list leaves an empty string.
                    if (!string.IsNullOrEmpty(studio))
                    {
                        studio = studio.Substring(0, studio.Length - 1);
                    }
                    metadata.MDRDVD.studio = studio;
                    //actors
                    string actors = string.Empty;
                    // Cast members are picked by a case-insensitive substring of Activity, so
                    // Actor matches "act" and Director matches "dir". A member whose Activity
                    // matches both appears in both lists.
                    foreach (CastMember person in movie.CastMembers.Where(o => o.Activity.ToLower().Contains("act")))
                    {
                        actors += person.FullName + ";";
                    }
                    if (!string.IsNullOrEmpty(actors))
                    {
                        actors = actors.Substring(0, actors.Length - 1);
                    }
                    metadata.MDRDVD.leadPerformer = actors;
                    //director
                    string directors = string.Empty;
                    foreach (CastMember person in movie.CastMembers.Where(o => o.Activity.ToLower().Contains("dir")))
                    {
                        directors += person.FullName + ";";
                    }
                    if (!string.IsNullOrEmpty(directors))
                    {
                        directors = directors.Substring(0, directors.Length - 1);
                    }
                    metadata.MDRDVD.director = directors;
                    //MPAARating
                    metadata.MDRDVD.MPAARating = movie.MPAARating;
                    //Year
                    if (movie.Year != 0)
                    {
                        // A nonzero year becomes a fixed first-of-January string: for example,
                        // 1999 gives "1999 01 01". A year of 0 leaves releaseDate null.
                        metadata.MDRDVD.releaseDate = movie.Year + " 01 01";
                    }
                    //genre
                    string genre = string.Empty;
                    foreach (string genreName in movie.Genres)
                    {
                        genre += genreName + ";";
                    }
                    if (!string.IsNullOrEmpty(genre))
                    {
                        genre = genre.Substring(0, genre.Length - 1);
                    }
                    metadata.MDRDVD.genre = genre;
                    //duration
                    metadata.MDRDVD.duration = movie.Duration.ToString();
                    //title
                    metadata.MDRDVD.title = new METADATAMDRDVDTitle();
                    metadata.MDRDVD.title.titleTitle = movie.Title;
                    metadata.MDRDVD.title.synopsis = movie.Overview;

                    //save information
                    using (StreamWriter sw = new StreamWriter(Path.Combine(configurationAddIn.InfoCacheFolder, disc.ID + ".xml")))
                    {
                        new XmlSerializer(typeof(METADATA)).Serialize(sw, metadata);
                    }




                    // Images go to the media folder, not the cache folder. An empty banner list is
                    // passed, so the banner step in SaveImage has nothing to write.
                    SaveImage(folder.FullName, movie.Posters, movie.Backdrops, new List<Uri>());

                }
            }
            catch (Exception ex)
            {
                // Any failure, including file access and download errors, is traced and then
                // rethrown unchanged to the host.
                Tracer.TracerInstance.TraceError("Exception in the saver dvd library", ex);
                throw;
            }
        }


        public override void SaveSeason(string mediaLocation, MetaVideoEditorEvolved.AddIn.Entity.Season season)
        {
        }

        public override void SaveSerie(string mediaLocation, MetaVideoEditorEvolved.AddIn.Entity.Serie serie)
        {
        }

        public override void ShowOption()
        {
            // The dialog gets the add-in's own settings object, so Save in the dialog updates it
            // in memory as well as on disk. The next SaveMovie uses the new cache folder.
            new Option(configurationAddIn).ShowDialog();
        }

        public override bool HasOption()
        {
            return true;
        }

        /// <summary>
        /// Replaces the artwork in mediaLocation. folder.jpg and every file starting with
        /// "backdrop" are deleted first, so stale backdrops from an earlier, longer list do not
        /// survive.
        /// </summary>
        private void SaveImage(string mediaLocation, List<Uri> poster, List<Uri> backdrops, List<Uri> banner)
        {
            if (File.Exists(Path.Combine(mediaLocation, "folder.jpg")))
            {
                File.Delete(Path.Combine(mediaLocation, "folder.jpg"));
            }
            foreach (FileInfo fileInfo in new DirectoryInfo(mediaLocation).GetFiles("backdrop*"))
            {
                File.Delete(fileInfo.FullName);
            }
            foreach (Uri posterurl in poster)
            {
                // A URI whose absolute text contains "http" is downloaded, and the first image
                // that downloads ends the loop. Otherwise the local path is copied over folder.jpg
                // and the loop moves on to the next poster.
                if (posterurl.AbsoluteUri.Contains("http"))
                {
                    System.Drawing.Image image = DownloadManager.RetrieveImage(posterurl.AbsoluteUri);
                    if (image != null)
                    {
                        image.Save(Path.Combine(mediaLocation, "folder.jpg"));
                        break;
                    }
                }
                else
                {
                    File.Copy(posterurl.LocalPath, Path.Combine(mediaLocation, "folder.jpg"), true);
                }

            }
            if (backdrops.Any())
            {
                for (int i = 0; i < backdrops.Count; i++)
                {
                    // Index 0 becomes backdrop.jpg and later entries are numbered: three backdrops
                    // give backdrop.jpg, backdrop1.jpg and backdrop2.jpg. A failed download leaves
                    // its name unused.
                    string backdrop = i == 0 ? "backdrop.jpg" : string.Format("backdrop{0}.jpg", i);
                    if (backdrops[i].AbsoluteUri.Contains("http"))
                    {
                        var image = DownloadManager.RetrieveImage(backdrops[i].AbsoluteUri);
                        if (image != null)
                        {
                            image.Save(Path.Combine(mediaLocation, backdrop));
                        }
                    }
                    else
                    {
                        File.Copy(backdrops[i].LocalPath, Path.Combine(mediaLocation, backdrop), true);
                    }
                }
                // The banner is looked at only when there is at least one backdrop. Only its first
                // entry is used, saved as banner.jpg.
                if (banner.Any())
                {
                    var bannerUri = banner.First().AbsoluteUri;
                    if (bannerUri.Contains("http"))
                    {
                        var image = DownloadManager.RetrieveImage(bannerUri);
                        if (image != null)
                        {
                            image.Save(Path.Combine(mediaLocation, "banner.jpg"));
                        }
                    }
                    else
                    {
                        File.Copy(banner.First().LocalPath, Path.Combine(mediaLocation, "banner.jpg"), true);
                    }
                }
            }

        }
    }
}
