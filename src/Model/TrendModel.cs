/*
 * Builds Visifire chart series for one device, with one series per configured channel, in either
 * realtime or history mode. Init must run first because every other method indexes DataSeriesReal,
 * whose series order matches ChannelIDs and the PointN columns in SQLite. For realtime, BindChart
 * recreates the device's table in test.db3, and AddPoint then inserts one row per sample and
 * updates the on-screen window. SaveData trims rows older than MaxPointsInFile and advances
 * StartTime and StartCount; when tracing is off, that reloads the visible window through
 * BuildDisplayPointsFromDB. BuildHistPoints fills the series from a HistData snapshot instead.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

using Visifire.Charts;

using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.NetEntity;
using Zaltetec.Monitoring.View.ViewModel;

using ConfigMgr = Zaltetec.Monitoring.View.Util.ConfigMgr;

namespace Zaltetec.Monitoring.View.Model
{
    public class TrendModel
    {
        /// <summary>
        /// 待绘制曲线的设备
        /// </summary>
        public FanModel Device { get; set; }

        /// <summary>
        /// 待绘制数据的点ID 非序号 1,3,14
        /// </summary>
        private static List<int> channelIDs;
        /// <summary>
        /// The list is static, so every TrendModel shares it. It is parsed lazily from the
        /// comma-separated TrendPoints setting, and entries that fail to parse are skipped; for
        /// example, "1,3,x,14" gives [1,3,14]. Assigning null makes the next read parse the setting
        /// again.
        /// </summary>
        public static List<int> ChannelIDs
        {
            get
            {
                if (channelIDs == null)
                {
                    channelIDs = new List<int>();
                    string cfg = ConfigMgr.GetAppSetting("TrendPoints");
                    string[] arr = cfg.Split(',');
                    int id = 0;
                    foreach (string pid in arr)
                    {
                        if (int.TryParse(pid, out id))
                        {
                            channelIDs.Add(id);
                        }
                    }
                }
                return channelIDs;
            }
            set
            {
                channelIDs = value;
            }
        }

        /// <summary>
        /// 实时曲线的全部通道数据
        /// </summary>
        public List<DataSeries> DataSeriesReal { get; set; }

        /// <summary>
        /// 实时曲线 起始时间
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 实时曲线 采集间隔
        /// </summary>
        public TimeSpan SpanPerPoint { get; set; }

        /// <summary>
        /// 实时曲线 页面一次显示的点数
        /// </summary>
        public int TotalPoints { get; set; }

        /// <summary>
        /// 实时曲线 卷轴大小
        /// </summary>
        public int MaxPointsInFile { get; set; }

        private bool istracelist;
        private int startCount;
        public int StartCount
        {
            get { return startCount; }
            set
            {
                // An unchanged value returns early, so no database reload happens. Otherwise, when
                // AddPoint last ran without tracing, the displayed window is reread from the
                // database at the same chart offset.
                if (startCount == value)
                {
                    return;
                }
                startCount = value;
                if (!istracelist)
                {
                    BuildDisplayPointsFromDB(startidxinchart);
                }
            }
        }

        /// <summary>
        /// Offset of the first displayed row relative to StartCount. BuildDisplayPointsFromDB
        /// records it so that a later StartCount change reloads the same relative position.
        /// </summary>
        private int startidxinchart;

        /// <summary>
        /// Doubles every ']' so that the device name can sit inside a bracketed SQLite identifier;
        /// a null name becomes an empty table name.
        /// </summary>
        private string TableName
        {
            get { return (Device.Name ?? string.Empty).Replace("]", "]]"); }
        }

        /// <summary>
        /// Replaces any earlier series with one empty QuickLine series per channel ID, in
        /// ChannelIDs order. The legend comes from TcpProvider's PointNameList indexed by the point
        /// ID, not by the series position.
        /// </summary>
        public void Init()
        {
            DataSeriesReal = new List<DataSeries>();
            foreach (int pointid in ChannelIDs)
            {
                DataSeries ds = new DataSeries();
                ds.RenderAs = RenderAs.QuickLine;
                ds.LineThickness = 1;
                ds.ToolTipText = "#YValue";
                ds.LegendText = TcpProvider.Instance.PointNameList[pointid];
                ds.DataPoints = new DataPointCollection();
                DataSeriesReal.Add(ds);
            }
        }

        /// <summary>
        /// Adds pointnum + 1 placeholder points to each existing series, with XValue 0..pointnum, a
        /// time label and a NaN value. For example, pointnum 60 gives 61 slots. AddPoint in trace
        /// mode writes into these slots by index until count reaches TotalPoints, so they must
        /// exist first.
        /// </summary>
        public void BuildDefaultPoints(DateTime starttime, TimeSpan span, int pointnum, string format)
        {
            DateTime time = starttime;
            for (int idx = 0; idx < pointnum + 1; idx++)
            {
                for (int idx_series = 0; idx_series < ChannelIDs.Count; idx_series++)
                {
                    string Xlabel = time.ToString(format);
                    DataPoint dp = new DataPoint()
                    {
                        XValue = idx,
                        AxisXLabel = Xlabel,
                        YValue = double.NaN
                    };
                    DataSeriesReal[idx_series].DataPoints.Add(dp);
                }
                time += span;
            }
        }

        public void BuildHistPoints(HistData histdata, HistMode mode)
        {
            DateTime time = histdata.Starttime;
            TimeSpan span = histdata.DataSpan;
            List<SingleHistPointData> dataset = new List<SingleHistPointData>();
            string format = string.Format("yyyy/MM/dd HH:mm:ss");
            // Month and Year views label points by date only; other modes include the time of day.
            if (mode == HistMode.Month || mode == HistMode.Year)
            {
                format = "yyyy/MM/dd";
            }
            List<DataPointCollection> points = new List<DataPointCollection>();
            foreach (int pointid in ChannelIDs)
            {
                dataset.Add(histdata.GetFanPointData(Device.Fanid, pointid));
                points.Add(new DataPointCollection());
            }

            for (int count = 0; count < histdata.PointNum; count++)
            {
                for (int idx = 0; idx < ChannelIDs.Count; idx++)
                {
                    string Xlabel = time.ToString(format);
                    double point = double.NaN;
                    // A channel with no data for this fan yields NaN points, so its series stays
                    // empty on the chart without shifting the others.
                    if (dataset[idx] != null)
                    {
                        point = dataset[idx].Datas[count];
                    }
                    DataPoint dp = new DataPoint()
                    {
                        AxisXLabel = Xlabel,
                        YValue = point
                    };
                    points[idx].Add(dp);
                }
                time += span;
                // The check runs after the point is added. Starting on 1 February with daily spans
                // and PointNum 31, the time reaches 1 March after 28 points and the loop stops
                // with 28 points.
                if (mode == HistMode.Month)
                {
                    if (time.Month != histdata.Starttime.Month)
                    {
                        break;
                    }
                }
                if (mode == HistMode.Year)
                {
                    if (time.Year != histdata.Starttime.Year)
                    {
                        break;
                    }
                }
            }
            // New collections are built off-chart and then swapped in per series; points has one
            // entry per ChannelIDs item, matching DataSeriesReal's count.
            for (int idxseries = 0; idxseries < DataSeriesReal.Count; idxseries++)
            {
                DataSeriesReal[idxseries].DataPoints.Clear();
                DataSeriesReal[idxseries].DataPoints = points[idxseries];
            }
        }

        /// <summary>
        /// The chart must already have at least one title. The series objects are shared with the
        /// chart, so later changes to their points appear there.
        /// </summary>
        public void BindChart(Chart chart, bool realtime)
        {
            chart.Series.Clear();
            foreach (DataSeries ds in DataSeriesReal)
            {
                chart.Series.Add(ds);
            }
            if (realtime)
            {
                chart.Titles[0].Text = string.Format("{0}实时曲线", Device.Name);
                // Drops and recreates the device's table, so each realtime binding starts with an
                // empty history.
                PrepareDatabase();
            }
            else
            {
                chart.Titles[0].Text = string.Format("{0}历史曲线", Device.Name);
            }
        }

        /// <summary>
        /// count becomes the row's primary key, and one value follows for each series in column
        /// order. A repeated count makes the insert fail; SaveData logs that failure and the row is
        /// not stored.
        /// </summary>
        public void AddPoint(string xlabel, int count, bool istrace)
        {
            istracelist = istrace;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Insert into [{0}] Values({1},", TableName, count);
            for (int idxseries = 0; idxseries < DataSeriesReal.Count; idxseries++)
            {
                int pointid = ChannelIDs[idxseries];
                double point = double.NaN;
                if (Device.IsComOK)
                {
                    // When communication is down, point stays NaN and is stored as NULL. A
                    // PointValue that does not parse leaves point at 0, because TryParse assigns 0
                    // on failure.
                    double.TryParse(Device.Points[pointid].PointValue, out point);
                }
                if (double.IsNaN(point))
                {
                    sb.Append("NULL");
                }
                else
                {
                    // The round-trip format with the invariant culture always writes '.' as the
                    // decimal separator, whatever the user's locale.
                    sb.Append(point.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
                }
                if (idxseries < DataSeriesReal.Count - 1)
                {
                    sb.Append(",");
                }
                if (istrace)
                {
                    // Before TotalPoints samples, the placeholder at index count is overwritten.
                    // After that, the window scrolls: the oldest point is dropped and the new one
                    // is appended with its label. For example, with TotalPoints 100 and count 100,
                    // point 0 is removed and a 101st is added.
                    if (count >= TotalPoints)
                    {
                        DataSeriesReal[idxseries].DataPoints.RemoveAt(0);
                        DataSeriesReal[idxseries].DataPoints.Add(new DataPoint() { AxisXLabel = xlabel, YValue = point });
                    }
                    else
                    {
                        DataSeriesReal[idxseries].DataPoints[count].YValue = point;
                    }
                }
            }
            sb.Append(")");
            SaveData(sb, count);
        }

        /// <summary>
        /// Opens test.db3 relative to the working directory and creates the file if it is missing.
        /// Any exception is logged and swallowed, so a failed delete also skips the insert.
        /// </summary>
        private void SaveData(StringBuilder sb, int count)
        {
            try
            {
                using (SQLiteConnection con = new SQLiteConnection("Data Source=test.db3;Pooling=true;FailIfMissing=false"))
                {
                    con.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = con;
                        // Keeps at most MaxPointsInFile + 1 rows. With MaxPointsInFile 1000 and
                        // count 1200, rows with id < 200 are deleted, leaving ids 200..1200 after
                        // the insert.
                        if (count >= MaxPointsInFile)
                        {
                            cmd.CommandText = string.Format("DELETE FROM [{0}] WHERE [id] < {1};", TableName, count - MaxPointsInFile);
                            cmd.ExecuteNonQuery();
                            // StartTime moves one span per trimmed call, which keeps it at the
                            // oldest kept row's time while count grows by one each call. Setting
                            // StartCount may reload the display here, before the new row is
                            // inserted.
                            StartTime += SpanPerPoint;
                            StartCount = count - MaxPointsInFile;
                        }
                        cmd.CommandText = sb.ToString();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        public void BuildDisplayPointsFromDB(int intstart)
        {
            startidxinchart = intstart;
            List<DataPointCollection> points = new List<DataPointCollection>();
            foreach (DataSeries ds in DataSeriesReal)
            {
                // The series are emptied before the query runs. An exception here is not caught,
                // so it leaves the series empty and propagates to the caller.
                ds.DataPoints.Clear();
                points.Add(new DataPointCollection());
            }
            using (SQLiteConnection con = new SQLiteConnection("Data Source=test.db3;Pooling=true;FailIfMissing=false"))
            {
                con.Open();
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.Connection = con;
                    // The window starts intstart rows past StartCount. With StartCount 200,
                    // intstart 50 and TotalPoints 100, it reads ids 250..349 in id order.
                    cmd.CommandText = string.Format("SELECT * FROM [{0}] WHERE [id] >= {1} ORDER BY [id] LIMIT 0,{2}", TableName, intstart + StartCount, TotalPoints);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // Labels are computed from the row position rather than read from the
                        // table, so they assume consecutive ids. A missing id shifts every later
                        // label by one span.
                        DateTime time = StartTime + new TimeSpan(SpanPerPoint.Ticks * intstart);
                        while (reader.Read())
                        {
                            string xlabel = time.ToString("yyyy-MM-dd HH:mm:ss");
                            for (int idx = 0; idx < DataSeriesReal.Count; idx++)
                            {
                                string pointname = string.Format("Point{0}", idx);
                                // Column PointN holds the series at position N. NULL comes back as
                                // DBNull, whose text does not parse, so GetDouble returns NaN.
                                DataPoint dp = new DataPoint()
                                {
                                    AxisXLabel = xlabel,
                                    YValue = GetDouble(reader[pointname], double.NaN)
                                };
                                points[idx].Add(dp);
                            }
                            time += SpanPerPoint;
                        }
                        for (int idx = 0; idx < DataSeriesReal.Count; idx++)
                        {
                            DataSeriesReal[idx].DataPoints = points[idx];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the value's text with the current culture. Null, or text that does not parse,
        /// returns defaultDouble, which is 0 unless the caller passes another value.
        /// </summary>
        public static double GetDouble(object item, double defaultDouble = 0)
        {
            if (item == null)
            {
                return defaultDouble;
            }
            double result;
            if (!double.TryParse(item.ToString(), out result))
            {
                return defaultDouble;
            }
            return result;
        }

        private void PrepareDatabase()
        {
            try
            {
                using (SQLiteConnection con = new SQLiteConnection("Data Source=test.db3;Pooling=true;FailIfMissing=false"))
                {
                    con.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = con;
                        bool IsTableExist = false;
                        cmd.CommandText = "SELECT * FROM sqlite_master WHERE type='table' and name=@name";
                        // The lookup uses the raw device name as a parameter, while later
                        // statements embed the escaped TableName in brackets.
                        cmd.Parameters.AddWithValue("@name", Device.Name ?? string.Empty);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                IsTableExist = true;
                            }
                        }
                        // The same command object is reused, so the name parameter is removed
                        // before the DROP and CREATE statements run.
                        cmd.Parameters.Clear();
                        if (IsTableExist)
                        {
                            cmd.CommandText = string.Format("DROP TABLE [{0}]", TableName);
                            cmd.ExecuteNonQuery();
                        }
                        // A null result means building the SQL threw and was already logged. In
                        // that case the table stays dropped and is not recreated.
                        StringBuilder sb = CreateTableSQL();
                        if (sb == null)
                        {
                            return;
                        }
                        cmd.CommandText = sb.ToString();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        private StringBuilder CreateTableSQL()
        {
            try
            {
                StringBuilder sqlout = new StringBuilder();
                // With three channels, this yields CREATE TABLE [name] ([id] int NOT NULL PRIMARY
                // KEY,[Point0] FLOAT NULL,[Point1] FLOAT NULL,[Point2] FLOAT NULL). Columns are
                // named by series position, not by channel ID, matching AddPoint's positional
                // VALUES list.
                sqlout.AppendFormat("CREATE TABLE [{0}] ([id] int NOT NULL PRIMARY KEY,", TableName);
                for (int idx = 0; idx < ChannelIDs.Count; idx++)
                {
                    sqlout.AppendFormat("[Point{0}] FLOAT NULL", idx);
                    if (idx < ChannelIDs.Count - 1)
                    {
                        sqlout.Append(",");
                    }
                }
                sqlout.Append(")");
                return sqlout;
            }
            catch (Exception ex)
            {
                Log.SingletonLogger.Instance.Fatal(ex.Message);
                Log.SingletonLogger.Instance.Debug(ex.StackTrace);
                return null;
            }
        }
    }
}
