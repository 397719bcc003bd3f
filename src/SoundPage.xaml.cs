/*
 * Lets the user pick an alert sound and a volume, previewing the chosen WAV through NAudio when
 * the selection changes or the volume slider is released. Sound names come from
 * Application.Current.Properties as a count plus numbered entries, and each file is alertN.wav in
 * the local application data TeldeNix folder, N being the combo index. Previews use MainWindow's
 * static wavePlayer, reader and volumeSampleProvider, which are cleared right after Play so each
 * player disposes itself and its reader when playback stops. The selected index is set in settings
 * without saving; only the confirm button saves, along with the volume.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System.Linq;

namespace TeldeNix
{
    public partial class SoundPage : Page
    {

        MainWindow mWindow;

        public SoundPage()
        {
            InitializeComponent();
            mWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            resize();
            // Volume is stored on the slider's own scale; previews divide it by 10.
            volumeSlider.Value = TeldeNix.Properties.Settings.Default.Volumn;


            int soundCnt;
            // A non-numeric count leaves soundCnt at 0 and the combo empty.
            int.TryParse(Application.Current.Properties["sound_cound"].ToString(), out soundCnt);

            for (int i = 0; i < soundCnt; i++)
            {
                soundCombo.Items.Add(Application.Current.Properties["sound" + i]);
            }

            soundCombo.SelectedIndex = Properties.Settings.Default.SoundIndex;
        }

        /// <summary>
        /// Same centring as the settings page, shifted down 56: a 768-high window gives a top
        /// margin of 84+56=140 and a bottom of 140-112=28; the top bar spans the whole window
        /// width.
        /// </summary>
        public void resize()
        {
            double leftRight = (mWindow.Width - 2 - 798) / 2;
            double topBottom = (mWindow.Height - 51 - 549) / 2 + 56;
            double bottomTop = topBottom - 2 * 56;

            topNav.Width = mWindow.Width;
            gridBody.Margin = new Thickness(leftRight, topBottom, leftRight, bottomTop);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Confirm: saves the slider volume together with the SoundIndex already set by the combo,
        /// then returns to the settings page.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Volumn = volumeSlider.Value;
            Properties.Settings.Default.Save();
            Close();
        }

        private void volumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// Previews only while MainWindow.reader is null, so nothing starts while that static still
        /// holds a reader; errors such as a missing WAV file are swallowed.
        /// </summary>
        private void volumeSlider_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (MainWindow.reader == null)
                {
                    // Slider value divided by 10 and rounded to one decimal: 7.46 gives 0.746,
                    // played at 0.7.
                    float volume = (float)Math.Round((float)(volumeSlider.Value / 10), 1);

                    string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                   + "\\TeldeNix\\alert" + soundCombo.SelectedIndex + ".wav";

                    MainWindow.wavePlayer = new WaveOut();
                    MainWindow.reader = new WaveFileReader(filePath);
                    MainWindow.volumeSampleProvider = new VolumeSampleProvider(MainWindow.reader.ToSampleProvider());
                    MainWindow.volumeSampleProvider.Volume = volume;

                    MainWindow.wavePlayer.Init(MainWindow.volumeSampleProvider);
                    // Local copy lets the stop handler dispose this preview's reader after the
                    // static field is cleared below.
                    WaveFileReader playedReader = MainWindow.reader;
                    MainWindow.wavePlayer.PlaybackStopped += (player, stopped) => { ((IWavePlayer)player).Dispose(); playedReader.Dispose(); };
                    MainWindow.wavePlayer.Play();
                    // Clearing the statics right after Play leaves disposal to the PlaybackStopped
                    // handler and lets the next preview build a new player.
                    MainWindow.wavePlayer = null;
                    MainWindow.reader = null;
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Plays whatever MainWindow.reader holds and has no try block, so file errors propagate
        /// out of this handler.
        /// </summary>
        private void SoundCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Properties.Settings.Default.SoundIndex = soundCombo.SelectedIndex;

            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                + "\\TeldeNix\\alert" + soundCombo.SelectedIndex + ".wav";

            MainWindow.wavePlayer = new WaveOut();
            MainWindow.reader = new WaveFileReader(filePath);
            MainWindow.volumeSampleProvider = new VolumeSampleProvider(MainWindow.reader.ToSampleProvider());
            MainWindow.volumeSampleProvider.Volume = (float)Math.Round((float)(volumeSlider.Value / 10), 1);
            MainWindow.wavePlayer.Init(MainWindow.volumeSampleProvider);
            WaveFileReader playedReader = MainWindow.reader;
            MainWindow.wavePlayer.PlaybackStopped += (player, stopped) => { ((IWavePlayer)player).Dispose(); playedReader.Dispose(); };
            MainWindow.wavePlayer.Play();
            MainWindow.wavePlayer = null;
            MainWindow.reader = null;
        }

        /// <summary>
        /// Goes back to the settings page without calling Save; a SoundIndex changed in memory
        /// stays set.
        /// </summary>
        private void Close()
        {

            mWindow.movePage("setting");

        }
    }
}
