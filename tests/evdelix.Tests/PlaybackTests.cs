using System.Linq;
using Xunit;

namespace evdelix.Tests
{
    public class PlaybackTests
    {
        [Fact]
        public void PlayGoesOnToTheNextSongAtTheEndAndStopsAfterTheLast()
        {
            App app = App.StartWith(1, 2);
            app.Ui(() => { Playlist.playList.ClearSelection(); PlayPause.playPauseRelease(); });

            Assert.True(app.WaitFor(() => Player.currentlyPlaying == 0 && MainWindow.MW.Text == "Artist0 - Title0"));
            Assert.True(app.WaitFor(() => Player.currentlyPlaying == 1 && MainWindow.MW.songLabel.Text == "Artist1 - Title1"));
            Assert.True(app.WaitFor(() => Player.track == null && Player.currentlyPlaying == -1 && MainWindow.MW.Text == "AwesomePlayer"));
        }

        [Fact]
        public void NewRowAndSongIndexFollowsTheEndsRepeatAndShuffle()
        {
            App app = App.StartWith(1, 1, 1);
            // Rows in order: row i holds song i.
            Assert.Equal("-1,-1 1,1 0,0 2,2", app.Ui(() => string.Join(" ", new[] {
                Player.getNewRowAndSongIndex("prev", 0), Player.getNewRowAndSongIndex("prev", 2),
                Player.getNewRowAndSongIndex("next", -1), Player.getNewRowAndSongIndex("prev", -1) }.Select(a => a[0] + "," + a[1]))));
            Assert.Equal("-1,-1", app.Ui(() => string.Join(",", Player.getNewRowAndSongIndex("next", 2))));

            app.Ui(() => Program.settings[1] = true);
            Assert.Equal("2,2 0,0 2,2", app.Ui(() => string.Join(" ", new[] {
                Player.getNewRowAndSongIndex("prev", 0), Player.getNewRowAndSongIndex("next", 2), Player.getNewRowAndSongIndex("next", 1) }.Select(a => a[0] + "," + a[1]))));

            app.Ui(() => { Program.settings[0] = true; Program.settings[1] = false; RepeatShuffle.shuffleList.AddRange(new[] { 2, 0, 1 }); Player.currentlyPlaying = 0; });
            Assert.Equal("1,1 2,2", app.Ui(() => string.Join(" ", new[] {
                Player.getNewRowAndSongIndex("next", 0), Player.getNewRowAndSongIndex("prev", 0) }.Select(a => a[0] + "," + a[1]))));
            app.Ui(() => Player.currentlyPlaying = 1);
            Assert.Equal("-1,-1", app.Ui(() => string.Join(",", Player.getNewRowAndSongIndex("next", 1))));

            // With repeat, the end of the shuffled order starts a new order that does not begin
            // with the song just played.
            app.Ui(() => Program.settings[1] = true);
            Assert.Equal("3 True", app.Ui(() => {
                int[] next = Player.getNewRowAndSongIndex("next", 1);
                return RepeatShuffle.shuffleList.Distinct().Count() + " " + (next[1] == RepeatShuffle.shuffleList[0] && next[1] != 1);
            }));
        }
    }
}
