/*
 * Draws a Value from 0 to 100 as a sweep inside a circle. The Value property clamps each value it
 * is given, and its change callback turns the value into the end point of the sweep on the ellipse
 * edge. On every canvas resize the ellipse and the fixed path points are rescaled and the value is
 * drawn again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Ralbevio.LannoRex.Update.Wpf
{
  /// <summary>
  /// Interaction logic for CircularProgressIndicator.xaml
  /// </summary>
  public partial class CircularProgressIndicator : UserControl
  {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value"
      , typeof(double), typeof(CircularProgressIndicator), new FrameworkPropertyMetadata(
          new PropertyChangedCallback(OnValueChanged),
          new CoerceValueCallback(OnCoerceValue)));

    public CircularProgressIndicator()
    {
      InitializeComponent();
      updateValue(0);
    }
    public double Value
    {
      get { return (double)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }
    private static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue != null)
        (o as CircularProgressIndicator).updateValue((double)e.NewValue);
    }
    private static object OnCoerceValue(DependencyObject d, object oldValue)
    {
      // Any value is clamped into 0–100 before it is stored, so 150 becomes 100 and -5 becomes 0.
      return Math.Min(100, Math.Max(0, (double)oldValue));
    }
    private void updateValue(double value)
    {
      if (value < 0 || value > 100)
        return;
      // At 100 the end point would fall back on the start point, so the value is held just short
      // of a full turn.
      if (value == 100)
        value = 99.9;
      value = value / 100 * 360;                      // Ein Wert zwischen 0 bis 360 hernehmen
      // The added 180° starts the sweep at the left edge, where the figure starts at (0, h/2). For
      // example, 25 gives 90 + 180 = 270°, with cos 0 and sin -1, so the end point is the top
      // centre (w/2, 0).
      value += 180;
      double angle = value / 180 * Math.PI;              // Winkel in das Bogenma umrechnen

      // Kreiskoordinaten berechnen anhand der H und der B des Rechtecks
      Point sweepEndPoint = new Point();
      // Uses the background ellipse size, which Canvas_SizeChanged sets to the canvas size.
      sweepEndPoint.X = bgEllipse.Width / 2 * Math.Cos(angle) + bgEllipse.Width / 2;
      sweepEndPoint.Y = bgEllipse.Height / 2 * Math.Sin(angle) + bgEllipse.Height / 2;
      // The end point lies below the centre only past 50, when the sweep passes half a circle.
      arc.IsLargeArc = sweepEndPoint.Y > bgEllipse.Height / 2;
      sweepPoint.Point = sweepEndPoint;
    }
    private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      var h = e.NewSize.Height;
      var w = e.NewSize.Width;
      // The ellipse is sized before updateValue runs below, because updateValue reads its width
      // and height.
      bgEllipse.Width = w;
      bgEllipse.Height = h;
      pathFigure.StartPoint = new Point(0, h / 2);
      line1.Point = new Point(w / 2, h / 2);
      updateValue(Value);
      arc.Size = new Size(w / 2, h / 2);
      arc.Point = new Point(0, h / 2);
    }
  }
}
