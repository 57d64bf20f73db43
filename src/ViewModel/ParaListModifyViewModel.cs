/*
 * Holds an editable list of parameter group names for binding and checks it before use.
 * ParaListModifyData wraps one name and raises a change notice; the view model seeds three entries
 * in its constructor. IsInputILegal walks them in order and stops at the first bad name. It leaves
 * that name's zero-based position in ILegalLine and a message in ILegalMsg for the caller to read
 * afterwards.
 */
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.Utility.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;


namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// One row of the list; setting ParagroupName raises a change notice every time, even when the
    /// value is unchanged.
    /// </summary>
    internal class ParaListModifyData : Monitoring.Utility.ViewModel.ViewModelBase
    {
        /// <summary>
        /// 参数组名称
        /// </summary>
        private string paragroupName;

        public string ParagroupName
        {
            get { return paragroupName; }
            set
            {
                paragroupName = value;
                this.NotifyPropertyChanged(() => this.ParagroupName);
            }
        }
    }

    internal class ParaListModifyViewModel : HWViewModelBase
    {
        public ParaListModifyViewModel(IFanProvider provider)
            : base(provider)
        {
            // The collection is filled in a fixed order, the default group at index 0 and then two
            // custom groups, and IsInputILegal reports positions against this order.
            ParaModifyData = new ObservableCollection<ParaListModifyData>();
            ///默认参数组
            ParaListModifyData paragroupModify0 = new ParaListModifyData();
            paragroupModify0.ParagroupName = "默认参数组";
            ParaListModifyData paragroupModify1 = new ParaListModifyData();
            paragroupModify1.ParagroupName = "自定义参数组1";
            ParaListModifyData paragroupModify2 = new ParaListModifyData();
            paragroupModify2.ParagroupName = "自定义参数组2";
            ParaModifyData.Add(paragroupModify0);
            ParaModifyData.Add(paragroupModify1);
            ParaModifyData.Add(paragroupModify2);
        }

        /// <summary>
        /// 参数组名列表集合
        /// </summary>
        private ObservableCollection<ParaListModifyData> paraModifyData;
        public ObservableCollection<ParaListModifyData> ParaModifyData
        {
            get
            {
                return paraModifyData;
            }
            set
            {
                paraModifyData = value;
                this.NotifyPropertyChanged(() => this.ParaModifyData);
            }
        }

        public int ILegalLine;//非法输入行数

        public string ILegalMsg;//非法输入信息提示

        /// <summary>
        /// Returns true on the first failing row; when it returns false, ILegalLine and ILegalMsg
        /// keep whatever they held before, so read them only after a true result.
        /// </summary>
        public bool IsInputILegal()
        {
            List<string> ls = new List<string>();
            int line = 0;
            foreach (var modify in ParaModifyData)
            {
                // Names made only of whitespace count as empty.
                if (modify.ParagroupName.Trim() == "")
                {
                    ILegalLine = line;
                    ILegalMsg = "参数组名不能为空！";
                    return true;
                }
                // The limit is counted in bytes under Encoding.Default rather than in characters,
                // so multibyte characters such as Chinese use up the 20 faster.
                if (Encoding.Default.GetBytes(modify.ParagroupName).Length > 20)
                {
                    ILegalLine = line;
                    ILegalMsg = "参数组名过长！";
                    return true;
                }
                // Duplicates are found by exact, case-sensitive comparison of the untrimmed names,
                // so "A" and "A " both pass.
                if (ls.Contains(modify.ParagroupName))
                {
                    ILegalLine = line;
                    ILegalMsg = "参数组名重复！";
                    return true;
                }
                ls.Add(modify.ParagroupName);
                // Only rows that passed reach this increment, and any failure returns at once, so
                // line always equals the current row's index.
                line++;
            }
            return false;
        }
    }
}
