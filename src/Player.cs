/*
 * Plays one song at a time through a single IrrKlang engine and works out which playlist row and
 * song come next. getNewRowAndSongIndex turns a "prev" or "next" request and the current row into
 * a row index and a song index, using the grid order or shuffleList depending on settings. Play
 * either resumes a paused track or loads SONGS[currentlyPlaying] and starts it, and it registers
 * SoundEvent so that a natural end queues the main worker with "stoppedbyitself". Stop releases
 * both the sound and its source, leaving track and file null for the next start.
 */
using IrrKlang;
using System;
using System.Linq;
using System.Windows.Forms;
using static evdelix.DisplayInfo;
using static evdelix.MainWindow;
using static evdelix.Playlist;
using static evdelix.RepeatShuffle;
using static evdelix.TrackBar;

namespace evdelix
{
    /// <summary>
    /// Receives IrrKlang stop notifications for each started track; only a natural end of playback
    /// does anything, and stops with any other cause are ignored.
    /// </summary>
    public class SoundEvent : ISoundStopEventReceiver
    {
        public void OnSoundStopped(ISound sound, StopEventCause reason, object userData)
        {
            if (reason == StopEventCause.SoundFinishedPlaying)
            {
                Console.WriteLine("The track finished itself!");
                // If the main worker is busy, here or when the queued start runs, the end event is
                // dropped and no follow-up action runs.
                if (!MainBgWorker.mainBgWorker.IsBusy)
                {
                    // BeginInvoke queues the start on the UI thread without waiting, because this
                    // callback may run outside it. IsBusy is checked again there because the
                    // worker may have started in the meantime.
                    MW.BeginInvoke((Action)(() =>
                    {
                        if (!MainBgWorker.mainBgWorker.IsBusy) MainBgWorker.mainBgWorker.RunWorkerAsync("stoppedbyitself");
                    }));

                }
            }

        }
    }



    static class Player
    {


        /// <summary>
        /// One engine is shared by every call. A source added through it stays registered until
        /// Stop removes it by name.
        /// </summary>
        public static ISoundEngine soundInterface = new ISoundEngine();
        /// <summary>
        /// Source of the loaded song, null when nothing is loaded. Stop needs its Name to
        /// unregister it.
        /// </summary>
        public static ISoundSource file = null;
        /// <summary>
        /// The sound currently created by the engine. Play treats null, or a track that is not
        /// paused, as a request to start a new song.
        /// </summary>
        public static ISound track = null;
        static SoundEvent soundEvent = new SoundEvent();


        /// <summary>
        /// Index into SONGS, not a grid row; -1 means no song is chosen. Play indexes SONGS with it
        /// directly, so it must be valid before a fresh start.
        /// </summary>
        public static int currentlyPlaying = -1;
        /// <summary>
        /// Copied from Song.ms, which is already 450 ms shorter than the file's real duration.
        /// </summary>
        public static long currentSongLength = 0;
        public static string currentSongDisplayTotalTime = string.Empty;
        public static bool backToPlaying = false;
        public static bool stoppingForGood = false;
        /// <summary>
        /// True only while Play2D runs, so other code can tell that a load is in progress.
        /// </summary>
        public static bool loadingSong = false;




