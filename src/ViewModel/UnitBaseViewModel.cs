/*
 * Declares a view model that adds nothing and only calls HWViewModelBase's parameterless
 * constructor.
 */
namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// 机组基本信息
    /// </summary>
    public class UnitBaseViewModel : HWViewModelBase
    {
        #region ctor
        public UnitBaseViewModel()
            : base()
        {
        }
        #endregion
    }
}
