/*
 * Mutable two-value holder; virtual properties let subclasses override access.
 */
namespace RevitLinkModels
{
    public class ValuePair<TFirst, TSecond>
    {
        public virtual TFirst First { get; set; }
        public virtual TSecond Second { get; set; }
    }
}