        /// <summary>
        /// Returns {row, song}, where row is a grid row and song is the SONGS index stored in that
        /// row's Cells[0]. {-1,-1} means there is nothing to move to, and it is also returned for
        /// any operation other than "prev" or "next". A rowIndex of -1 means there is no current
        /// row.
        /// </summary>
        public static int[] getNewRowAndSongIndex(string operation, int rowIndex)
        {
            if (!Program.settings[0])
            {
                if (!Program.settings[1])
                {
                    // Plain order without wrap. With 5 rows, "prev" from row 0 gives {-1,-1}, and
                    // "prev" from row 3 gives row 2 with its Cells[0] value. With no current row,
                    // "prev" starts at the last row.
                    if (operation == "prev")
                    {
                        if (rowIndex == 0) return new int[] { -1, -1 };
                        if (rowIndex == -1) return new int[] { playList.Rows.Count - 1, Convert.ToInt16(playList.Rows[playList.Rows.Count - 1].Cells[0].Value) };

                        rowIndex--;
                        return new int[] { rowIndex, Convert.ToInt16(playList.Rows[rowIndex].Cells[0].Value) };
                    }

                    else if (operation == "next")
                    {
                        // The end test counts SONGS while rows are read from the grid, so the two
                        // must hold the same number of entries.
                        if (rowIndex == SONGS.Count() - 1) return new int[] { -1, -1 };
                        if (rowIndex == -1)
                            return new int[] { 0, Convert.ToInt16(playList.Rows[0].Cells[0].Value) };

                        rowIndex++;
                        return new int[] { rowIndex, Convert.ToInt16(playList.Rows[rowIndex].Cells[0].Value) };
                    }
                }

                // repeat all songs is enabled
                else if (Program.settings[1])
                {
                    if (operation == "prev")
                    {
                        // With wrap, stepping back from row 0 or from no row lands on the last
                        // row, for example row 4 of 5. Stepping forward past the end returns to
                        // row 0.
                        if (rowIndex == -1 || rowIndex == 0) return new int[] { playList.Rows.Count - 1, Convert.ToInt16(playList.Rows[playList.Rows.Count - 1].Cells[0].Value) };
                        rowIndex--;
                        return new int[] { rowIndex, Convert.ToInt16(playList.Rows[rowIndex].Cells[0].Value) };
                    }

                    else if (operation == "next")
                    {
                        if (rowIndex == -1 || rowIndex == SONGS.Count() - 1)
                            return new int[] { 0, Convert.ToInt16(playList.Rows[0].Cells[0].Value) };

                        rowIndex++;
                        return new int[] { rowIndex, Convert.ToInt16(playList.Rows[rowIndex].Cells[0].Value) };
                    }
                }
            }

            else if (Program.settings[0])
            {
                // i is the step through shuffleList: -1 for "prev" and +1 for "next". A value of 0
                // marks a list that was just rebuilt, whose new end is the answer.
                int i = -1;

                if (operation == "next") i = 1;

                if (!Program.settings[1])
                {
                    if (operation == "prev")
                    {
                        // Without repeat, reaching either end of shuffleList stops instead of
                        // wrapping.
                        if (currentlyPlaying != -1 && currentlyPlaying == shuffleList.First()) return new int[] { -1, -1 };
                    }
                    else if (operation == "next" && currentlyPlaying != -1 && currentlyPlaying == shuffleList.Last()) return new int[] { -1, -1 };
                }

                else if (Program.settings[1])
                {
                    if (operation == "prev")
                    {
                        // With repeat, at the boundary the list is rebuilt by createShuffleList
                        // with the current song passed in. "prev" then takes the new last entry
                        // and "next" the new first.
                        if (shuffleList.Count != 0 && currentlyPlaying == shuffleList.First()) { createShuffleList(-1, -1, currentlyPlaying, false); i = 0; }
                    }
                    else if (operation == "next" && shuffleList.Count != 0 && currentlyPlaying == shuffleList.Last()) { createShuffleList(-1, currentlyPlaying, -1, false); i = 0; }
                }

                if (rowIndex != -1)
                {
                    if (i == 0)
                    {
                        if (operation == "prev")
                        {
                            return new int[] { findRowIndex(shuffleList.Last()), shuffleList.Last() };
                        }

                        else if (operation == "next")
                        {
                            return new int[] { findRowIndex(shuffleList.First()), shuffleList.First() };
                        }

                    }
                    else
                    {
                        // Finds the current song in shuffleList and takes its neighbour. For
                        // example, with the list {4,1,3} while song 1 plays, "next" yields song 3
                        // and the row findRowIndex reports for it.
                        return new int[] { findRowIndex(shuffleList[shuffleList.IndexOf(currentlyPlaying) + i]), shuffleList[shuffleList.IndexOf(currentlyPlaying) + i] };
                    }
                }
                else if (rowIndex == -1)
                {
                    // With no current row, a random song index from 0 to Rows.Count-1 is picked.
                    // Its row is looked up instead of being assumed equal to the index.
                    int rnd = new Random().Next(0, playList.Rows.Count);

                    return new int[] { findRowIndex(rnd), rnd };
                }


            }

            return new int[] { -1, -1 };

        }

