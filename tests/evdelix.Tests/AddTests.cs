/*
 * Drive the add-files, add-folder and size-filter paths of Add through a started program instance.
 * Each test waits on the background worker, then checks the rows, the playlist summary and what
 * settings.txt records.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace evdelix.Tests
{
    public class AddTests
    {
        [Fact]
        public void AddFilesAddsTheChosenFileAfterTheEarlierRows()
        {
            using App app = App.StartWith(1);
            string added = App.Wav(app.Dir, "added.wav", "New Artist", "New Title", 1);
            app.Ui(() => Add.addFilesRelease());
            app.Answer(added);

            // Waiting for the worker to finish and the UI to unblock keeps the row and summary
            // reads from seeing a half-done add.
            Assert.True(app.WaitFor(() => Playlist.playList.Rows.Count == 2 && !Add.addBgWkr.IsBusy && !MainWindow.UI_Blocked));
            Assert.Equal("1. Artist0 - Title0|2. New Artist - New Title|2 tracks in playlist , total time: 00:00:01|True", app.Ui(() => string.Join("|",
                Playlist.playList.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Select(row => row.Cells[2].Value + " " + row.Cells[3].Value)
                .Concat(new[] { MainWindow.MW.plInfo.Text, TopMenu.sortToolStripMenuItem.Visible.ToString() }))));
            // The fourth line of settings.txt is expected to hold the folder of the file just
            // added.
            Assert.Equal(app.Dir, File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[3]);
        }

        [Fact]
        public void AddFolderTakesTheAudioFilesOfTheWholeTreeByExtension()
        {
            using App app = App.StartWith();
            string tree = Path.Combine(app.Dir, "tree");
            Directory.CreateDirectory(Path.Combine(tree, "sub"));
            App.Wav(tree, "top.wav", "Top", "Song", 1);
            // The upper-case extension and the subfolder show that matching ignores case and
            // searches the whole tree. The text file must be skipped, and so must cover.wav.jpg,
            // whose name only contains .wav.
            App.Wav(Path.Combine(tree, "sub"), "deep.WAV", "Deep", "Song", 1);
            File.WriteAllText(Path.Combine(tree, "notes.txt"), "not a song");
            File.WriteAllText(Path.Combine(tree, "cover.wav.jpg"), "not a song");
            app.Ui(path => MainWindow.MW.fbd.SelectedPath = path, tree);
            app.Ui(() => Add.addFolderRelease());
            app.Answer("");

            Assert.True(app.WaitFor(() => Playlist.SONGS.Count == 2 && !Add.addBgWkr.IsBusy));
            // Titles are sorted before comparing, so the order in which the worker met the files
            // does not matter.
            Assert.Equal(new[] { "Deep - Song", "Top - Song" }, app.Ui(() => Playlist.SONGS.Select(song => song.title).OrderBy(title => title).ToArray()));
        }

        [Fact]
        public void FilesOverTheSizeLimitAreLeftOut()
        {
            using App app = App.StartWith();
            string small = App.Wav(app.Dir, "small.wav", "Small", "Song", 1);
            string big = Path.Combine(app.Dir, "big.wav");
            using (FileStream file = File.Create(big)) file.SetLength(Add.Bytes_Limit + 1);
            string limit = Path.Combine(app.Dir, "limit.wav");
            // A file of exactly Bytes_Limit bytes stays and one byte over is dropped; the result
            // keeps the input order.
            using (FileStream file = File.Create(limit)) file.SetLength(Add.Bytes_Limit);

            Assert.Equal(new[] { small, limit }, app.Ui(paths => Add.verifyFilesBySize(paths), new[] { small, big, limit }));
        }
    }
}
