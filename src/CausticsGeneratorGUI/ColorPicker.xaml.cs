/*
 * Provides a pop-up colour chooser whose state lives in one HslColor instance. Mouse drags on the
 * hue strip and on the saturation/lightness square write Hue, Saturation and Lightness. Each of
 * those changes runs hslColor_PropertyChanged, which converts back to RGB, applies the alpha from
 * Transparency, stores the result in the Color dependency property and raises change notices for
 * every bound value. A Color set from outside goes the other way through OnColorChanged, which
 * rebuilds the HslColor; the isUserUpdate flag keeps the two paths from feeding each other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace CausticsGeneratorGUI
{

    /// <summary>
    /// Interaction logic for ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : UserControl, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Two-way by default, so a binding on Color receives picks and can also push a colour in,
        /// which then reaches OnColorChanged.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(new Color(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnColorChanged)));
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// True only while hslColor_PropertyChanged writes Color, so OnColorChanged skips
        /// rebuilding the HslColor from a value that was just derived from it.
        /// </summary>
        private bool isUserUpdate;
        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker colorPicker = (ColorPicker)d;
            if (!colorPicker.isUserUpdate)
            {
                var rgbColor = (Color)e.NewValue;
                // An outside value replaces the whole HslColor object; the handler is attached
                // before Transparency is set so that setter's refresh reaches this new instance.
                colorPicker.hslColor = HslColor.ConvertToHsl(rgbColor);
                colorPicker.hslColor.PropertyChanged += colorPicker.hslColor_PropertyChanged;
                // Alpha 255 gives transparency 0 and alpha 0 gives 1; the setter also triggers a
                // full refresh.
                colorPicker.Transparency = 1 - rgbColor.A / 255.0;
            }
        }


        /// <summary>
        /// The constructor order is hue, saturation, lightness, so this starts at hue 0.6,
        /// saturation 0.65 and lightness 0.
        /// </summary>
        private HslColor hslColor = new HslColor(0.6, 0.65, 0);
        public HslColor HslColor
        {
            get { return hslColor; }
        }
        public Color HueColor
        {
            get
            {
                // Same hue at full saturation and lightness 0.55, independent of the current
                // saturation and lightness.
                HslColor hslColor = new HslColor(this.hslColor.Hue, 1, 0.55);
                Color color = HslColor.ConvertFromHsl(hslColor);
                return color;
            }
        }
        public int HuePosition
        {
            // Maps hue 0..1 onto the 128-unit strip and centres the cursor: hue 0.5 with a 10-high
            // cursor gives 64 - 5 = 59. The setter ignores its value.
            get { return (int)(hslColor.Hue * 128 - LeftHueCursor.Height / 2); }
            set { }
        }

        public int LightnessPosition
        {
            // Inverts the mouse mapping Lightness = (1 - y/128)(1 - x/256) with x =
            // 128·Saturation: saturation 0.5 and lightness 0.375 give 0.375 / 0.75 = 0.5, so y =
            // 64 before centring.
            get { return (int)((1 - hslColor.Lightness / (1 - hslColor.Saturation / 2)) * 128 - ColorCursor.Height / 2); }
            set { }
        }

        public int SaturationPosition
        {
            get { return (int)(hslColor.Saturation * 128 - ColorCursor.Width / 2); }
            set { }
        }

        double transparency;
        public double Transparency
        {
            get { return transparency; }
            set
            {
                transparency = value;
                OnPropertyChanged("Transparency");
                // Assigning Hue to itself raises its change event, which runs
                // hslColor_PropertyChanged so Color picks up the new alpha.
                hslColor.Hue = hslColor.Hue;
            }
        }

        public ColorPicker()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties.
            ColorPickerRoot.DataContext = this;
            hslColor.PropertyChanged += hslColor_PropertyChanged;
            Loaded += ColorPicker_Loaded;
            PickerGrid.Visibility = Visibility.Collapsed;

            HueSelector.MouseDown += HueCursor_MouseDown;
            HueSelector.MouseUp += HueSelector_MouseUp;
            HueSelector.MouseMove += HueCursor_MouseMove;

            ColorSelector.MouseDown += ColorSelector_MouseDown;
            ColorSelector.MouseUp += ColorSelector_MouseUp;
            ColorSelector.MouseMove += ColorSelector_MouseMove;
        }

        void ColorPicker_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the refresh once with no event args so that Color and the cursor positions
            // reflect the initial HslColor.
            hslColor_PropertyChanged(this, null);
        }

        void hslColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var color = HslColor.ConvertFromHsl(hslColor);
            // Truncates: transparency 0.25 gives 191.25, stored as 191.
            color.A = (byte)((1 - transparency) * 255);
            isUserUpdate = true; Color = color; isUserUpdate = false;
            OnPropertyChanged("Color");
            OnPropertyChanged("HueColor");
            OnPropertyChanged("HuePosition");
            OnPropertyChanged("LightnessPosition");
            OnPropertyChanged("SaturationPosition");
            OnPropertyChanged("Transparency");
        }


        void ColorSelector_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                int x, y;
                x = (int)e.GetPosition((Canvas)sender).X;
                y = (int)e.GetPosition((Canvas)sender).Y;
                // Clamps to the 0..128 square, because mouse capture can deliver points outside
                // it.
                x = Math.Min(128, Math.Max(0, x));
                y = Math.Min(128, Math.Max(0, y));
                // x = 64, y = 32 gives lightness 0.75 × 0.75 = 0.5625 and saturation 0.5. Each
                // assignment raises its own event, so the refresh runs twice and only the second
                // sees both values.
                hslColor.Lightness = (1 - y / 128.0) * (1 - x / 256.0);
                hslColor.Saturation = x / 128.0;
            }
        }

        void ColorSelector_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int x, y;
            x = (int)e.GetPosition((Canvas)sender).X;
            y = (int)e.GetPosition((Canvas)sender).Y;
            x = Math.Min(128, Math.Max(0, x));
            y = Math.Min(128, Math.Max(0, y));
            hslColor.Lightness = (1 - y / 128.0) * (1 - x / 256.0);
            hslColor.Saturation = x / 128.0;
            // Capturing keeps move events coming while the button is held outside the canvas,
            // until MouseUp releases it.
            ColorSelector.CaptureMouse();
        }

        void ColorSelector_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ColorSelector.ReleaseMouseCapture();
        }

        void HueCursor_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                int y = (int)e.GetPosition((Canvas)sender).Y;
                y = Math.Min(128, Math.Max(0, y));
                // Only the vertical position counts: y = 32 gives hue 0.25, which is 90 degrees.
                hslColor.Hue = y / 128.0;
            }
        }

        void HueCursor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int y = (int)e.GetPosition((Canvas)sender).Y;
            y = Math.Min(128, Math.Max(0, y));
            hslColor.Hue = y / 128.0;
            HueSelector.CaptureMouse();
        }

        void HueSelector_MouseUp(object sender, MouseButtonEventArgs e)
        {
            HueSelector.ReleaseMouseCapture();
        }

        private void ColorPickerRoot_LostFocus(object sender, RoutedEventArgs e)
        {
            HideColorPicker();
        }
        public void HideColorPicker()
        {
            PickerGrid.Visibility = Visibility.Collapsed;
        }

        private void ToggleShowButton_Click(object sender, RoutedEventArgs e)
        {
            // Flips the pop-up; HideColorPicker also closes it when the root loses focus.
            if (PickerGrid.Visibility != Visibility.Collapsed)
                PickerGrid.Visibility = Visibility.Collapsed;
            else
                PickerGrid.Visibility = Visibility.Visible;
        }
    }
}
