/*
 * Keeps the chart series for up to two trend charts and stores every sampled value in the SQLite
 * file test.db3, with one table per chart. Setting Points1 or Points2 queues a rebuild of one
 * empty spline series per point. PrepareDatabase drops and recreates TempTable1 and TempTable2,
 * with a [time] key and one nullable column per point. AddPoint1 and AddPoint2 read each point's
 * current value, insert a row, optionally append it to the live series and then trim rows older
 * than a day. The two BuildXxxFromDB methods reload whole series from those tables. The points
 * must be assigned before PrepareDatabase, and the series must be built before any traced AddPoint
 * or reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Visifire.Charts;
using System.Data.Common;
using System.Windows.Shell;
using System.Globalization;
using Zaltetec.Monitoring.View.Converters;
using System.Collections.Concurrent;
using Zaltetec.Monitoring.View.ViewModel;
using System.Windows.Threading;
using System.Data.SQLite;
using Zaltetec.Monitoring.Log;
using Zaltetec.Monitoring.View.Util;

namespace Zaltetec.Monitoring.View.Model
{
    public class TrendModel2
    {
        bool istracelist;
        int startidxinchart;
        /// <summary>
        /// Captured in the constructor and used by AddPoint1/AddPoint2 to post series updates, so
        /// the model should be created on the thread that owns the chart series.
        /// </summary>
        Dispatcher dispatcher;
        /// <summary>
        /// Stays null until the queued build in BuildDataSeriesReal1 has run, and is null again
        /// when Points1 is set to null.
        /// </summary>
        public List<DataSeries> DataSeriesReal1{get{return dataSeriesReal1;}}
        public TrendModel2(TrendView2Model tv2m)
        {
            trendView2Model = tv2m;
            dispatcher = Dispatcher.CurrentDispatcher;
        }
        public List<DataSeries> DataSeriesReal2 { get { return dataSeriesReal2; } }

        /// <summary>
        /// Position i in this list matches series i in dataSeriesReal1 and column Point{i} in
        /// TempTable1, and those three must stay aligned.
        /// </summary>
        List<TrendPoint> points1;
        List<TrendPoint> points2;

        List<DataSeries> dataSeriesReal1; //曲线数据点集合;

        /// <summary>
        /// Receives the oldest remaining time as Starttime after SaveData trims old rows.
        /// </summary>
        TrendView2Model trendView2Model;
        List<DataSeries> dataSeriesReal2; //曲线数据点集合;

        int startCount;

        /// <summary>
        /// The setter compares by reference, so refilling the same list instance does not rebuild
        /// the series; assign a new list instead.
        /// </summary>
        public List<TrendPoint> Points1
        {
            get { return points1; }
            set
            {
                if (points1 == value) return;
                points1 = value;

                BuildDataSeriesReal1();
            }
        }
        /// <summary>
        /// Only the value true enables the second chart; null and false both skip its clearing, its
        /// table and its series reload.
        /// </summary>
        bool? chart2enable;
        public bool? Chart2Enable { get => chart2enable; set => chart2enable = value; }
        public List<TrendPoint> Points2
        {
            get { return points2; }
            set
            {
                if (points2 == value) return;
                points2 = value;

                BuildDataSeriesReal2();
            }
        }

        /// <summary>
        /// Runs later through UIHelper.BeginInvoke, so it reads points1 when it executes, not when
        /// the property was set, and callers cannot rely on DataSeriesReal1 being ready right after
        /// the assignment.
        /// </summary>
        void BuildDataSeriesReal1()
        {
            UIHelper.BeginInvoke(new Action(() =>
            {
                if (points1 == null)
                {
                    dataSeriesReal1 = null;
                    return;
                }
                dataSeriesReal1 = new List<DataSeries>();
                //曲线数据点集合
                int idx = 0;
                // Only the number of points matters here, and each one gets a series with an empty
                // collection that AddPoint1 or the DB loaders fill later.
                foreach (var item in points1)
                {
                    DataSeries ds1 = new DataSeries();

                    // The chart type is set explicitly because the existing note says a call fails
                    // without it.
                    ds1.RenderAs = RenderAs.Spline;   //如果图标类型不设置，调用汇报错

                    /* 设置固定的线条粗细，默认为2 */
                    ds1.LineThickness = 2;
                    // The tooltip prefix is the 1-based position, so the series at idx 2 shows "3:
                    // " before the value placeholder.
                    ds1.ToolTipText = (idx + 1).ToString() + ": #YValue";
                    ds1.XValueType = ChartValueTypes.DateTime;
                    ds1.Opacity = 1;
                    // The colour is taken by position, so series i and column Point{i} always
                    // share the same brush entry.
                    UIHelper.IfApplication(() => ds1.Color = BackgroundConverter.BrushArray[idx]);
                    ds1.ShowInLegend = false;
                    ds1.ShadowEnabled = false;
                    ds1.Bevel = false;
                    ds1.DataPoints = new DataPointCollection();
                    dataSeriesReal1.Add(ds1);
                    idx++;
                }

            }));
        }
        /// <summary>
        /// Same construction as chart 1, except for the tooltip spacing and Bevel, which is left at
        /// its default here.
        /// </summary>
        void BuildDataSeriesReal2()
        {
            UIHelper.BeginInvoke(new Action(() =>
           {
               if (points2 == null)
               {
                   dataSeriesReal2 = null;
                   return;
               }
               dataSeriesReal2 = new List<DataSeries>();
               //曲线数据点集合
               int idx = 0;
               foreach (var item in points2)
               {
                   DataSeries ds1 = new DataSeries();

                   ds1.RenderAs = RenderAs.Spline;   //如果图标类型不设置，调用汇报错

                   /* 设置固定的线条粗细，默认为2 */
                   ds1.LineThickness = 2;
                   ds1.ToolTipText = (idx + 1).ToString() + " : #YValue";
                   ds1.XValueType = ChartValueTypes.DateTime;
                   ds1.Opacity = 1;
                   UIHelper.IfApplication(() => ds1.Color = BackgroundConverter.BrushArray[idx]);
                   ds1.ShowInLegend = false;
                   ds1.ShadowEnabled = false;

                   ds1.DataPoints = new DataPointCollection();
                   dataSeriesReal2.Add(ds1);
                   idx++;
               }

           }));
        }
        /// <summary>
        /// Only empties the existing points of every chart 1 series and, when chart 2 is enabled
        /// and built, of every chart 2 series. DataSeriesReal1 must already be non-null here.
        /// </summary>
        public void BuildDefaultPoints(DateTime endtime, TimeSpan span, int pointnum, string format)
        {
            DataSeries ds;
            for (int i = 0; i < DataSeriesReal1.Count; i++)
            {
                ds = DataSeriesReal1[i];
                ds.DataPoints.Clear();

            }
            if (Chart2Enable == true && DataSeriesReal2 != null)
            {
                for (int i = 0; i < DataSeriesReal2.Count; i++)
                {
                    ds = DataSeriesReal2[i];
                    ds.DataPoints.Clear();

                }
            }
        }

        /// <summary>
        /// Each call starts the history from nothing, because both tables are dropped when
        /// sqlite_master lists them and then recreated from the current point lists.
        /// </summary>
        public void PrepareDatabase()
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(@"Data Source=test.db3;Pooling=true;FailIfMissing=false"))
                {
                    cn.Open();
                    using (SQLiteCommand cd = new SQLiteCommand())
                    {
                        cd.Connection = cn;
                        bool exist = false;
                        // A row in sqlite_master with type 'table' and this name means the table
                        // exists, so reading one row is enough.
                        cd.CommandText = string.Format("SELECT * FROM sqlite_master WHERE type='table' and name='{0}'", "TempTable1");
                        using (SQLiteDataReader dr = cd.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                exist = true;
                            }
                        }
                        if (exist)
                        {
                            cd.CommandText = string.Format("DROP TABLE [{0}]", "TempTable1");
                            cd.ExecuteNonQuery();
                        }
                        exist = false;
                        cd.CommandText = string.Format("SELECT * FROM sqlite_master WHERE type='table' and name='{0}'", "TempTable2");
                        using (SQLiteDataReader dr = cd.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                exist = true;
                            }
                        }
                        if (exist)
                        {
                            cd.CommandText = string.Format("DROP TABLE [{0}]", "TempTable2");
                            cd.ExecuteNonQuery();
                        }
                        // A null builder means the SQL could not be formed, and the method stops
                        // so no partial table is created.
                        StringBuilder table = CreateTableSQL1();
                        if (table == null) return;
                        cd.CommandText = table.ToString();
                        cd.ExecuteNonQuery();
                        // When chart 2 is disabled, CreateTableSQL2 returns null, so TempTable1 is
                        // created but TempTable2 is not.
                        table = CreateTableSQL2();
                        if (table == null) return;
                        cd.CommandText = table.ToString();
                        cd.ExecuteNonQuery();



                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers get no signal that the tables may
                // be missing.
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
            }

        }
        /// <summary>
        /// With three points this produces CREATE TABLE [TempTable1] ([time] DATETIME NOT NULL
        /// PRIMARY KEY,[Point0] FLOAT NULL,[Point1] FLOAT NULL,[Point2] FLOAT NULL). An empty list
        /// leaves the text ending in ",)", and executing that fails into PrepareDatabase's catch.
        /// </summary>
        StringBuilder CreateTableSQL1()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("CREATE TABLE [{0}] ([time] DATETIME NOT NULL PRIMARY KEY,", "TempTable1");
                // A null points1 throws here, and the catch turns that into a null result.
                for (int i = 0; i < points1.Count; i++)
                {
                    sb.AppendFormat("[Point{0}] FLOAT NULL", i);
                    if (i < points1.Count - 1)
                    {
                        sb.Append(",");
                    }
                }
                sb.Append(")");
                return sb;

            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
                return null;
            }
        }
        /// <summary>
        /// Returns null unless Chart2Enable is true and points2 is set, and PrepareDatabase then
        /// skips TempTable2.
        /// </summary>
        StringBuilder CreateTableSQL2()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("CREATE TABLE [{0}] ([time] DATETIME NOT NULL PRIMARY KEY,", "TempTable2");
                if (Chart2Enable == true && points2 != null)
                {
                    for (int i = 0; i < points2.Count; i++)
                    {
                        sb.AppendFormat("[Point{0}] FLOAT NULL", i);
                        if (i < points2.Count - 1)
                        {
                            sb.Append(",");
                        }
                    }
                    sb.Append(")");
                    return sb;
                }
                return null;
            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
                return null;
            }
        }

        List<DataSeries> dataSeriesReal;
        public List<DataSeries> DataSeriesReal { get => dataSeriesReal; set => dataSeriesReal = value; }
        /// <summary>
        /// SpanPerPoint multiplied by TotalPoints gives the width of the time window loaded by
        /// BuildDisplayPointsFromDB.
        /// </summary>
        TimeSpan spanPerPoint;
        public TimeSpan SpanPerPoint
        {
            get => spanPerPoint;
            set => spanPerPoint = value;
        }
        int totalPoints;

        /// <summary>
        /// Caps the number of live points per series in AddPoint1/AddPoint2 and sets the row count
        /// for BuildRecentPointsFromDB.
        /// </summary>
        public int TotalPoints { get => totalPoints; set => totalPoints = value; }
        public int StartCount
        {
            get { return startCount; }
            set
            {
                if (this.startCount != value)
                {
                    startCount = value;
                }
            }
        }
        /// <summary>
        /// Builds one INSERT row for all chart 1 points. For two points reading "12.5" and an
        /// offline fan, it yields Insert into [TempTable1] Values('&lt;time&gt;',12.5,NULL). The
        /// time is written to the second and is the primary key, so a second call within the same
        /// second fails at insert and is only logged by SaveData.
        /// </summary>
        public void AddPoint1(DateTime now, int count, bool istrace)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Insert into [{0}] Values('{1}',", "TempTable1", now.ToString("yyyy-MM-dd HH:mm:ss"));
            for (int i = 0; i < Points1.Count; i++)
            {
                // NaN marks "no value", both when the fan's communication is down and when both
                // readings fail, and it is written as SQL NULL.
                double dvalue = Double.NaN;
                if (Points1[i].Fan.IsComOK)
                {
                    // PointValue is parsed with the current culture, and when the parse fails the
                    // raw UIntValue of the same point is used instead.
                    if (!Double.TryParse(Points1[i].Fan.Points[Points1[i].PointIdx].PointValue, out dvalue))
                    {
                        dvalue = Points1[i].Fan.Points[Points1[i].PointIdx].UIntValue;
                    }
                }
                if (Double.IsNaN(dvalue))
                {
                    sb.Append("NULL");
                }
                else
                {
                    // Invariant formatting keeps '.' as the decimal separator, so the SQL stays
                    // valid on locales that use a comma.
                    sb.Append(dvalue.ToString(CultureInfo.InvariantCulture));
                }
                if (i < Points1.Count - 1)
                {
                    sb.Append(",");
                }
                // Each point's chart update is posted separately with its index passed as the
                // argument. dvalue is declared inside the loop, so every posted delegate keeps its
                // own value.
                if (istrace)
                {
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<int>(delegate (int idx)
                    {
                        // The caller's count decides trimming. With TotalPoints 100 and count 100,
                        // the oldest point is removed before the new one is added, so the window
                        // holds a steady size instead of growing.
                        if (count >= TotalPoints)
                        {
                            DataSeriesReal1[idx].DataPoints.RemoveAt(0);
                        }
                        DataSeriesReal1[idx].DataPoints.Add(new DataPoint()   //添加数据点
                        {
                            XValue = now,
                            YValue = dvalue,
                            MarkerEnabled = false,
                            LabelEnabled = false,
                        });
                    }), i);

                }
            }
            sb.Append(")");
            // Runs on the calling thread right away, so the row is usually stored before the
            // queued chart updates have executed.
            SaveData(sb, now, "TempTable1");
        }
        /// <summary>
        /// Mirrors AddPoint1 for chart 2. It needs Points2 to be set and TempTable2 to exist, which
        /// requires Chart2Enable to have been true when PrepareDatabase ran; otherwise the insert
        /// fails and is logged.
        /// </summary>
        public void AddPoint2(DateTime now, int count, bool istrace)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Insert into [{0}] Values('{1}',", "TempTable2", now.ToString("yyyy-MM-dd HH:mm:ss"));
            for (int i = 0; i < Points2.Count; i++)
            {
                double dvalue = Double.NaN;
                if (Points2[i].Fan.IsComOK)
                {
                    if (!Double.TryParse(Points2[i].Fan.Points[Points2[i].PointIdx].PointValue, out dvalue))
                    {
                        dvalue = Points2[i].Fan.Points[Points2[i].PointIdx].UIntValue;
                    }
                }
                if (Double.IsNaN(dvalue))
                {
                    sb.Append("NULL");
                }
                else
                {
                    sb.Append(dvalue.ToString(CultureInfo.InvariantCulture));
                }
                if (i < Points2.Count - 1)
                {
                    sb.Append(",");
                }
                if (istrace)
                {
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<int>(delegate (int idx)
                   {
                       if (count >= TotalPoints)
                       {
                           DataSeriesReal2[idx].DataPoints.RemoveAt(0);
                       }
                       DataSeriesReal2[idx].DataPoints.Add(new DataPoint()   //添加数据点
                       {
                           XValue = now,
                           YValue = dvalue,
                           MarkerEnabled = false,
                           LabelEnabled = false,
                       });
                   }), i);
                }
            }
            sb.Append(")");
            SaveData(sb, now, "TempTable2");
        }

        /// <summary>
        /// Inserts the row, then deletes rows more than one day older than now. The fixed-width
        /// yyyy-MM-dd HH:mm:ss text sorts in the same order as time, so the string comparison in
        /// the DELETE works chronologically.
        /// </summary>
        void SaveData(StringBuilder sb, DateTime now, string tablename)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(@"Data Source=test.db3;Pooling=true;FailIfMissing=false"))
                {
                    cn.Open();
                    using (SQLiteCommand cd = new SQLiteCommand())
                    {
                        cd.Connection = cn;
                        cd.CommandText = sb.ToString();
                        cd.ExecuteNonQuery();
                        DateTime time = now.AddDays(-1);
                        cd.CommandText = string.Format("DELETE FROM [{0}] WHERE [time] < '{1}';", tablename, time.ToString("yyyy-MM-dd HH:mm:ss"));
                        // The new start time is only queried and published when at least one row
                        // was removed. The row just inserted is never older than a day, so
                        // min(time) always finds a row.
                        if (cd.ExecuteNonQuery() > 0)
                        {
                            cd.CommandText = string.Format("Select min(time) from [{0}]", tablename);
                            using (SQLiteDataReader dr = cd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    time = GetDateTime(dr[0]);
                                }
                                trendView2Model.Starttime = time;
                                dr.Close();
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }
        /// <summary>
        /// Converts through the value's text, so a database NULL, which arrives as DBNull rather
        /// than null, fails to parse and also gives the default NaN.
        /// </summary>
        public static double GetDouble(object item, double defaultDouble = Double.NaN)
        {
            if (item == null) return defaultDouble;
            double a;
            if (!Double.TryParse(item.ToString(), out a))
                return defaultDouble;
            return a;
        }
        public static int GetInt(object item, int defaultint = -1)
        {
            if (item == null) return defaultint;
            int a;
            if (!int.TryParse(item.ToString(), out a))
                return defaultint;
            return a;
        }
        /// <summary>
        /// DateTime.MinValue serves as the "unreadable" marker, and the DB loaders skip rows that
        /// produce it.
        /// </summary>
        public static DateTime GetDateTime(object item)
        {
            if (item == null) return DateTime.MinValue;
            DateTime a;
            if (!DateTime.TryParse(item.ToString(), out a))
                return DateTime.MinValue;
            return a;
        }
        /// <summary>
        /// Always reloads chart 1 and returns the timestamp reported by the private overload.
        /// </summary>
        public DateTime BuildRecentPointsFromDB()
        {
            var a = BuildRecentPointsFromDB(1);
            return a;
        }
        /// <summary>
        /// Reads the newest TotalPoints+1 rows in descending time order (for 100 that is LIMIT
        /// 0,101) and inserts each at the front, so every series ends up in ascending time.
        /// firsttime is taken from the first row read, which is the newest one, and it stays
        /// MinValue when the table is empty.
        /// </summary>
        DateTime BuildRecentPointsFromDB(int chartidx)
        {
            var srcs = DataSeriesReal1; //曲线数据点集合;
            var tablename = "TempTable1";
            if (chartidx == 2)
            {
                srcs = DataSeriesReal2;
                tablename = "TempTable2";
            }
            List<DataPointCollection> dpcs = new List<DataPointCollection>();
            for (int i = 0; i < srcs.Count; i++)
            {
                dpcs.Add(new DataPointCollection());
            }
            DateTime firsttime = DateTime.MinValue;
            using (SQLiteConnection cn = new SQLiteConnection(@"Data Source=test.db3;Pooling=true;FailIfMissing=false"))
            {
                cn.Open();
                using (SQLiteCommand cd = new SQLiteCommand())
                {
                    cd.Connection = cn;

                    // Errors here are not caught, so a missing table or a column count smaller
                    // than the series count throws to the caller.
                    cd.CommandText = string.Format("SELECT * FROM [{0}] ORDER BY [time] DESC LIMIT 0,{1}", tablename, TotalPoints + 1);
                    using (SQLiteDataReader dr = cd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            for (int j = 0; j < dpcs.Count; j++)
                            {
                                string colname = string.Format("Point{0}", j);
                                DateTime t = GetDateTime(dr["time"]);
                                if (t != DateTime.MinValue)
                                {
                                    dpcs[j].Insert(0, new DataPoint()
                                    {
                                        XValue = t,
                                        YValue = GetDouble(dr[colname], double.NaN),
                                        MarkerEnabled = false,
                                    });
                                    if (firsttime == DateTime.MinValue)
                                    {
                                        firsttime = t;
                                    }
                                }
                            }
                        }
                        // Whole collections are swapped in rather than merged, so any live points
                        // added earlier are replaced by the stored history.
                        for (int i = 0; i < srcs.Count; i++)
                        {
                            srcs[i].DataPoints = dpcs[i];
                        }
                    }
                }
            }
            return firsttime;
        }
        /// <summary>
        /// Replaces each series of the chosen chart with the stored rows between endtime minus
        /// SpanPerPoint×TotalPoints and endtime, bounds included. With 1 s per point, 300 points
        /// and endtime 10:05:00, the window starts at 10:00:00.
        /// </summary>
        public void BuildDisplayPointsFromDB(int end, DateTime endtime, int chartidx)
        {
            var srcs = DataSeriesReal1; //曲线数据点集合;
            var tablename = "TempTable1";
            if (chartidx == 2)
            {
                srcs = DataSeriesReal2;
                tablename = "TempTable2";
            }
            List<DataPointCollection> dpcs = new List<DataPointCollection>();
            for (int i = 0; i < srcs.Count; i++)
            {
                dpcs.Add(new DataPointCollection());
            }
            // spanPerPoint and totalPoints must be set beforehand, because at zero the window
            // collapses to the single instant endtime.
            DateTime t = endtime - new TimeSpan(spanPerPoint.Ticks * totalPoints);
            using (SQLiteConnection cn = new SQLiteConnection(@"Data Source=test.db3;Pooling=true;FailIfMissing=false"))
            {
                cn.Open();
                using (SQLiteCommand cd = new SQLiteCommand())
                {
                    cd.Connection = cn;
                    // The query has no ORDER BY, so points are appended in whatever order SQLite
                    // returns the rows.
                    cd.CommandText = string.Format("SELECT * FROM [{0}] WHERE [time] <= '{1}' and [time] >= '{2}'", tablename, endtime.ToString("yyyy-MM-dd HH:mm:ss"), t.ToString("yyyy-MM-dd HH:mm:ss"));
                    using (SQLiteDataReader dr = cd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            for (int j = 0; j < dpcs.Count; j++)
                            {

                                string colname = string.Format("Point{0}", j);
                                DateTime t2 = GetDateTime(dr["time"]);
                                if (t2 != DateTime.MinValue)
                                {
                                    dpcs[j].Add(new DataPoint()
                                    {
                                        XValue = t2,
                                        YValue = GetDouble(dr[colname], double.NaN),
                                        MarkerEnabled = false,
                                    });
                                }
                            }
                        }
                        // The series are assigned on the calling thread, so this should run on the
                        // thread that owns the chart series.
                        for (int i = 0; i < srcs.Count; i++)
                        {
                            srcs[i].DataPoints = dpcs[i];
                        }
                    }
                }
            }
        }
    }
}
