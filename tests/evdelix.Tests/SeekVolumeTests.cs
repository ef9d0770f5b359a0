/*
 * Check seeking by clicks on the track bar, setting the volume by clicks and mute, and switching
 * the time display. The tests click real screen points and compare the player's position and the
 * engine volume with values worked out from the control sizes.
 */
using System.Drawing;
using Xunit;

namespace evdelix.Tests
{
    public class SeekVolumeTests
    {
        [Fact]
        public void ClickOnTheTrackBarMovesThePlayPosition()
        {
            using App app = App.StartWith(60);
            app.Ui(() => PlayPause.playPauseRelease());
            Assert.True(app.WaitFor(() => Player.track != null && TrackBar.command == "run"));
            // The click centres the button at x = 100, so its left edge goes to 100 - width / 2.
            app.Click(() => MainWindow.MW.slider.PointToScreen(new Point(100, 5)));

            Assert.True(app.WaitFor(() => TrackBar.command == "run" && !TrackBar.onClickWorker.IsBusy));
            // The expected position maps the button's left edge over the slider's free travel.
            // With a 20 px button on a 420 px bar and a length of 60000, x = 100 gives 90 × 60000
            // / 400 = 13500.
            long[] got = app.Ui(() => new long[] { Player.track.PlayPosition,
                (100 - MainWindow.MW.sliderButton.Width / 2) * Player.currentSongLength / (MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width) });
            // Up to 1500 of slack covers the playback between the seek and the read.
            Assert.InRange(got[0], got[1], got[1] + 1500);
            // Passing 2000 beyond the target shows that playback goes on from the new position.
            Assert.True(app.WaitFor(() => Player.track.PlayPosition > 2000 + (100 - MainWindow.MW.sliderButton.Width / 2) * Player.currentSongLength / (MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width)));

            // A click released before its press is handled, as when the window is busy, seeks all
            // the same and ends the press.
            Point point = app.Ui(() => MainWindow.MW.slider.PointToScreen(new Point(180, 5)));
            // Blocking the UI thread for half a second lets both the press and the release queue
            // up before either is handled.
            app.Ui(() => { MainWindow.MW.BeginInvoke(new System.Action(() => System.Threading.Thread.Sleep(500))); });
            App.Xdo("mousemove " + point.X + " " + point.Y + " click 1");
            Assert.True(app.WaitFor(() => !TrackBar.grabbed && TrackBar.command == "run" && !TrackBar.onClickWorker.IsBusy
                && Player.track.PlayPosition > (180 - MainWindow.MW.sliderButton.Width / 2) * Player.currentSongLength / (MainWindow.MW.slider.Width - MainWindow.MW.sliderButton.Width)));
        }

        [Fact]
        public void ClickOnTheVolumeBarSetsTheLevelOfTheEngineAndMuteBringsItBack()
        {
            using App app = App.StartWith(1);
            // The bar starts full: the label shows 100 and the engine volume is 1.
            Assert.Equal("100 1", app.Ui(() => MainWindow.MW.volumeValue.Text + " " + Player.soundInterface.SoundVolume));
            // A click 30 px down the bar centres the 10 px button there: its top at 25, level 50.
            app.Click(() => MainWindow.MW.volumeBar.PointToScreen(new Point(5, 30)));
            Assert.True(app.WaitFor(() => !Volume.volumeBgWorker.IsBusy && MainWindow.MW.volumeValue.Text == "50"));
            // The engine volume is the label level divided by 100.
            Assert.Equal(0.5f, app.Ui(() => Player.soundInterface.SoundVolume));
            // A click below the button lands on the filled part, placed at the button: the same
            // rule gives its top at 40, level 20.
            app.Click(() => MainWindow.MW.volumeBar.PointToScreen(new Point(5, 45)));
            Assert.True(app.WaitFor(() => !Volume.volumeBgWorker.IsBusy && MainWindow.MW.volumeValue.Text == "20"));

            app.Ui(() => Mute.muteRelease());
            Assert.True(app.WaitFor(() => !Volume.volumeBgWorker.IsBusy && MainWindow.MW.volumeValue.Text == "0"));
            // Mute sets the engine volume to 0 and the fourth settings flag to true.
            Assert.Equal("0 True", app.Ui(() => Player.soundInterface.SoundVolume + " " + Program.settings[3]));

            app.Ui(() => Mute.muteRelease());
            Assert.True(app.WaitFor(() => !Volume.volumeBgWorker.IsBusy && MainWindow.MW.volumeValue.Text == "20"));
            // Unmuting brings back the level held before the mute, 20, and clears the flag.
            Assert.Equal("0.2 False", app.Ui(() => Player.soundInterface.SoundVolume + " " + Program.settings[3]));
        }

        [Fact]
        public void ClickOnTheTimeSwitchesToTheRemainingTimeAndIsSaved()
        {
            using App app = App.StartWith(60);
            app.Ui(() => PlayPause.playPauseRelease());
            Assert.True(app.WaitFor(() => MainWindow.MW.timeDisplay.Visible && MainWindow.MW.timeDisplay.Text.StartsWith("00:00:0")));
            app.Click(() => MainWindow.MW.timeDisplay.PointToScreen(new Point(5, 5)));

            // Once the display counts down, the 60-second song with a few seconds played shows
            // 00:00:5x.
            Assert.True(app.WaitFor(() => DisplayInfo.timeDesc && MainWindow.MW.timeDisplay.Text.StartsWith("00:00:5")));
            // The switch is saved at once, as the sixth digit of the first settings line.
            Assert.Equal("0000011", System.IO.File.ReadAllLines(System.IO.Path.Combine(app.Dir, "settings.txt"))[0]);
        }
    }
}
