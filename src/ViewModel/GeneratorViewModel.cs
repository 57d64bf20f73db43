/*
 * Builds the list of generator parameter points shown by this view model, each with a name and an
 * empty value and unit. The class holds no state of its own: every read of the property creates 26
 * new point objects in a fixed order and wraps them in a new observable collection. The
 * constructor only runs the base constructor, so nothing is prepared ahead of the first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Zaltetec.Monitoring.View;
using Zaltetec.Monitoring.View.HWChannel;
using Zaltetec.Monitoring.Utility;
using Zaltetec.Monitoring.Controls;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 发电机
    /// </summary>
    public class GeneratorViewModel : HWViewModelBase
    {
        /// <summary>
        /// Sets up nothing beyond the base class, so the point list is not cached; it is rebuilt by
        /// the property getter on each access.
        /// </summary>
        public GeneratorViewModel()
            : base()
        {
            
        }


        /// <summary>
        /// Returns a new collection on every get, so two reads never share point objects, and a
        /// value written into an item of one returned collection does not appear in the next read.
        /// </summary>
        public ObservableCollection<ParaPointBase> GeneratorPoints
        {
            get
            {
                try
                {
                    // Points are collected in a plain list first and copied into the observable
                    // collection only once all of them are added.
                    List<ParaPointBase> list = new List<ParaPointBase>();
                   
                    #region 发电机转速

                    // Each point starts with an empty string for value and unit, and nothing in
                    // this getter fills them in, so a freshly read collection shows only names.
                    ParaPointBase item= new ParaPointBase() { PointName = "发电机转速", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion

                    #region 发电机转速1秒平均值

                    // The local variable is reassigned to a new object each time rather than
                    // mutated, so every entry already added to the list keeps its own name.
                    item = new ParaPointBase() { PointName = "发电机转速1秒平均值", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion

                    #region 发电机转速30秒平均值

                    item = new ParaPointBase() { PointName = "发电机转速30秒平均值", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion

                    #region 发电机转速10分钟平均值

                    item = new ParaPointBase() { PointName = "发电机转速10分钟平均值", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion

                    #region 发电机加热器模式

                    // Entries keep the order of these Add calls, which is the order a bound view
                    // receives them; inserting a new point between regions shifts the index of
                    // every later point.
                    item = new ParaPointBase() { PointName = "发电机加热器模式", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion



                    #region 发电机滑环室加热模式

                    item = new ParaPointBase() { PointName = "发电机滑环室加热模式", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 


                    #region 发电机风扇电机加热模式

                    item = new ParaPointBase() { PointName = "发电机风扇电机加热模式", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 

                    
                    #region 发电机冷却模式

                    item = new ParaPointBase() { PointName = "发电机冷却模式", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 

                    
                    #region 发电机滑环室冷却模式

                    item = new ParaPointBase() { PointName = "发电机滑环室冷却模式", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 

                    
                    #region 发电机频率

                    // Like every entry, this point gets its name only from the literal string
                    // here, so renaming it changes the text any consumer matches or displays.
                    item = new ParaPointBase() { PointName = "发电机频率", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 


                    #region 发电机L1绕组温度

                    item = new ParaPointBase() { PointName = "发电机L1绕组温度", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 


                    #region 发电机L2绕组温度

                    item = new ParaPointBase() { PointName = "发电机L2绕组温度", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 


                    #region 发电机L3绕组温度

                    item = new ParaPointBase() { PointName = "发电机L3绕组温度", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region 发电机驱动端轴承温度

                    // Point names are not checked for uniqueness; adding a second point with an
                    // existing name yields two separate entries.
                    item = new ParaPointBase() { PointName = "发电机驱动端轴承温度", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region 发电机非驱动端轴承温度

                    item = new ParaPointBase() { PointName = "发电机非驱动端轴承温度", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region 发电机加热器状态

                    item = new ParaPointBase() { PointName = "发电机加热器状态", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 


                    #region 发电机滑环室加热器状态

                    item = new ParaPointBase() { PointName = "发电机滑环室加热器状态", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion 


                    #region 发电机风扇加热器状态

                    item = new ParaPointBase() { PointName = "发电机风扇加热器状态", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region  发电机加热器反馈

                    // The region labels around each block carry no logic; the list content comes
                    // only from the object initializer lines.
                    item = new ParaPointBase() { PointName = "发电机加热器反馈", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region  发电机前置风扇反馈

                    item = new ParaPointBase() { PointName = "发电机前置风扇反馈", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region  发电机顶部风扇反馈

                    item = new ParaPointBase() { PointName = "发电机顶部风扇反馈", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region  发电机滑环室风扇反馈

                    item = new ParaPointBase() { PointName = "发电机滑环室风扇反馈", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region  发电机风扇断路器反馈

                    item = new ParaPointBase() { PointName = "发电机风扇断路器反馈", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region  发电机碳刷报警

                    item = new ParaPointBase() { PointName = "发电机碳刷报警", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region  发电机风扇出口温度

                    item = new ParaPointBase() { PointName = "发电机风扇出口温度", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion


                    #region  发电机滑环室温度

                    // This is the last of the 26 entries, at index 25 in the returned collection.
                    item = new ParaPointBase() { PointName = "发电机滑环室温度", PointValue = "", PointUnit = "" };
                    list.Add(item);

                    #endregion

                    // The observable collection is built from the finished list, so the caller
                    // receives all 26 points at once instead of watching them being added.
                    return new ObservableCollection<ParaPointBase>(list);
                }
                catch (Exception ex)
                {
                    // If anything above throws, the getter returns null instead of a collection,
                    // and the caught exception is not used, so callers reading this property must
                    // handle a null result.
                    return null;                  
                }
            }
        }
    }
}
