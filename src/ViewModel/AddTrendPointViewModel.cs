using System;
using System.Collections.Generic;
using System.Linq;
using Zaltetec.Monitoring.View.Model;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Zaltetec.Monitoring.View.Provider;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// Lets the user pick measuring points of one fan at a time and collects them into
    /// SelectPoints, which is capped at twelve entries across all fans.
    /// </summary>
    public class AddTrendPointViewModel : HWViewModelBase
    {
        /// <summary>
        /// 添加趋势点集合
        /// </summary>
        private ICommand addCmd;
        private ICommand removeCmd;

        public AddTrendPointViewModel(IFanProvider _provider)
            : base(_provider)
        { }

        #region Property
        /// <summary>
        /// 风机集合
        /// </summary>
        public ObservableCollection<FanModel> Fans
        {
            // Returns the shared provider collection itself, so changes made by the provider
            // appear here without a copy.
            get { return TcpProvider.Instance.Fans; }
        }
        /// <summary>
        /// 选中的风机
        /// </summary>
        private FanModel selectedFan;
        public FanModel SelectedFan
        {
            get { return selectedFan; }
            set
            {
                selectedFan = value;
                NotifyPropertyChanged(() => SelectedFan);
                // The choice list depends on the fan, so it is re-announced whenever the fan
                // changes.
                NotifyPropertyChanged(() => UnSelectedPoints);
            }
        }
        /// <summary>
        /// 所选的索引
        /// </summary>
        private List<Int32> slectedIndexes;
        /// <summary>
        /// Setting this raises no change notification; OnAdd reads it at the moment it runs.
        /// </summary>
        public List<Int32> SlectedIndexes
        {
            get { return slectedIndexes; }
            set { slectedIndexes = value; }
        }
        /// <summary>
        /// 可选择的点集合
        /// </summary>
        public ObservableCollection<UnSelectedTrendPoint> UnSelectedPoints
        {
            // Rebuilt on every read as a new collection. PointIdx is the position in
            // NumericPoints, so it matches TrendPoint.PointIdx only while that list keeps its
            // order.
            get
            {
                //所有点
                ObservableCollection<UnSelectedTrendPoint> unselected = new ObservableCollection<UnSelectedTrendPoint>();

                // With no fan chosen the list is empty rather than null.
                if (SelectedFan == null) return unselected;

                for (int i = 0; i < SelectedFan.NumericPoints.Count; i++)
                {
                    UnSelectedTrendPoint temp = new UnSelectedTrendPoint()
                    {
                        PointName = SelectedFan.NumericPoints[i].PointName,
                        PointIdx = i
                    };
                    unselected.Add(temp);
                }

                if (SelectPoints == null) return unselected;
                List<int> selectedIdxs = new List<int>();
                List<UnSelectedTrendPoint> selected = new List<UnSelectedTrendPoint>();

                foreach (var item in SelectPoints)
                {
                    // Only points already chosen for the current fan are excluded; the same index
                    // on another fan stays selectable.
                    if (item.Fan == SelectedFan)
                    {
                        selectedIdxs.Add(item.PointIdx);
                    }
                }

                foreach (var item in unselected)
                {
                    if (selectedIdxs.Contains(item.PointIdx))
                    {
                        selected.Add(item);
                    }
                }

                // Removal is done in a second pass because removing from unselected while
                // enumerating it would throw.
                foreach (var item in selected)
                {
                    unselected.Remove(item);
                }
                return unselected;
            }
        }
        /// <summary>
        /// 已选择的点
        /// </summary>
        private ObservableCollection<TrendPoint> selectPoints;
        public ObservableCollection<TrendPoint> SelectPoints
        {
            get { return selectPoints; }
            set
            {
                selectPoints = value;
                NotifyPropertyChanged(() => SelectPoints);
            }
        }
        #endregion

        #region Command

        public ICommand AddCmd
        {
            get
            {
                if (addCmd == null)
                {
                    addCmd = new RelayCommand(OnAdd, CanAdd);
                }
                return addCmd;
            }
        }
        public ICommand RemoveCmd
        {
            get
            {
                if (removeCmd == null)
                {
                    removeCmd = new RelayCommand(OnRemove, CanRemove);
                }
                return removeCmd;
            }
        }

        void OnAdd(object obj)
        {
            // The collection is created before the index check, so the first call always leaves
            // SelectPoints non-null, even with no indexes.
            if (SelectPoints == null)
                SelectPoints = new ObservableCollection<TrendPoint>();

            if (SlectedIndexes == null)
                return;
            //去除重复的点再添加
            foreach (var idx in SlectedIndexes)
            {
                // Checked against the collection as it grows, so a repeated index in
                // SlectedIndexes is added once only.
                if (!SelectPoints.Any(tp => tp.Fan == SelectedFan && tp.PointIdx == idx))
                {
                    // Indexes beyond the twelfth point are dropped silently. For example, with 10
                    // points held and 4 new indexes, only the first 2 are added.
                    if (SelectPoints.Count < 12)
                    {
                        TrendPoint tp = new TrendPoint()
                        {
                            Fan = this.SelectedFan,
                            PointIdx = idx
                        };

                        SelectPoints.Add(tp);
                    }
                }
            }

            // Added points must disappear from the choice list, which is only recomputed when
            // re-read.
            NotifyPropertyChanged(() => UnSelectedPoints);

        }

        public void AddPoint()
        {
            OnAdd(null);
        }

        bool CanAdd(object obj)
        {
            return true;
        }

        void OnRemove(object obj)
        {
            // This only refreshes the choice list, so the caller must already have taken the point
            // out of SelectPoints.
            NotifyPropertyChanged(() => UnSelectedPoints);
        }

        public void RemovePoint()
        {
            OnRemove(null);
        }

        bool CanRemove(object obj)
        {
            return true;
        }
        #endregion

    }
}