        /// <summary>
        /// A paused track resumes in place, with no change to position, UI or timers. Otherwise
        /// SONGS[currentlyPlaying] is loaded and started from the beginning.
        /// </summary>
        public static void Play()
        {


            if (track != null)
            {
                if (track.Paused == true)
                {
                    Console.WriteLine("Play function - resume track!");

                    track.Paused = false;
                    return;
                }
            }

            Console.WriteLine("Play function - play new track!");

            stoppingForGood = false;

            if (Program.settings[0])
            {
                if (shuffleList.Count == 0)
                {
                    // The shuffle order is built on the first fresh start with settings[0] set,
                    // with the current song passed in.
                    createShuffleList(currentlyPlaying, -1, -1, false);
                }
            }

            // The true argument asks the engine to preload the whole file into memory before
            // playing.
            file = soundInterface.GetSoundSource(SONGS[currentlyPlaying].path, true);

            currentSongLength = (long)SONGS[currentlyPlaying].ms;
            currentSongDisplayTotalTime = DisplayInfo.getUpdatedTime(SONGS[currentlyPlaying].ms, false);

            if (!playlistBusy) //we dont want the row location to change during change mode (of playlist), because the found currently played row may be wrong, because we used the -450 ms tick
            {
                // Invoke waits for the UI thread, so the controls are disabled before loading
                // begins and are enabled again only after Play2D returns.
                MW.Invoke((Action)(() => { enableUiElements(false); }));
            }

            loadingSong = true;

            // The arguments mean: not looped, not started paused, no sound effects.
            track = soundInterface.Play2D(file, false, false, false);

            loadingSong = false;

            if (!playlistBusy) //we dont want the row location to change during change mode (of playlist), because the found currently played row may be wrong, because we used the -450 ms tick
            {
                MW.Invoke((Action)(() =>
                {
                    enableUiElements(true);
                }));
            }

            // The receiver is set on each new sound object, so it must be set again after every
            // Play2D.
            track.setSoundStopEventReceiver(soundEvent);

            // The timers start only when the user is not holding the track bar and they are not
            // already running.
            if (!TrackBar.grabbed && TrackBar.command != "run")
            {
                TrackBar.command = "run";
                DisplayInfo.command = "run";

                TrackBar.stopWatch.Start();
            }


        }

        /// <summary>
        /// Throws when no track exists, so it must only be called while a track is loaded.
        /// </summary>
        public static void Pause()
        {
            Console.WriteLine("Pause function fired!");

            track.Paused = true;
        }

        /// <summary>
        /// Does nothing when no track is loaded, so a second call has no effect.
        /// </summary>
        public static void Stop()
        {
            if (track != null)
            {
                Console.WriteLine("Stop function fired!");

                track.Stop();
                track.Dispose();
                track = null;
                // GetSoundSource added the source to the engine, which keeps it until it is removed.
                soundInterface.RemoveSoundSource(file.Name);
                file = null;
            }
        }


        /// <summary>
        /// The position is in milliseconds. The cast to uint keeps only the low 32 bits of larger
        /// values.
        /// </summary>
        public static void MoveSongTo(ulong position)
        {
            track.PlayPosition = (uint)position;
        }




    }
}
