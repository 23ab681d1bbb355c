// Stand-in for the MetaVideoEditorEvolved host's entities that it hands to a saver add-in:
// only the members that the Dvd Library Saver reads.
using System;
using System.Collections.Generic;

namespace MetaVideoEditorEvolved.AddIn.Entity
{
    public class Movie
    {
        public Movie()
        {
            this.Studios = new List<string>();
            this.Genres = new List<string>();
            this.CastMembers = new List<CastMember>();
            this.Posters = new List<Uri>();
            this.Backdrops = new List<Uri>();
        }

        public string Title { get; set; }

        public string Overview { get; set; }

        public string MPAARating { get; set; }

        public int Year { get; set; }

        public int Duration { get; set; }

        public List<string> Studios { get; set; }

        public List<string> Genres { get; set; }

        public List<CastMember> CastMembers { get; set; }

        public List<Uri> Posters { get; set; }

        public List<Uri> Backdrops { get; set; }
    }

    public class CastMember
    {
        public string Activity { get; set; }

        public string FullName { get; set; }
    }

    public class Episode
    {
    }

    public class Season
    {
    }

    public class Serie
    {
    }
}
