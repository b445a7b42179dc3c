/*
 * Runs a one-screen alarm clock. It shows the current time in 12-hour form, keeps one daily alarm
 * time and a volume in shared preferences, and plays a bundled sound when the clock reaches that
 * minute. OnCreate restores the saved values, wires every handler, then enables a timer whose
 * Elapsed handler runs off the UI thread, refreshes the display and compares the time with the
 * armed one. The button and seek bar handlers change the fields the timer reads, persist them and
 * call checkAlarm to sync an indicator image. The timer and the seek bar's test sound share the
 * mediaPlayer field under a lock on the timer.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Views;
using System;
using System.Timers;

namespace AlarmClock
{
    [Activity(Label = "簡易目覚まし時計ツール", MainLauncher = true, Icon = "@mipmap/icon",ScreenOrientation=ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Holds Hours as the raw hour-spinner position, treated as a 24-hour hour, plus Minutes
        /// and Volume. A value of -1 in Hours or Minutes means no alarm is armed.
        /// </summary>
        private ISharedPreferences sharedPreferences;
        /// <summary>
        /// Armed hour in 12-hour form, paired with ampm, or -1 when unset. Because nowHours is
        /// never below 1, -1 can never match and the alarm cannot fire.
        /// </summary>
        private int hours;
        private int minutes;
        private int volume;
        /// <summary>
        /// Music stream volume read at startup. It is used only to seed volume when none has been
        /// saved.
        /// </summary>
        private int systemVolume;
        private int nowHours;
        private AudioManager audioManager;
        private ISharedPreferencesEditor editor;
        private System.Timers.Timer timer;
        /// <summary>
        /// Set once the alarm has started in the current matching minute. It is cleared when that
        /// minute passes, when every start attempt fails, or when a new time is set.
        /// </summary>
        private bool alarmStartedFlag;
        private MediaPlayer mediaPlayer;
        /// <summary>
        /// Descriptor for the full alarm sound that the timer plays. The next descriptor is the
        /// short sample played when the volume bar is released.
        /// </summary>
        private Android.Content.Res.AssetFileDescriptor assetFileDescriptor1;
        private Android.Content.Res.AssetFileDescriptor assetFileDescriptor2;
        private string ampm, nowAMPM;
        private DateTime now;
        private TextView textView1, textView2, textView3, textView5, textView6;
        private ImageView imageView1;
        private Button button1, button2;
        private Spinner spinner1, spinner2;
        private SeekBar seekBar1;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_main);

            sharedPreferences = global::Android.App.Application.Context.GetSharedPreferences("Status", FileCreationMode.Private);
            // The -1 defaults mark values that were never saved, so a first run starts with no
            // alarm and an unknown volume.
            hours = sharedPreferences.GetInt("Hours", -1);
            minutes = sharedPreferences.GetInt("Minutes", -1);
            volume = sharedPreferences.GetInt("Volume", -1);

            audioManager = (AudioManager)GetSystemService(Context.AudioService);
            systemVolume = audioManager.GetStreamVolume(Stream.Music);

            editor = sharedPreferences.Edit();

            // System.Timers.Timer keeps its default 100 ms interval. Elapsed therefore fires
            // several times a second on a pool thread, which is why every view update goes through
            // RunOnUiThread.
            timer = new System.Timers.Timer();
            alarmStartedFlag = false;
            mediaPlayer = new MediaPlayer();
            assetFileDescriptor1 = Assets.OpenFd("Alarm.mp3");
            assetFileDescriptor2 = Assets.OpenFd("ShortAlarm.mp3");


            textView1 = FindViewById<TextView>(Resource.Id.textView1);
            textView1.Text = "";
            textView2 = FindViewById<TextView>(Resource.Id.textView2);
            textView2.Text = "";
            imageView1 = FindViewById<ImageView>(Resource.Id.imageView1);
            textView3 = FindViewById<TextView>(Resource.Id.textView3);
            textView3.Text = "";
            button1 = FindViewById<Button>(Resource.Id.button1);
            textView5 = FindViewById<TextView>(Resource.Id.textView5);
            spinner1 = FindViewById<Spinner>(Resource.Id.spinner1);
            spinner2 = FindViewById<Spinner>(Resource.Id.spinner2);
            button2 = FindViewById<Button>(Resource.Id.button2);
            textView6 = FindViewById<TextView>(Resource.Id.textView6);
            seekBar1 = FindViewById<SeekBar>(Resource.Id.seekBar1);
            // The bar's range matches the music stream's index range, so its progress can be
            // passed straight to SetStreamVolume.
            seekBar1.Max = audioManager.GetStreamMaxVolume(Stream.Music);

            // Converts the saved 24-hour value for display and matching: 0 becomes AM 12, 9 stays
            // AM 9, 12 stays PM 12, and 15 becomes PM 3. While an alarm is armed, the spinners are
            // locked and the button shows the cancel label.
            if (hours > -1)
            {
                if (hours < 12)
                {
                    ampm = "AM";

                    if (hours == 0)
                    {
                        hours = 12;
                    }
                }
                else
                {
                    ampm = "PM";
                    if (hours > 12)
                    {
                        hours -= 12;
                    }
                }

                textView5.Text = string.Format("● 時刻：{0} {1}:{2:00}", ampm, hours, minutes);
                spinner1.Enabled = false;
                spinner2.Enabled = false;
                button2.Text = "解除";
            }

            // If no volume was saved, the current stream volume is adopted and saved. Otherwise
            // the music stream is forced to the saved level.
            if (volume != systemVolume)
            {
                if (volume == -1)
                {
                    volume = systemVolume;
                    editor.PutInt("Volume", volume);
                    editor.Commit();
                }
                else
                {
                    audioManager.SetStreamVolume(Stream.Music, volume, 0);
                }
            }

            checkAlarm();

            textView6.Text = string.Format("● 音量（7段階）：{0}", volume);
            seekBar1.Progress = volume;


            timer.Elapsed += (sender, e) =>
            {
                // Uses the same 12-hour conversion as the saved alarm, so at 00:30 the display
                // reads AM 12:30 and nowHours is 12.
                now = DateTime.Now;
                nowHours = now.Hour;
                if (nowHours < 12)
                {
                    nowAMPM = "AM";

                    if (nowHours == 0)
                    {
                        nowHours = 12;
                    }
                }
                else
                {
                    nowAMPM = "PM";
                    if (nowHours > 12)
                    {
                        nowHours -= 12;
                    }
                }

                RunOnUiThread(() =>
                {
                    textView1.Text = nowAMPM;
                    textView2.Text = String.Format("{0}:{1:00}", nowHours, now.Minute);
                    textView3.Text = String.Format("{0:00}", now.Second);
                });

                // A match needs the same half of the day, hour and minute, plus a volume above
                // zero. A zero volume keeps the alarm silent.
                if (nowAMPM == ampm && nowHours == hours && now.Minute == minutes && volume > 0)
                {
                    // The flag limits playback to one start per matching minute. Stopping with
                    // button1 leaves it set, so the alarm does not restart later in that minute.
                    // The lock keeps the seek bar's test sound off the player while it starts.
                    lock (timer)
                    if (!alarmStartedFlag)
                    {
                        alarmStartedFlag = true;
                        // The stream volume may have changed since it was last set, so it is
                        // reapplied before playing.
                        if (volume != audioManager.GetStreamVolume(Stream.Music))
                        {
                            audioManager.SetStreamVolume(Stream.Music, volume, 0);
                        }
                        mediaPlayer.Reset();
                        mediaPlayer.SetAudioStreamType(Stream.Music);
                        mediaPlayer.SetDataSource(assetFileDescriptor1.FileDescriptor, assetFileDescriptor1.StartOffset, assetFileDescriptor1.Length);
                        mediaPlayer.Prepare();
                        mediaPlayer.Start();
                        if (mediaPlayer.IsPlaying)
                        {
                            RunOnUiThread(() =>
                            {
                                button1.Enabled = true;
                                button2.Enabled = false;
                                seekBar1.Enabled = false;
                            });
                        }
                        else
                        {
                            // On a failed start the player is stopped, then up to three fresh
                            // players are created and started. The first one that reports playing
                            // ends the loop.
                            mediaPlayer.Stop();
                            for(int i = 0; i <= 2; i++)
                            {
                                mediaPlayer.Release();
                                mediaPlayer = new MediaPlayer();
                                mediaPlayer.SetAudioStreamType(Stream.Music);
                                mediaPlayer.SetDataSource(assetFileDescriptor1.FileDescriptor, assetFileDescriptor1.StartOffset, assetFileDescriptor1.Length);
                                mediaPlayer.Prepare();
                                mediaPlayer.Start();
                                if (mediaPlayer.IsPlaying)
                                {
                                    RunOnUiThread(() =>
                                    {
                                        button1.Enabled = true;
                                        button2.Enabled = false;
                                        seekBar1.Enabled = false;
                                    });
                                    break;
                                }
                                else
                                {
                                    mediaPlayer.Stop();
                                    // When the third retry also fails, the flag is cleared so a
                                    // later tick in the same minute tries again.
                                    if (i == 2)
                                    {
                                        alarmStartedFlag = false;
                                    }
                                }
                            }
                        }
                    }
                    // Once the sound ends on its own, the stop button is disabled and the other
                    // controls are restored. The button1.Enabled test keeps this from being posted
                    // on every tick.
                    if (!mediaPlayer.IsPlaying && button1.Enabled)
                    {
                        RunOnUiThread(() =>
                        {
                            button1.Enabled = false;
                            button2.Enabled = true;
                            seekBar1.Enabled = true;
                        });
                    }
                }
                else
                {
                    // Leaving the matching minute clears the flag, so the same time fires again
                    // the next day.
                    if (alarmStartedFlag)
                    {
                        alarmStartedFlag = false;
                    }
                    if (!mediaPlayer.IsPlaying && button1.Enabled)
                    {
                        RunOnUiThread(() =>
                        {
                            button1.Enabled = false;
                            button2.Enabled = true;
                            seekBar1.Enabled = true;
                        });
                    }
                }

            };

            // Stops playback without clearing alarmStartedFlag, so the alarm stays silent for the
            // rest of the matching minute.
            button1.Click += (sender, e) =>
            {
                mediaPlayer.Stop();

                button1.Enabled = false;
                button2.Enabled = true;
                seekBar1.Enabled = true;
            };

            button2.Click += (sender, e) =>
            {
                // The button's label decides whether a click arms or disarms. The cancel label is
                // assigned here and in OnCreate whenever an alarm is armed.
                if (button2.Text == "設定")
                {
                    // The spinner position is saved unchanged as a 24-hour hour, while the field
                    // keeps the 12-hour form. For example, position 18 saves 18 and gives PM 6.
                    hours = spinner1.SelectedItemPosition;
                    if (hours < 12)
                    {
                        ampm = "AM";

                        if (hours == 0)
                        {
                            hours = 12;
                        }
                    }
                    else
                    {
                        ampm = "PM";
                        if (hours > 12)
                        {
                            hours -= 12;
                        }
                    }
                    minutes = spinner2.SelectedItemPosition;


                    editor.PutInt("Hours", spinner1.SelectedItemPosition);
                    editor.PutInt("Minutes", minutes);
                    editor.Commit();

                    // Clearing the flag lets the new time fire even if it equals a minute that has
                    // just rung.
                    if (alarmStartedFlag)
                    {
                        alarmStartedFlag = false;
                    }

                    textView5.Text = string.Format("● 時刻：{0} {1}:{2:00}", ampm, hours, minutes);

                    // Both spinners return to their first item and stay locked until the alarm is
                    // cancelled.
                    spinner1.SetSelection(0);
                    spinner1.Enabled = false;

                    spinner2.SetSelection(0);
                    spinner2.Enabled = false;

                    button2.Text = "解除";
                }
                else
                {
                    // Setting -1 in both fields and in preferences disarms the alarm.
                    hours = -1;
                    minutes = -1;

                    editor.PutInt("Hours", hours);
                    editor.PutInt("Minutes", minutes);
                    editor.Commit();

                    textView5.Text = "● 時刻：未設定";

                    spinner1.Enabled = true;
                    spinner2.Enabled = true;

                    button2.Text = "設定";
                }

                checkAlarm();
            };

            seekBar1.ProgressChanged += (sender, e) =>
            {
                // Only user drags are handled, so setting Progress in code neither saves nor
                // rewrites the volume.
                if (e.FromUser)
                {
                    // Every step of a drag is saved at once. The stream volume itself changes only
                    // when the drag ends.
                    volume = e.Progress;
                    editor.PutInt("Volume", volume);
                    editor.Commit();

                    textView6.Text = string.Format("● 音量（7段階）：{0}", volume);
                    checkAlarm();
                }
            };

            seekBar1.StopTrackingTouch += (sender, e) =>
            {
                // Applies the chosen volume and plays the short sample under the timer lock, so it
                // cannot interleave with an alarm start. The sample replaces whatever the player
                // held. A volume of zero just resets the player, which silences it.
                lock (timer)
                if (volume > 0)
                {
                    audioManager.SetStreamVolume(Stream.Music, volume, 0);
                    mediaPlayer.Reset();
                    mediaPlayer.SetAudioStreamType(Stream.Music);
                        mediaPlayer.SetDataSource(assetFileDescriptor2.FileDescriptor, assetFileDescriptor2.StartOffset, assetFileDescriptor2.Length);
                    mediaPlayer.Prepare();
                    mediaPlayer.Start();
                }
                else
                {
                    mediaPlayer.Reset();
                }
            };

            // Keeps the screen on while the activity is shown.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            // The timer starts last, after every field and handler it touches has been set up.
            timer.Enabled = true;

        }

        /// <summary>
        /// Shows the indicator image only when an alarm is armed and the volume is above zero, the
        /// same two conditions the timer needs to play the alarm.
        /// </summary>
        private void checkAlarm()
        {
            if (button2.Text == "解除" && volume > 0)
            {
                imageView1.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                imageView1.Visibility = Android.Views.ViewStates.Invisible;
            }
        }
    }
}
