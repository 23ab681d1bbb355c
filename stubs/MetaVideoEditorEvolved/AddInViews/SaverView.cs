// Stand-in for the MetaVideoEditorEvolved host's add-in view of a saver: the host loads
// each saver add-in through it and calls these members.
using MetaVideoEditorEvolved.AddIn.Entity;

namespace MetaVideoEditorEvolved.AddIn.AddInViews
{
    public abstract class SaverView
    {
        public abstract void SaveEpisode(string mediaLocation, Episode episode);

        public abstract void SaveMovie(string mediaLocation, Movie movie);

        public abstract void SaveSeason(string mediaLocation, Season season);

        public abstract void SaveSerie(string mediaLocation, Serie serie);

        public abstract void ShowOption();

        public abstract bool HasOption();
    }
}
