/*
 * Builds the column-chart data for two blocks of trend points, one bar per fan point, coloured by
 * fan status. Assigning a point list creates its DataSeries objects. The Updata methods then read
 * each fan's current value and status, create DataPoints through the captured dispatcher, and
 * replace the points of the first series of the block. A click on a point finds the fan whose Name
 * matches the point's label and makes it the active adapter on the view model.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.Utility.ViewModel;
using System.Windows.Controls;
using Visifire.Charts;
using System;
using Zaltetec.Monitoring.View.Provider;


namespace Zaltetec.Monitoring.View.Model
{
    internal class ProductControlModel
    {
        public static Brush[] BrushColmArray { get { return ColmBrushes.BrushColmArray; } }

        /// <summary>
        /// 柱色画刷，首次取色时才创建
        /// </summary>
        private static class ColmBrushes
        {
            private static Brush brushComOK = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#32D103"));
            private static Brush brushAlarm = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D72C34"));
            /// <summary>
            /// The index follows the status switch in the update methods: 0 Nodata, 1 Nodata1, 2
            /// ComOK, 3 Fail, FailInv and UnknownProtocol, 4 Alarm, 5 Warn and WarnStop, 6 Stop and
            /// any other status.
            /// </summary>
            public static Brush[] BrushColmArray = new Brush[7] 
            {
                Brushes.Gray, 
                Brushes.Black, 
                brushComOK, 
                Brushes.Gray, 
                brushAlarm, 
                Brushes.Orange, 
                Brushes.Black 
            };
        }

        private Zaltetec.Monitoring.View.ViewModel.ProductControlViewModel productControlViewModel;
        private Dispatcher dispatcher;
        private int devCount;

        /// <summary>
        /// 数据块1
        /// </summary>
        private List<TrendPoint> pointsColm1;
        /// <summary>
        /// 数据块2
        /// </summary>
        private List<TrendPoint> pointsColm2;
        /// <summary>
        /// 数据块1数据
        /// </summary>
        private List<DataSeries> dataSeriesRealColm1;
        /// <summary>
        /// 数据块2数据
        /// </summary>
        private List<DataSeries> dataSeriesRealColm2;
        public ProductControlModel(ProductControlViewModel pcvm)
            : base()
        {
            // Click handling calls SetActiveAdapter on this view model.
            productControlViewModel = pcvm;
            // This is the dispatcher of the constructing thread. Both update methods create
            // DataPoints and change series through it.
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }
        public int DevCount
        {
            get
            {
                // The count is re-read from the provider on each get; the field only keeps the
                // last value.
                devCount = TcpProvider.Instance.Fans.Count;
                return devCount;
            }
        }
        /// <summary>
        /// 1号块数据点集合
        /// </summary>
        public List<TrendPoint> PointsColm1
        {
            set
            {
                // The comparison is by reference. Assigning the same list again, even with changed
                // contents, does not rebuild the series, while a new list always does.
                if (pointsColm1 != value)
                {
                    pointsColm1 = value;
                    BuildDataSeriesRealColm1();
                }
            }
            get
            {
                return pointsColm1;
            }
        }
        /// <summary>
        /// 2号块数据点集合
        /// </summary>
        public List<TrendPoint> PointsColm2
        {
            set
            {
                if (pointsColm2 != value)
                {
                    pointsColm2 = value;
                    BuildDataSeriesRealColm2();
                }
            }
            get
            {
                return pointsColm2;
            }
        }
        /// <summary>
        /// 基于1号块数据点构造1号块数据
        /// </summary>
        private void BuildDataSeriesRealColm1()
        {
            // Assigning null clears the series too, which leaves DataSeriesRealColm1 null for the
            // clear and update methods.
            if (pointsColm1 == null)
            {
                dataSeriesRealColm1 = null;
                return;
            }

            // One DataSeries is created per TrendPoint. The update method fills only the first one
            // with every point.
            dataSeriesRealColm1 = new List<DataSeries>();
            //根据数据点集合生成数据集合
            foreach (TrendPoint trendPoint in pointsColm1)
            {
                DataSeries dsNew = new DataSeries();
                dsNew.RenderAs = RenderAs.Column;
                dsNew.Bevel = false;
                dsNew.DataPoints = new DataPointCollection();
                dsNew.ShowInLegend = false;
                // Each series routes left-button clicks to series_MouseLeftButtonUp.
                dsNew.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(series_MouseLeftButtonUp);
                dataSeriesRealColm1.Add(dsNew);
            }
        }
        /// <summary>
        /// 基于2号块数据点构造2号块数据
        /// </summary>
        private void BuildDataSeriesRealColm2()
        {
            // This mirrors block 1: null points give null series, and otherwise one column series
            // is created per point.
            if (pointsColm2 == null)
            {
                dataSeriesRealColm2 = null;
                return;
            }

            dataSeriesRealColm2 = new List<DataSeries>();
            //根据数据点集合生成数据集合
            foreach (TrendPoint trendPoint in pointsColm2)
            {
                DataSeries dsNew = new DataSeries();
                dsNew.RenderAs = RenderAs.Column;
                dsNew.Bevel = false;
                dsNew.DataPoints = new DataPointCollection();
                dsNew.ShowInLegend = false;
                dsNew.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(series_MouseLeftButtonUp);
                dataSeriesRealColm2.Add(dsNew);
            }
        }

        /// <summary>
        /// 处理单击事件
        /// </summary>
        private void series_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataPoint dp = new DataPoint();
            // The sender is taken to be the clicked DataPoint, and its X label identifies the fan.
            dp = sender as DataPoint;

            string label = dp.AxisXLabel;
            // The update methods set AxisXLabel to the fan's Name, so this lookup maps a bar back
            // to its fan. With repeated names the first fan in Fans order is chosen.
            foreach (FanModel item in TcpProvider.Instance.Fans)
            {
                if (item.Name == label)
                {

                    productControlViewModel.SetActiveAdapter(item);
                    return;
                }
            }
        }       

        /// <summary>
        /// 数据块1数据
        /// </summary>
        public List<DataSeries> DataSeriesRealColm1
        {
            get
            {
                return dataSeriesRealColm1;
            }
        }
        /// <summary>
        /// 数据块2数据
        /// </summary>
        public List<DataSeries> DataSeriesRealColm2
        {
            get
            {
                return dataSeriesRealColm2;
            }
        }

        /// <summary>
        /// 清空1号块数据
        /// </summary>
        public void BuildDefaultPointsColm1()
        {
            // This requires a non-null PointsColm1 to have been assigned first, since the series
            // list is built only then.
            foreach (DataSeries dsNew in DataSeriesRealColm1)
            {
                dsNew.DataPoints.Clear();
            }
        }

        /// <summary>
        /// 清空2号块数据
        /// </summary>
        public void BuildDefaultPointsColm2()
        {
            // This requires a non-null PointsColm2 to have been assigned first.
            foreach (DataSeries dsNew in DataSeriesRealColm2)
            {
                dsNew.DataPoints.Clear();
            }
        }

        /// <summary>
        /// 刷新1号块数据
        /// </summary>
        public void UpdataSeriesColm1()
        {
            try
            {
                // Nothing is refreshed while the provider connection is not open, so the chart
                // keeps its last points.
                if (!TcpProvider.Instance.IsOpen)
                {
                    return;
                }

                // The collected points are kept here first, then copied into the series in one
                // queued dispatcher call.
                DataPointCollection dpc = new DataPointCollection();
                dpc.Clear();
                string axisLabel;
                double dvalue = 0;
                for (int i=0; i<PointsColm1.Count; i++)
                {
                    axisLabel = PointsColm1[i].Fan.Name;
                    
                    // A fan that is not communicating plots 0.
                    if (PointsColm1[i].Fan.IsComOK)
                    {
                        // The point's text value is parsed first, and if it does not parse as a
                        // double, the raw UIntValue is used instead. For example, "12.5" plots
                        // 12.5, while "abc" falls back to UIntValue.
                        if (!double.TryParse(PointsColm1[i].Fan.AdapterPoints[PointsColm1[i].PointIdx].PointValue, out dvalue))
                        {
                            //UInt32转换后均小于double类型的最大值
                            dvalue = PointsColm1[i].Fan.AdapterPoints[PointsColm1[i].PointIdx].UIntValue;
                        }
                    }
                    else
                    {
                        dvalue = 0;
                    }
                    System.Windows.Media.Brush br;
                    // The status picks the bar colour from BrushColmArray using the index mapping
                    // given there.
                    switch (PointsColm1[i].Fan.Status)
                    {
                        case FanSts.Nodata:
                            br = BrushColmArray[0];
                            break;
                        case FanSts.Nodata1:
                            br = BrushColmArray[1];
                            break;
                        case FanSts.ComOK:
                            br = BrushColmArray[2];
                            break;
                        case FanSts.Fail:
                        case FanSts.FailInv:
                        case FanSts.UnknownProtocol:
                            br = BrushColmArray[3];
                            break;
                        case FanSts.Alarm:
                            br = BrushColmArray[4];
                            break;
                        case FanSts.Warn:
                        case FanSts.WarnStop:
                            br = BrushColmArray[5];
                            break;
                        case FanSts.Stop:
                            br = BrushColmArray[6];
                            break;
                        default:
                            br = BrushColmArray[6];
                            break;

                    }
                    // Invoke runs synchronously, so the delegate reads axisLabel and dvalue before
                    // the next iteration overwrites them; both are declared outside the loop. The
                    // DataPoint is created on the dispatcher's thread.
                    dispatcher.Invoke((Action)delegate()
                        {
                            dpc.Add(new DataPoint()
                            {
                                AxisXLabel = axisLabel,
                                YValue = dvalue,
                                Color = br
                            });
                        });
                }

                // The swap is queued asynchronously. Exceptions thrown inside this delegate
                // surface on the dispatcher thread, not in the catch below.
                dispatcher.BeginInvoke((Action)delegate()
                {
                    // Every point goes into the first series, replacing its previous points.
                    DataSeriesRealColm1[0].DataPoints.Clear();
                    foreach (DataPoint temp in dpc)
                    {
                        string axisXLabel = temp.AxisXLabel;
                        double yValue = temp.YValue;
                        System.Windows.Media.Brush color = temp.Color;
                        // Each collected point is copied into a new DataPoint rather than moving
                        // the instance from dpc into the series.
                        DataPoint dp = new DataPoint()
                        {
                            AxisXLabel = axisXLabel,
                            YValue = yValue,
                            Color = color
                        };
                        DataSeriesRealColm1[0].DataPoints.Add(dp);
                    }
                });
            }
            catch (System.Exception ex)
            {
                // Errors are logged, with the message as fatal and the stack trace at debug level,
                // and not rethrown. A failed refresh leaves the chart as it was.
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// 刷新2号块数据
        /// </summary>
        public void UpdataSeriesColm2()
        {
            try
            {
                // Block 2 follows the same steps as UpdataSeriesColm1 but reads PointsColm2 and
                // writes DataSeriesRealColm2.
                if (!TcpProvider.Instance.IsOpen)
                {
                    return;
                }

                DataPointCollection dpc = new DataPointCollection();
                dpc.Clear();
                string axisLabel;
                double dvalue = 0;
                for (int i = 0; i < PointsColm2.Count; i++)
                {
                    axisLabel = PointsColm2[i].Fan.Name;
                    
                    // A fan that is not communicating plots 0; otherwise the parsed PointValue is
                    // used, or UIntValue when parsing fails.
                    if (PointsColm2[i].Fan.IsComOK)
                    {
                        if (!double.TryParse(PointsColm2[i].Fan.AdapterPoints[PointsColm2[i].PointIdx].PointValue, out dvalue))
                        {
                            //UInt32转换后均小于double类型的最大值
                            dvalue = PointsColm2[i].Fan.AdapterPoints[PointsColm2[i].PointIdx].UIntValue;
                        }
                    }
                    else
                    {
                        dvalue = 0;
                    }
                    System.Windows.Media.Brush br;
                    // The colour mapping is the same as block 1.
                    switch (PointsColm2[i].Fan.Status)
                    {
                        case FanSts.Nodata:
                            br = BrushColmArray[0];
                            break;
                        case FanSts.Nodata1:
                            br = BrushColmArray[1];
                            break;
                        case FanSts.ComOK:
                            br = BrushColmArray[2];
                            break;
                        case FanSts.Fail:
                        case FanSts.FailInv:
                        case FanSts.UnknownProtocol:
                            br = BrushColmArray[3];
                            break;
                        case FanSts.Alarm:
                            br = BrushColmArray[4];
                            break;
                        case FanSts.Warn:
                        case FanSts.WarnStop:
                            br = BrushColmArray[5];
                            break;
                        case FanSts.Stop:
                            br = BrushColmArray[6];
                            break;
                        default:
                            br = BrushColmArray[6];
                            break;

                    }
                    // Synchronous Invoke captures the current axisLabel and dvalue for this
                    // iteration.
                    dispatcher.Invoke((Action)delegate()
                    {
                        dpc.Add(new DataPoint()
                        {
                            AxisXLabel = axisLabel,
                            YValue = dvalue,
                            Color = br
                        });
                    });
                }

                // The first series of block 2 is replaced asynchronously on the dispatcher thread.
                dispatcher.BeginInvoke((Action)delegate()
                    {

                        DataSeriesRealColm2[0].DataPoints.Clear();
                        foreach (DataPoint temp in dpc)
                        {
                            string axisXLabel = temp.AxisXLabel;
                            double yValue = temp.YValue;
                            System.Windows.Media.Brush color = temp.Color;
                            DataPoint dp = new DataPoint()
                            {
                                AxisXLabel = axisXLabel,
                                YValue = yValue,
                                Color = color
                            };
                            DataSeriesRealColm2[0].DataPoints.Add(dp);
                        }
                    });
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, as in block 1.
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }
    }
}
