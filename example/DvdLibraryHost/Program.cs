// Plays the MetaVideoEditorEvolved host's part: creates the Dvd Library Saver and saves the movie
// given on the command line, or opens its options.
using System;
using System.IO;
using System.Linq;
using MetaVideoEditorEvolved.AddIn.AddInViews;
using MetaVideoEditorEvolved.AddIn.Entity;
using SaverDvdLibrary;

namespace DvdLibraryHost
{
    /// <summary>
    /// Entry point that drives the Dvd Library Saver from the command line. Exit code 0 means done
    /// and 1 means bad arguments; other failures surface as uncaught exceptions.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: DvdLibraryHost.exe <movie folder or file> [Key=Value ...]");
                Console.WriteLine("       DvdLibraryHost.exe --options");
                Console.WriteLine("Keys: Title, Year, Duration, MPAARating, Overview, and lists split on ';':");
                Console.WriteLine("      Studios, Genres, Posters, Backdrops (http URLs or files), Cast (Activity:Full Name)");
                return 1;
            }

            SaverView saver = new DvdLibrary();
            if (args[0] == "--options")
            {
                if (saver.HasOption())
                {
                    saver.ShowOption();
                }
                return 0;
            }

            Movie movie = new Movie();
            foreach (string argument in args.Skip(1))
            {
                // With no '=' the separator is -1, so value becomes the whole argument. Math.Max
                // then gives an empty key, which lands in default as an unknown argument instead
                // of Substring throwing.
                int separator = argument.IndexOf('=');
                string value = argument.Substring(separator + 1);
                // Empty entries are dropped, so "A;;B" gives two items. This is computed for every
                // key but read only by the list keys.
                string[] items = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                switch (argument.Substring(0, Math.Max(separator, 0)))
                {
                    case "Title":
                        movie.Title = value;
                        break;
                    case "Year":
                        // A value that is not a whole number throws here and is not caught.
                        movie.Year = int.Parse(value);
                        break;
                    case "Duration":
                        movie.Duration = int.Parse(value);
                        break;
                    case "MPAARating":
                        movie.MPAARating = value;
                        break;
                    case "Overview":
                        movie.Overview = value;
                        break;
                    case "Studios":
                        movie.Studios.AddRange(items);
                        break;
                    case "Genres":
                        movie.Genres.AddRange(items);
                        break;
                    case "Posters":
                        movie.Posters.AddRange(items.Select(ToUri));
                        break;
                    case "Backdrops":
                        movie.Backdrops.AddRange(items.Select(ToUri));
                        break;
                    case "Cast":
                        // Splitting into at most two parts keeps later colons in the name:
                        // "Actor:A:B" gives Activity "Actor", FullName "A:B". With no colon, both
                        // take the whole item.
                        movie.CastMembers.AddRange(items.Select(o => o.Split(new[] { ':' }, 2)).Select(o => new CastMember() { Activity = o[0], FullName = o.Last() }));
                        break;
                    default:
                        Console.Error.WriteLine("Unknown argument: " + argument);
                        return 1;
                }
            }

            // args[0] is passed on as given, whether it names a file or a folder.
            saver.SaveMovie(args[0], movie);
            Console.WriteLine("Saved \"{0}\" for {1}", movie.Title, args[0]);
            return 0;
        }

        private static Uri ToUri(string item)
        {
            // Anything without "://" is treated as a path and resolved against the current
            // directory, because new Uri rejects a relative path.
            return item.Contains("://") ? new Uri(item) : new Uri(Path.GetFullPath(item));
        }
    }
}
