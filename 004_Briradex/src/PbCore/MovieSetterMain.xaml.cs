// The movie settings dialog. It shows the values seeded through MovieConfigureBasePage.SetValue and,
// on OK, reports each changed one through MovieConfigureBasePage.MovieConfigureValueChanged.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using PbControls;

namespace PbCore
{
    public partial class MovieSetterMain : Window
    {
        private const long MSEC_PER_SECOND = 1000;

        private bool m_IsAspectOnly16R9;
        private long m_ShownSeconds;

        public MovieSetterMain()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// A 3D template can only be made in 16:9, so the aspect choice is reduced to that one.
        /// </summary>
        public bool IsAspectOnly16R9
        {
            get { return m_IsAspectOnly16R9; }
            set { m_IsAspectOnly16R9 = value; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            string aspect16R9 = Convert.ToString(MovieAspectConverter.AspectTypeConvertString(AspectType.Aspect16X9));
            aspectCombo.Items.Add(aspect16R9);
            if (!m_IsAspectOnly16R9)
            {
                aspectCombo.Items.Add(Convert.ToString(MovieAspectConverter.AspectTypeConvertString(AspectType.Aspect4X3)));
            }
            string current = Convert.ToString(MovieConfigureBasePage.GetValue(MovieConfigureValueOption.Aspect));
            aspectCombo.SelectedItem = aspectCombo.Items.Contains(current) ? current : aspect16R9;
            // With one choice (a 3D template) the project's aspect (3D) is kept as it is.
            aspectCombo.IsEnabled = 1 < aspectCombo.Items.Count;

            object length = MovieConfigureBasePage.GetValue(MovieConfigureValueOption.MovieLength);
            m_ShownSeconds = null == length ? 0 : Convert.ToInt64(length) / MSEC_PER_SECOND;
            lengthBox.Text = m_ShownSeconds.ToString(CultureInfo.CurrentCulture);

            FillEnumChoices(voiceCombo, MovieConfigureBasePage.GetValue(MovieConfigureValueOption.VoiceChoice));
            FillEnumChoices(orderCombo, MovieConfigureBasePage.GetValue(MovieConfigureValueOption.TacticOrder));

            object mixRate = MovieConfigureBasePage.GetValue(MovieConfigureValueOption.MixRate);
            mixSlider.Value = null == mixRate ? 0 : Convert.ToDouble(mixRate);
        }

        /// <summary>
        /// Offers every value of the seeded value's enum type; a value that is not an enum is shown
        /// alone and cannot be changed.
        /// </summary>
        private static void FillEnumChoices(ComboBox combo, object current)
        {
            if (null == current)
            {
                combo.IsEnabled = false;
                return;
            }
            if (current.GetType().IsEnum)
            {
                foreach (object value in Enum.GetValues(current.GetType()))
                {
                    combo.Items.Add(value);
                }
            }
            else
            {
                combo.Items.Add(current);
                combo.IsEnabled = false;
            }
            combo.SelectedItem = current;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            long seconds;
            if (!long.TryParse(lengthBox.Text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out seconds) || seconds < 0)
            {
                MessageBox.Show(this, "Enter the movie length as a whole number of seconds.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                lengthBox.Focus();
                lengthBox.SelectAll();
                return;
            }

            if (aspectCombo.IsEnabled)
            {
                MovieConfigureBasePage.ChangeValue(this, MovieConfigureValueOption.Aspect, aspectCombo.SelectedItem as string);
            }
            // The box shows whole seconds; an unchanged box keeps the exact length.
            if (seconds != m_ShownSeconds)
            {
                MovieConfigureBasePage.ChangeValue(this, MovieConfigureValueOption.MovieLength, seconds * MSEC_PER_SECOND);
            }
            if (voiceCombo.IsEnabled)
            {
                MovieConfigureBasePage.ChangeValue(this, MovieConfigureValueOption.VoiceChoice, voiceCombo.SelectedItem);
            }
            if (orderCombo.IsEnabled)
            {
                MovieConfigureBasePage.ChangeValue(this, MovieConfigureValueOption.TacticOrder, orderCombo.SelectedItem);
            }
            MovieConfigureBasePage.ChangeValue(this, MovieConfigureValueOption.MixRate, (uint)Math.Round(mixSlider.Value));
            DialogResult = true;
        }
    }
}
