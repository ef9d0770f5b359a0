/*
 * Check playing, pausing, stopping, advancing and the choice of the next row and song. The tests
 * drive the transport handlers on the UI thread and wait on the worker flags before reading the
 * player's state. The numbers given to StartWith act as song lengths: one-second songs end within
 * a check, and 30-second ones keep playing through it.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace evdelix.Tests
{
    public class PlaybackTests
    {
        [Fact]
        public void PlayGoesOnToTheNextSongAtTheEndAndStopsAfterTheLast()
        {
            using App app = App.StartWith(1, 2);
            // With no row selected, play is expected to start from the first row.
            app.Ui(() => { Playlist.playList.ClearSelection(); PlayPause.playPauseRelease(); });

            Assert.True(app.WaitFor(() => Player.currentlyPlaying == 0 && MainWindow.MW.Text == "Artist0 - Title0"));
            Assert.True(app.WaitFor(() => Player.currentlyPlaying == 1 && MainWindow.MW.songLabel.Text == "Artist1 - Title1"));
            // After the last song ends, the player drops the track, sets the index to -1 and puts
            // back the default title.
            Assert.True(app.WaitFor(() => Player.track == null && Player.currentlyPlaying == -1 && MainWindow.MW.Text == "AwesomePlayer"));
        }

        [Fact]
        public void NewRowAndSongIndexFollowsTheEndsRepeatAndShuffle()
        {
            using App app = App.StartWith(1, 1, 1);
            // Rows in order: row i holds song i.
            Assert.Equal("-1,-1 1,1 0,0 2,2", app.Ui(() => string.Join(" ", new[] {
                Player.getNewRowAndSongIndex("prev", 0), Player.getNewRowAndSongIndex("prev", 2),
                Player.getNewRowAndSongIndex("next", -1), Player.getNewRowAndSongIndex("prev", -1) }.Select(a => a[0] + "," + a[1]))));
            // Without repeat, next from the last row gives -1,-1, and the first test shows this
            // ends playback.
            Assert.Equal("-1,-1", app.Ui(() => string.Join(",", Player.getNewRowAndSongIndex("next", 2))));

            app.Ui(() => Program.settings[1] = true);
            // With repeat set through settings[1], the ends wrap: prev from row 0 gives the last
            // row and next from row 2 gives row 0, while next from row 1 still moves to row 2.
            Assert.Equal("2,2 0,0 2,2", app.Ui(() => string.Join(" ", new[] {
                Player.getNewRowAndSongIndex("prev", 0), Player.getNewRowAndSongIndex("next", 2), Player.getNewRowAndSongIndex("next", 1) }.Select(a => a[0] + "," + a[1]))));

            // Shuffle, set through settings[0], walks shuffleList around the playing song. In the
            // order 2, 0, 1 with song 0 playing, next gives 1 and prev gives 2.
            app.Ui(() => { Program.settings[0] = true; Program.settings[1] = false; RepeatShuffle.shuffleList.AddRange(new[] { 2, 0, 1 }); Player.currentlyPlaying = 0; });
            Assert.Equal("1,1 2,2", app.Ui(() => string.Join(" ", new[] {
                Player.getNewRowAndSongIndex("next", 0), Player.getNewRowAndSongIndex("prev", 0) }.Select(a => a[0] + "," + a[1]))));
            app.Ui(() => Player.currentlyPlaying = 1);
            // Song 1 is last in the shuffled order, so without repeat there is no next.
            Assert.Equal("-1,-1", app.Ui(() => string.Join(",", Player.getNewRowAndSongIndex("next", 1))));

            // With repeat, the end of the shuffled order starts a new order that does not begin
            // with the song just played.
            app.Ui(() => Program.settings[1] = true);
            Assert.Equal("3 True", app.Ui(() => {
                int[] next = Player.getNewRowAndSongIndex("next", 1);
                return RepeatShuffle.shuffleList.Distinct().Count() + " " + (next[1] == RepeatShuffle.shuffleList[0] && next[1] != 1);
            }));
            // Song 0 begins the new order about half the time, as song 2 does.
            Assert.InRange(app.Ui(() => Enumerable.Range(0, 300).Count(i => {
                // The list and the index are reset in each round, so every draw starts from the
                // same last-song state.
                RepeatShuffle.shuffleList.Clear(); RepeatShuffle.shuffleList.AddRange(new[] { 2, 0, 1 }); Player.currentlyPlaying = 1;
                return Player.getNewRowAndSongIndex("next", 1)[1] == 0; })), 100, 200);
        }

        [Fact]
        public void PauseKeepsThePositionAndPlayResumesFromIt()
        {
            using App app = App.StartWith(30);
            app.Ui(() => PlayPause.playPauseRelease());
            // Waiting for a position above 500 makes sure the song has really been playing before
            // the pause.
            Assert.True(app.WaitFor(() => Player.track != null && Player.track.PlayPosition > 500 && !MainBgWorker.mainBgWorker.IsBusy));
            app.Ui(() => PlayPause.playPauseRelease());
            Assert.True(app.WaitFor(() => Player.track.Paused && PlayPause.play_pause.Tag.ToString() == "play" && !MainBgWorker.mainBgWorker.IsBusy));
            uint paused = app.Ui(() => Player.track.PlayPosition);
            System.Threading.Thread.Sleep(500);
            // After half a second the position must not have moved, which shows the pause holds.
            Assert.Equal(paused, app.Ui(() => Player.track.PlayPosition));

            app.Ui(() => PlayPause.playPauseRelease());
            Assert.True(app.WaitFor(() => !Player.track.Paused && PlayPause.play_pause.Tag.ToString() == "pause"));
            // Resume must continue from the paused position, allowing up to 1000 of progress
            // before the read.
            Assert.InRange(app.Ui(() => Player.track.PlayPosition), paused, paused + 1000);
        }

        [Fact]
        public void StopClearsTheDisplaysAndTheTitle()
        {
            using App app = App.StartWith(30);
            app.Ui(() => PlayPause.playPauseRelease());
            Assert.True(app.WaitFor(() => Player.track != null && MainWindow.MW.timeDisplay.Visible && !MainBgWorker.mainBgWorker.IsBusy));
            app.Ui(() => Stop.stopRelease());

            Assert.True(app.WaitFor(() => Player.track == null && !MainBgWorker.mainBgWorker.IsBusy && !DisplayInfo.timeWorker.IsBusy));
            // The doubled space comes from the emptied song label, which sits between the
            // visibility flag and the play tag.
            Assert.Equal("AwesomePlayer False  play", app.Ui(() => MainWindow.MW.Text + " " + MainWindow.MW.timeDisplay.Visible + " " + MainWindow.MW.songLabel.Text + " " + PlayPause.play_pause.Tag));
        }

        [Fact]
        public void AGoneFileGivesTheWarningInsteadOfPlaying()
        {
            using App app = App.StartWith(30);
            File.Delete(Path.Combine(app.Dir, "song0.wav"));
            app.Ui(() => PlayPause.playPauseRelease());
            app.WaitForDialog();
            // The message label is the first control WarningWindow adds, so Controls[0] holds the
            // text.
            Assert.Equal("Not able to play. The file is gone !", app.Ui(() => Application.OpenForms.Cast<Form>().Single(form => form.Modal).Controls[0].Text));
            App.Xdo("key Escape");

            Assert.True(app.WaitFor(() => !MainBgWorker.mainBgWorker.IsBusy && Player.track == null && Player.currentlyPlaying == -1));
        }

        [Fact]
        public void ASongEndingOntoAGoneFileWarnsAndStops()
        {
            using App app = App.StartWith(1, 30);
            File.Delete(Path.Combine(app.Dir, "song1.wav"));
            app.Ui(() => { Playlist.playList.ClearSelection(); PlayPause.playPauseRelease(); });
            app.WaitForDialog();
            // The one-second first song ends, and moving on to the deleted second file raises the
            // warning, which Escape closes.
            App.Xdo("key Escape");

            Assert.True(app.WaitFor(() => Player.track == null && !MainBgWorker.mainBgWorker.IsBusy && Player.currentlyPlaying == -1));
            Assert.Equal("AwesomePlayer play", app.Ui(() => MainWindow.MW.Text + " " + PlayPause.play_pause.Tag));
        }

        [Fact]
        public void RepeatAndShuffleTogglesAreSavedAndShuffleStartsWithThePlayingSong()
        {
            using App app = App.StartWith(30, 30, 30);
            app.Ui(() => { Playlist.focusOnPlayList(1); PlayPause.playPauseRelease(); });
            Assert.True(app.WaitFor(() => Player.currentlyPlaying == 1 && !MainBgWorker.mainBgWorker.IsBusy));
            app.Ui(() => { RepeatShuffle.repeatRelease(); RepeatShuffle.shuffleRelease(); });
            Assert.True(app.WaitFor(() => !RepeatShuffle.rsBgWorker.IsBusy && RepeatShuffle.shuffleList.Count == 3));
            // The first two digits are the shuffle and repeat flags, both now 1.
            Assert.Equal("1100001", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);
            // The new shuffled order starts with the song already playing.
            Assert.Equal(1, app.Ui(() => RepeatShuffle.shuffleList[0]));

            app.Ui(() => { RepeatShuffle.repeatRelease(); RepeatShuffle.shuffleRelease(); });
            Assert.True(app.WaitFor(() => !RepeatShuffle.rsBgWorker.IsBusy && RepeatShuffle.shuffleList.Count == 0));
            Assert.Equal("0000001", File.ReadAllLines(Path.Combine(app.Dir, "settings.txt"))[0]);
        }
    }
}
