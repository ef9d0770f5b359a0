/*
 * Reads one audio file's path, artist, title and playable length with TagLib, and writes edited
 * tags back to the file, to SONGS and to the playlist grid.
 */
using System;
using System.Windows.Forms;
using TagLib;

namespace evdelix
{
    class Song
    {

        public string path;

        public string performers;
        public string songtitle;

        public string title;

        public double ms;

        public Song(string filePath)
        {
            performers = "";
            songtitle = "";

            File file = File.Create(filePath);

            // When a file has no performer tag the array is empty, so indexing [0] throws and the
            // artist stays empty.
            try
            {
                performers = file.Tag.Performers[0];
            }
            catch
            {
                performers = "";
            }

            songtitle = file.Tag.Title;

            // A null tag title joins as empty. For example, artist X with no title gives "X - ".
            title = performers + " - " + songtitle;

            path = filePath;
            // Stored 450 ms short of the real duration, so 180000 ms becomes 179550.
            ms = file.Properties.Duration.TotalMilliseconds - 450;

        }


        /// <summary>
        /// rowIndex is a grid row whose Cells[0] gives the SONGS index, so this still works after
        /// the grid is reordered. The file is saved first, then the in-memory song is updated, then
        /// column 3 is updated on the UI thread.
        /// </summary>
        public static void updateTag(int rowIndex, string newArtist, string newTitle)
        {
            int cellValue = Convert.ToInt16(Playlist.playList.Rows[rowIndex].Cells[0].Value);
            File file = File.Create(Playlist.SONGS[cellValue].path);

            file.Tag.Performers = new string[] { newArtist };
            file.Tag.Title = newTitle;

            file.Save();
            file.Dispose();

            Playlist.SONGS[cellValue].performers = newArtist;
            Playlist.SONGS[cellValue].songtitle = newTitle;
            Playlist.SONGS[cellValue].title = newArtist + " - " + newTitle;

            MainWindow.MW.Invoke(new Action(() => { Playlist.playList.Rows[rowIndex].Cells[3].Value = Playlist.SONGS[cellValue].title; }));
        }
    }

}
