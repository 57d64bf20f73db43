/*
 * Wraps a list of fan configuration entries; the list stays null until a caller assigns one.
 */
using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.Model
{
    public class FanCfgCollection
    {
        private List<FanCfg> fancfgs;

        /// <summary>
        /// 风机云图配置
        /// </summary>
        public List<FanCfg> Fancfgs
        {
            get { return fancfgs; }
            set { fancfgs = value; }
        }
    }
}
