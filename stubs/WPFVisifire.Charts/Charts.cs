// Stand-in for the Visifire chart library (renderer), not the real one. Only the types and members the
// program uses: the chart holds its series, axes, titles and settings and raises its events, but draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Visifire.Charts
{
    #region Enums
    public enum RenderAs { Column, Line, Pie, StackedColumn, Spline, QuickLine }

    public enum ChartValueTypes { Auto, DateTime }
    #endregion

    #region Chart
    /// <summary>
    /// A chart element. Series, axes, titles and tooltips are plain collections; the plot area
    /// passes mouse moves over the chart on as the nearest point of the first series.
    /// </summary>
    public class Chart : Control
    {
        private PlotArea _plotArea;
        private object _indicatorX;
        private double _indicatorY;
        private bool _indicatorShown;

        public Chart()
        {
            Series = new ObservableCollection<DataSeries>();
            Titles = new ObservableCollection<Title>();
            AxesX = new ObservableCollection<Axis>();
            ToolTips = new ObservableCollection<ToolTip>();
            ToolTipEnabled = true;
            PlotArea = new PlotArea();
        }

        public ObservableCollection<DataSeries> Series { get; }
        public ObservableCollection<Title> Titles { get; }
        public ObservableCollection<Axis> AxesX { get; }
        public ObservableCollection<ToolTip> ToolTips { get; }

        public PlotArea PlotArea
        {
            get { return _plotArea; }
            set
            {
                _plotArea = value;
                if (value != null) value.Chart = this;
            }
        }

        public bool ToolTipEnabled { get; set; }
        public bool IndicatorEnabled { get; set; }
        public bool ZoomingEnabled { get; set; }
        public bool View3D { get; set; }
        public string ZoomOutText { get; set; }
        public string ShowAllText { get; set; }

        /// <summary>Raised after each render pass of the chart.</summary>
        public event EventHandler Rendered;

        /// <summary>Places the indicator at the given X value and Y value.</summary>
        public void ShowIndicator(object xValue, double yValue)
        {
            _indicatorX = xValue;
            _indicatorY = yValue;
            _indicatorShown = true;
        }

        public void HideIndicator()
        {
            _indicatorShown = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (Rendered != null) Rendered(this, EventArgs.Empty);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (PlotArea == null || Series.Count == 0 || Series[0].DataPoints == null || Series[0].DataPoints.Count == 0 || ActualWidth <= 0) return;
            DataPointCollection points = Series[0].DataPoints;
            // In this stub the point is picked by the mouse's share of the chart width times the
            // first series' point count, e.g. x 150 of 600 with 8 points gives index 2. Visifire
            // instead reports the axis values under the mouse.
            int idx = (int)(e.GetPosition(this).X / ActualWidth * points.Count);
            DataPoint dp = points[Math.Max(0, Math.Min(points.Count - 1, idx))];
            PlotArea.RaiseMouseMove(new PlotAreaMouseEventArgs(dp.XValue, dp.YValue));
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (PlotArea != null) PlotArea.RaiseMouseLeave(e);
        }
    }

    /// <summary>The plot area of a chart; UpdateLayout re-lays out the chart it belongs to.</summary>
    public class PlotArea
    {
        private object _chart, _mouseLeave;
        internal Chart Chart { get { return (Chart)_chart; } set { _chart = value; } }

        public event EventHandler<PlotAreaMouseEventArgs> MouseMove;
        public event MouseEventHandler MouseLeave
        {
            add { _mouseLeave = (MouseEventHandler)_mouseLeave + value; }
            remove { _mouseLeave = (MouseEventHandler)_mouseLeave - value; }
        }

        public void UpdateLayout()
        {
            if (Chart != null) Chart.UpdateLayout();
        }

        internal void RaiseMouseMove(PlotAreaMouseEventArgs e)
        {
            if (MouseMove != null) MouseMove(this, e);
        }

        internal void RaiseMouseLeave(MouseEventArgs e)
        {
            if (_mouseLeave != null) ((MouseEventHandler)_mouseLeave)(this, e);
        }
    }

    public class PlotAreaMouseEventArgs : EventArgs
    {
        public PlotAreaMouseEventArgs(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public object XValue { get; private set; }
        public double YValue { get; private set; }
    }

    public class Title
    {
        public string Text { get; set; }
    }

    public class ToolTip
    {
        public double FontSize { get; set; }
    }
    #endregion

    #region Axis
    public class Axis
    {
        public string ValueFormatString { get; set; }
        public AxisLabels AxisLabels { get; set; }

        /// <summary>Raised when the visible range of the axis is zoomed.</summary>
        public event EventHandler<AxisZoomEventArgs> OnZoom;
        private object _mouseLeftButtonUp;
        public event MouseButtonEventHandler MouseLeftButtonUp
        {
            add { _mouseLeftButtonUp = (MouseButtonEventHandler)_mouseLeftButtonUp + value; }
            remove { _mouseLeftButtonUp = (MouseButtonEventHandler)_mouseLeftButtonUp - value; }
        }
    }

    public class AxisLabels
    {
        public double? Angle { get; set; }
    }

    public class AxisZoomEventArgs : EventArgs
    {
        public AxisZoomEventArgs(object minValue, object maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public object MinValue { get; private set; }
        public object MaxValue { get; private set; }
    }
    #endregion

    #region Series and points
    public class DataSeries
    {
        public DataSeries()
        {
            DataPoints = new DataPointCollection();
            Opacity = 1;
        }

        public RenderAs RenderAs { get; set; }
        public DataPointCollection DataPoints { get; set; }
        public ChartValueTypes XValueType { get; set; }
        public double? LineThickness { get; set; }
        public string ToolTipText { get; set; }
        public string LegendText { get; set; }
        public bool? ShowInLegend { get; set; }
        public bool? ShadowEnabled { get; set; }
        public bool Bevel { get; set; }
        public bool? LabelEnabled { get; set; }
        public string LabelText { get; set; }
        public bool? LightingEnabled { get; set; }
        public string PercentageFormatString { get; set; }
        // WPF-typed values are kept as object so the type loads where WPF is absent (tests under Mono).
        private object _color, _borderColor, _borderThickness, _mouseLeftButtonUp;
        public Brush Color { get { return (Brush)_color; } set { _color = value; } }
        public Brush BorderColor { get { return (Brush)_borderColor; } set { _borderColor = value; } }
        public Thickness BorderThickness { get { return _borderThickness == null ? default(Thickness) : (Thickness)_borderThickness; } set { _borderThickness = value; } }
        public double Opacity { get; set; }

        /// <summary>Raised with the clicked DataPoint as sender.</summary>
        public event MouseButtonEventHandler MouseLeftButtonUp
        {
            add { _mouseLeftButtonUp = (MouseButtonEventHandler)_mouseLeftButtonUp + value; }
            remove { _mouseLeftButtonUp = (MouseButtonEventHandler)_mouseLeftButtonUp - value; }
        }
    }

    public class DataPoint
    {
        public DataPoint()
        {
            YValue = double.NaN;
        }

        public object XValue { get; set; }
        public double YValue { get; set; }
        public string AxisXLabel { get; set; }
        private object _color;
        public Brush Color { get { return (Brush)_color; } set { _color = value; } }
        public bool? MarkerEnabled { get; set; }
        public bool? LabelEnabled { get; set; }
    }

    public class DataPointCollection : ObservableCollection<DataPoint> { }
    #endregion
}
