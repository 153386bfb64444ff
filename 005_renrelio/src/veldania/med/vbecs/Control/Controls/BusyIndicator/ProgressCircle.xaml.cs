/*
 * Drives a looping circular progress indicator. While IsBusy is true, a DispatcherTimer advances
 * Value from 0 to 100, then ValueStart from 0 to 100, and then resets both, so the cycle repeats.
 * ValueToAngleConverter turns those 0–100 values into degrees. Only setting IsBusy starts or stops
 * the timer; the brush properties carry no logic here.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Threading;

namespace veldania.med.vbecs.Control.Controls.BusyIndicator
{
    public partial class ProgressCircle
    {
        public static readonly DependencyProperty IndicatorBrushProperty =
            DependencyProperty.Register(
                "IndicatorBrush",
                typeof(Brush),
                typeof(ProgressCircle));

        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register(
                "BackgroundBrush",
                typeof(Brush),
                typeof(ProgressCircle));

        public static readonly DependencyProperty ProgressBorderBrushProperty =
            DependencyProperty.Register(
                "ProgressBorderBrush",
                typeof(Brush),
                typeof(ProgressCircle));

        /// <summary>
        /// Value is the advancing end of the cycle, a percentage from 0 to 100 that the tick
        /// handler resets; the property itself does not clamp it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(int),
                typeof(ProgressCircle),
                new PropertyMetadata(0));

        /// <summary>
        /// ValueStart begins moving only once Value has reached 100, so it trails Value through the
        /// second half of each cycle.
        /// </summary>
        public static readonly DependencyProperty  ValueStartProperty =
          DependencyProperty.Register(
              "ValueStart",
              typeof(int),
              typeof(ProgressCircle),
              new PropertyMetadata(0));

        /// <summary>
        /// Defaults to false, so a new control's timer stays stopped until IsBusy is set to true.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
        DependencyProperty.Register(
            "IsBusy",
            typeof(bool),
            typeof(ProgressCircle),
            new FrameworkPropertyMetadata(
                false,
                 new System.Windows.PropertyChangedCallback(OnIsBusyChanged)));

        public Brush IndicatorBrush
            {
            get { return (Brush)GetValue(IndicatorBrushProperty); }
            set { SetValue(IndicatorBrushProperty, value); }
            }

        public Brush BackgroundBrush
            {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
            }

        public Brush ProgressBorderBrush
            {
            get { return (Brush)GetValue(ProgressBorderBrushProperty); }
            set { SetValue(ProgressBorderBrushProperty, value); }
            }

        public int Value
            {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
            }

        public int ValueStart
            {
            get { return (int)GetValue(ValueStartProperty); }
            set { SetValue(ValueStartProperty, value); }
            }

        public bool IsBusy
            {
            get
                {
                return (bool)this.GetValue(IsBusyProperty);
                }
            set
                {
                this.SetValue(IsBusyProperty, value);
                }
            }

        /// <summary>
        /// Stopping only pauses the cycle: Value and ValueStart keep their current numbers, so the
        /// next start resumes from where they were.
        /// </summary>
        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (((ProgressCircle)d).IsBusy)
                ((ProgressCircle)d)._dispatcherTimer.Start();
            else
                ((ProgressCircle)d)._dispatcherTimer.Stop();
        }


        /// <summary>
        /// The field initializer runs before the constructor body and InitializeComponent, so
        /// OnIsBusyChanged can use the timer even when the XAML sets IsBusy.
        /// </summary>
        readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer();

        public ProgressCircle()
        {
            InitializeComponent();
            _dispatcherTimer.Tick += dispatcherTimer_Tick;
            // A 1 ms interval asks for the fastest ticking. Each tick moves one value by one step,
            // so a full cycle starting from 0 and 0 takes 201 ticks.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
        }

        /// <summary>
        /// For example, Value 100 and ValueStart 40 gives ValueStart 41, and at 100 and 100 the
        /// next tick resets both to 0.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e) {
            if (Value < 100)
                Value++;
            else if (ValueStart < 100)
                ValueStart++;
            else {
                ValueStart = 0;
                Value = 0;
            }
        }
    }

    [ValueConversion(typeof(int), typeof(double))]
    public class ValueToAngleConverter : IValueConverter
    {
        /// <summary>
        /// Maps a percentage to degrees: 25 becomes 90.0 and 100 becomes 360.0. Null gives 0.0, and
        /// a value that is not an int fails the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
                return ((int)value * 0.01) * 360.0;
            return 0.0;
        }
    
        /// <summary>
        /// The inverse mapping truncates toward zero: 180.0 gives 50, while 100.0 gives 27 from
        /// 27.77. Null gives 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
                return (int)((double)value / 360.0 * 100);
            return 0;
        }
    }
}
