/*
 * Builds the list of gearbox parameter points that a gearbox view binds to. Its single property
 * creates seventeen new ParaPointBase entries on every read and returns them in an
 * ObservableCollection. The entries cover lubrication filter pressure and blockage, oil level,
 * fan, pump and breaker feedback, heaters, pump speeds, temperatures and inlet pressures. Nothing
 * is cached between reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Zaltetec.Monitoring.View.Model;
using Visifire.Charts;
using System.Collections.Concurrent;
using Zaltetec.Monitoring.Controls;
using Zaltetec.Monitoring.View.HWChannel;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// Gearbox view model derived from HWViewModelBase. It holds one read-only point list and no
    /// fields.
    /// </summary>
    public class GearViewModel : HWViewModelBase
    {
        #region points
        #region GearPoints
        /// <summary>
        /// Entries appear in the order they are added. None has preset value text or a unit,
        /// including the temperature and pressure points.
        /// </summary>
        public ObservableCollection<ParaPointBase> GearPoints
        {
            get
            {
                // An exception while building the list returns null instead of propagating to the
                // caller.
                try
                {
                    List<ParaPointBase> lstPoints = new List<ParaPointBase>();

                    ParaPointBase pp_1 = new ParaPointBase() { PointName = "齿轮箱润滑油过滤器压力反馈", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_1);
                    ParaPointBase pp_2 = new ParaPointBase() { PointName = "齿轮箱过滤器堵塞", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_2);
                    ParaPointBase pp_3 = new ParaPointBase() { PointName = "齿轮箱润滑油油位", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_3);
                    ParaPointBase pp_4 = new ParaPointBase() { PointName = "齿轮箱润滑油风扇", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_4);
                    ParaPointBase pp_5 = new ParaPointBase() { PointName = "齿轮箱润滑油油泵和风扇断路器反馈", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_5);
                    ParaPointBase pp_6 = new ParaPointBase() { PointName = "齿轮箱润滑油加热器", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_6);
                    ParaPointBase pp_7 = new ParaPointBase() { PointName = "齿轮箱加热器反馈", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_7);
                    ParaPointBase pp_8 = new ParaPointBase() { PointName = "齿轮箱润滑油泵高速", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_8);
                    ParaPointBase pp_9 = new ParaPointBase() { PointName = "齿轮箱润滑油泵低速", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_9);
                    ParaPointBase pp_10 = new ParaPointBase() { PointName = "齿轮箱风扇电机加热器", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_10);
                    ParaPointBase pp_11 = new ParaPointBase() { PointName = "齿轮箱油泵加热器", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_11);
                    ParaPointBase pp_12 = new ParaPointBase() { PointName = "齿轮箱油温", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_12);
                    ParaPointBase pp_13 = new ParaPointBase() { PointName = "齿轮箱油泵温度", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_13);
                    ParaPointBase pp_14 = new ParaPointBase() { PointName = "齿轮箱轴承1温度", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_14);
                    ParaPointBase pp_15 = new ParaPointBase() { PointName = "齿轮箱轴承2温度", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_15);
                    ParaPointBase pp_16 = new ParaPointBase() { PointName = "齿轮箱进口油压", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_16);
                    ParaPointBase pp_17 = new ParaPointBase() { PointName = "过滤器进口油压", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_17);

                    // A new collection with new point objects is made on each read, so values
                    // written into a returned point do not appear in the next read.
                    return new ObservableCollection<ParaPointBase>(lstPoints);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion
        #endregion

        #region ctor
        /// <summary>
        /// Empty constructor; the point list is created only when GearPoints is read.
        /// </summary>
        public GearViewModel()
        {
        }
        #endregion
    }
}
