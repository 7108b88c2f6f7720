// A button showing a colour swatch. A click drops down a palette; picking a colour sets
// SelectedBrush and raises SelectedBrushChanged with the brush and its ARGB code. Setting
// SelectedBrush from code raises nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using PbCore;

namespace PbControls
{
    public class ColorSelectedButton : Button
    {
        /// <summary>
        /// 32 codes in PALETTE_COLUMNS columns give a grid of four rows of eight swatches; each
        /// code is an #AARRGGBB string.
        /// </summary>
        private static readonly string[] PALETTE =
        {
            "#FFFFFFFF", "#FFC0C0C0", "#FF808080", "#FF404040", "#FF000000", "#FF800000", "#FFFF0000", "#FFFF8080",
            "#FF804000", "#FFFF8000", "#FFFFC080", "#FF808000", "#FFFFFF00", "#FFFFFF80", "#FF008000", "#FF00FF00",
            "#FF80FF80", "#FF008080", "#FF00FFFF", "#FF80FFFF", "#FF000080", "#FF0000FF", "#FF8080FF", "#FF800080",
            "#FFFF00FF", "#FFFF80FF", "#FF400080", "#FF8000FF", "#FFC080FF", "#FF004080", "#FF0080FF", "#FF80C0FF",
        };
        private const int PALETTE_COLUMNS = 8;
        private const double SWATCH_SIZE = 18;

        /// <summary>
        /// WPF does not run the change callback for the default value, which is why the constructor
        /// copies SelectedBrush onto the swatch itself.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(ColorSelectedButton),
            new FrameworkPropertyMetadata(Brushes.Black, OnSelectedBrushPropertyChanged));

        public event EventHandler<SelectedBrushChangedEventArgs> SelectedBrushChanged;

        private readonly Border m_Swatch;
        private Popup m_Palette;

        public ColorSelectedButton()
        {
            m_Swatch = new Border
            {
                Width = 32,
                Height = 14,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Background = SelectedBrush,
            };
            Content = m_Swatch;
        }

        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        /// <summary>
        /// A null brush leaves the swatch with no background.
        /// </summary>
        private static void OnSelectedBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorSelectedButton)d).m_Swatch.Background = e.NewValue as Brush;
        }

        protected override void OnClick()
        {
            base.OnClick();
            // The palette is built on the first click only and reused; each click of the button
            // opens it when closed and closes it when open.
            if (null == m_Palette)
            {
                m_Palette = CreatePalette();
            }
            m_Palette.IsOpen = !m_Palette.IsOpen;
        }

        private Popup CreatePalette()
        {
            UniformGrid grid = new UniformGrid { Columns = PALETTE_COLUMNS, Margin = new Thickness(2) };
            foreach (string code in PALETTE)
            {
                Color color = (Color)ColorConverter.ConvertFromString(code);
                Button swatch = new Button
                {
                    Width = SWATCH_SIZE,
                    Height = SWATCH_SIZE,
                    Margin = new Thickness(1),
                    Background = new SolidColorBrush(color),
                    Tag = color,
                    ToolTip = code,
                };
                swatch.Click += OnSwatchClick;
                grid.Children.Add(swatch);
            }
            // StaysOpen false lets the popup close by itself when the user clicks somewhere else.
            return new Popup
            {
                Child = new Border { Child = grid, Background = SystemColors.ControlBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) },
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
            };
        }

        private void OnSwatchClick(object sender, RoutedEventArgs e)
        {
            // Marks the swatch's Click as handled so it routes no further.
            e.Handled = true;
            m_Palette.IsOpen = false;
            Color color = (Color)((Button)sender).Tag;
            SolidColorBrush brush = new SolidColorBrush(color);
            // Setting the property updates the swatch through its change callback before the event
            // is raised.
            SelectedBrush = brush;
            EventHandler<SelectedBrushChangedEventArgs> handler = SelectedBrushChanged;
            if (null != handler)
            {
                handler(this, new SelectedBrushChangedEventArgs { NewBrush = brush, BrushCode = ToArgb(color) });
            }
            // Gives the keyboard focus back to this button after the palette closes.
            Focus();
        }

        private static ulong ToArgb(Color color)
        {
            // The bytes are packed as A, R, G, B from high to low, so A = 0xFF, R = 0x80, G = 0, B
            // = 0 gives 0xFF800000, that is 4286578688.
            return ((ulong)color.A << 24) | ((ulong)color.R << 16) | ((ulong)color.G << 8) | color.B;
        }
    }
}
