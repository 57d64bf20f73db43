/*
 * Holds a product's type descriptors and tests whether two descriptors match.
 */
namespace Zaltetec.Monitoring.View.Provider
{
    public struct ProductType
    {
        public string BigType { get; set; }
        public string SmallType { get; set; }
        public string Protocol { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Matches only when BigType, SmallType and Protocol are equal, case-sensitive; FullName is
        /// ignored, so differing full names still match.
        /// </summary>
        public bool EqualTo(ProductType type)
        {
            if (this.BigType == type.BigType && this.SmallType == type.SmallType && this.Protocol == type.Protocol)
                return true;

            return false;
        }
    }
}
