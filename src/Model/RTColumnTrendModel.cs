/*
 * Feeds the real-time column chart. Assigning RTColumnPoints rebuilds a single Visifire column
 * series with one data point per channel. AddPoint runs on a timer thread. It reads each channel's
 * current value there and posts the column update to the dispatcher captured in the constructor.
 * BuildDefaultPoints and AddPoint work on the series built by the last RTColumnPoints assignment,
 * so that property must be set before either is called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Visifire.Charts;
using Zaltetec.Monitoring.View.Converters;
using Zaltetec.Monitoring.View.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    /// <summary>
    /// 实时柱状图：每个通道一根柱子，每次采样刷新为该通道的当前值
    /// </summary>
    public class RTColumnTrendModel
    {
        Dispatcher dispatcher;
        List<TrendPoint> rtcolumnpoints;
        List<DataSeries> dataSeriesReal;

        public RTColumnTrendModel(TrendView2Model tv2m)
        {
            // 与TrendModel2相同，柱高在创建本模型的界面线程上更新
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public List<DataSeries> DataSeriesReal { get { return dataSeriesReal; } }

        public List<TrendPoint> RTColumnPoints
        {
            get { return rtcolumnpoints; }
            set
            {
                // Assigning the same list instance again does not rebuild the series, even if its
                // contents have changed.
                if (rtcolumnpoints == value) return;
                rtcolumnpoints = value;
                BuildDataSeriesReal();
            }
        }

        /// <summary>
        /// 一个柱状序列，第i个数据点对应第i个通道，颜色与曲线图中通道i的颜色相同
        /// </summary>
        void BuildDataSeriesReal()
        {
            DataSeries ds = new DataSeries()
            {
                RenderAs = RenderAs.Column,
                ShowInLegend = false,
                DataPoints = new DataPointCollection()
            };
            for (int idx = 0; idx < rtcolumnpoints.Count; idx++)
            {
                ds.DataPoints.Add(new DataPoint()
                {
                    AxisXLabel = rtcolumnpoints[idx].ToString(),
                    Color = BackgroundConverter.BrushArray[idx],
                    YValue = 0
                });
            }
            dataSeriesReal = new List<DataSeries>() { ds };
        }

        /// <summary>
        /// 开始播放前各柱清零
        /// </summary>
        public void BuildDefaultPoints()
        {
            foreach (DataPoint dp in dataSeriesReal[0].DataPoints)
            {
                dp.YValue = 0;
            }
        }

        /// <summary>
        /// 在定时器线程上取各通道当前值，设备通信不正常时为NaN(不显示)，与TrendModel2.AddPoint1取值相同
        /// </summary>
        public void AddPoint(DateTime now)
        {
            for (int i = 0; i < rtcolumnpoints.Count; i++)
            {
                // NaN is the value for a device that is not communicating, so its column is drawn
                // empty.
                double dvalue = Double.NaN;
                if (rtcolumnpoints[i].Fan.IsComOK)
                {
                    // The text value is parsed first and UIntValue is the fallback. For example,
                    // "12.5" gives 12.5, while non-numeric text uses the raw unsigned value.
                    if (!Double.TryParse(rtcolumnpoints[i].Fan.Points[rtcolumnpoints[i].PointIdx].PointValue, out dvalue))
                    {
                        dvalue = rtcolumnpoints[i].Fan.Points[rtcolumnpoints[i].PointIdx].UIntValue;
                    }
                }
                // i is passed as an argument rather than captured, because the for loop shares one
                // i across all iterations and a captured i would equal Count by the time the
                // queued delegates run. dvalue is declared inside the loop body, so each delegate
                // captures its own copy.
                dispatcher.BeginInvoke(new Action<int>(delegate (int idx)
                {
                    dataSeriesReal[0].DataPoints[idx].YValue = dvalue;
                }), i);
            }
        }
    }
}
