using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.Model;
using Zaltetec.Monitoring.View.Controls;
using System.Windows.Data;
using Zaltetec.Monitoring.View.Provider;
using System.Data;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.Log;

namespace Zaltetec.Monitoring.View.Extensions
{
    public class ListViewExtension
    {
        static ListViewExtension()
        {
            // If registration throws, the error is only logged, and both property fields stay
            // null.
            try
            {
                FansSourceProperty = DependencyProperty.RegisterAttached("FansSource",
                    typeof(IEnumerable<FanModel>), typeof(ListViewExtension), new FrameworkPropertyMetadata(null, OnMatrixSourceChanged));
                SelectedPointsProperty = DependencyProperty.RegisterAttached("SelectedPoints",
                    typeof(DisplayList), typeof(ListViewExtension), new FrameworkPropertyMetadata(null, OnDisplayPoints));
            }
            catch (Exception ex)
            {
                SingletonLogger.Instance.Fatal(ex.Message);
                SingletonLogger.Instance.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取风机属性
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static IEnumerable<FanModel> GetFansSource(DependencyObject d)
        {
            return (IEnumerable<FanModel>)d.GetValue(FansSourceProperty);
        }

        public static readonly DependencyProperty FansSourceProperty;
        /// <summary>
        /// 设置风机属性
        /// </summary>
        /// <param name="d"></param>
        /// <param name="value"></param>
        public static void SetFansSource(DependencyObject d, IEnumerable<FanModel> value)
        {
            d.SetValue(FansSourceProperty, value);
        }

        /// <summary>
        /// 设置需要显示的点
        /// </summary>
        /// <param name="d"></param>
        /// <param name="value"></param>
        public static void SetSelectedPoints(DependencyObject d, DisplayList value)
        {
            d.SetValue(SelectedPointsProperty, value);
        }
        /// <summary>
        /// 获取需要显示的点
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static DisplayList GetSelectedPoints(DependencyObject d)
        {
            return (DisplayList)d.GetValue(SelectedPointsProperty);
        }

        public static readonly DependencyProperty SelectedPointsProperty;

        static void OnDisplayPoints(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DisplayList dl = e.NewValue as DisplayList;

            // Only a DataGrid reacts; on any other element the value is stored but has no effect.
            if (d as DataGrid != null)
            {
                SetDatagridPoints(d as DataGrid, dl);
            }
        }

        static void OnMatrixSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or differently typed value gives null here, which clears ItemsSource on the
            // grid.
            IEnumerable<FanModel> values = e.NewValue as IEnumerable<FanModel>;
            if (d as ListView != null)
            {
                SetListViewBinding(d as ListView, values);
            }
            else if (d as DataGrid != null)
            {
                SetDatagridBinding(d as DataGrid, values);
            }
        }

        static void SetListViewBinding(ListView listview, IEnumerable<FanModel> fans)
        {


            // The ListView must use a GridView, or this is null and the call below throws.
            GridView gridView = listview.View as GridView;
            int count = 0;

            gridView.Columns.Clear();
            gridView.Columns.Add(new GridViewColumn()
            {
                Header = "ID",
                DisplayMemberBinding = new System.Windows.Data.Binding(string.Format("Fanid"))
            });
            gridView.Columns.Add(new GridViewColumn()
            {
                Header = "名称",
                DisplayMemberBinding = new System.Windows.Data.Binding(string.Format("Name"))
            });
            // Columns follow the provider's point order: the n-th point name binds to Points[n],
            // after the fixed ID and name columns.
            foreach (var point in TcpProvider.Instance.GetPoints())
            {
                gridView.Columns.Add(new GridViewColumn()
                {
                    Header = point,
                    DisplayMemberBinding = new System.Windows.Data.Binding(string.Format("Points[{0}].PointValue", count))
                });
                count++;
            }
            listview.ItemsSource = fans;
        }

        static void SetListViewPoints(ListView listview, IEnumerable<string> columns)
        {

        }

        static void SetDatagridBinding(DataGrid datagrid, IEnumerable<FanModel> fans)
        {
            int count = 0;
            datagrid.Columns.Clear();

            datagrid.Columns.Add(new DataGridTextColumn()
            {
                Header = "设备名称",
                Binding = new System.Windows.Data.Binding(string.Format("Name")),
                ElementStyle = Application.Current.FindResource("VerticalCenterDatagridCell") as Style
            });
            // Columns 0 and 1 are always the name and status columns; SetDatagridPoints relies on
            // this order.
            DataGridTemplateColumn stcol = new DataGridTemplateColumn();
            stcol.Header = "状态";
            stcol.Width = 48;
            stcol.CellTemplate = datagrid.FindResource("statustemplate") as DataTemplate;
            datagrid.Columns.Add(stcol);


            // PointUnits must have at least as many entries as PointNameNoUnits, since both are
            // read with the same index.
            for (int i = 0; i < TcpProvider.Instance.PointNameNoUnits.Count; i++)
            {
                TwoLinesHeader th = new TwoLinesHeader();
                th.ParaName = TcpProvider.Instance.PointNameNoUnits[i];
                th.ParaUnit = TcpProvider.Instance.PointUnits[i];

                // Each header is a DataGridColumnHeader wrapping a TwoLinesHeader;
                // SetDatagridPoints matches on that header's Content.ToString().
                DataGridTextColumn dgc = new DataGridTextColumn()
                {
                    Header = new System.Windows.Controls.Primitives.DataGridColumnHeader() { Content = th },
                    Binding = new System.Windows.Data.Binding(string.Format("Points[{0}].PointValue", count))
                    , ElementStyle = Application.Current.FindResource("VerticalCenterDatagridCell") as Style
                    , MinWidth = 94
                };
                datagrid.Columns.Add(dgc);
                count++;
            }
            // Adapter columns bind AdapterPoints from index 0, separately from the Points indexes
            // above.
            count = 0;
            // The ! applies to the bool? first, so adapter columns are added only when IsWindPower
            // returns false; null is treated as false and adds none.
            if (!TcpProvider.Instance.IsWindPower() ?? false)
            {
                for (int i = 0; i < TcpProvider.Instance.AdapterPointNameNoUnits.Count; i++)
                {
                    TwoLinesHeader th = new TwoLinesHeader();
                    th.ParaName = TcpProvider.Instance.AdapterPointNameNoUnits[i];
                    th.ParaUnit = TcpProvider.Instance.AdapterPointUnits[i];

                    DataGridTextColumn dgc = new DataGridTextColumn()
                    {
                        Header = new System.Windows.Controls.Primitives.DataGridColumnHeader() { Content = th },
                        Binding = new System.Windows.Data.Binding(string.Format("AdapterPoints[{0}].PointValue", count))
                        , ElementStyle = Application.Current.FindResource("VerticalCenterDatagridCell") as Style
                        , MinWidth = 94
                    };
                    datagrid.Columns.Add(dgc);
                    count++;
                }
            }
            // Without this the grid would also generate columns from FanModel properties next to
            // the ones built here.
            datagrid.AutoGenerateColumns = false;
            datagrid.ItemsSource = fans;
        }

        static void SetDatagridPoints(DataGrid datagrid, DisplayList dl)
        {
            // The visibility changes are batched between BeginInit and EndInit rather than applied
            // one by one.
            datagrid.BeginInit();
            // A null list shows every column.
            if (dl == null)
            {
                foreach (DataGridColumn column in datagrid.Columns)
                {
                    column.Visibility = Visibility.Visible;
                }
            }
            else
            {
                int count = 0;
                foreach (DataGridColumn column in datagrid.Columns)
                {
                    //暂时定死前2列必现
                    if (count < 2)
                    {
                        column.Visibility = Visibility.Visible;
                        count++;
                        continue;
                    }
                    // Every column after the first two must have a DataGridColumnHeader as Header,
                    // or the cast gives null and this line throws.
                    if (dl.Points.Contains((column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Content.ToString()))
                    {
                        column.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        column.Visibility = Visibility.Collapsed;
                    }
                }
            }

            datagrid.EndInit();
        }
    }
}
