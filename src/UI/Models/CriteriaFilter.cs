/*
 * Passes a node when its name or property path contains the criteria, ignoring case under the
 * current culture; with no criteria, only nodes at depth 2 pass.
 */
namespace ElviLor.Enc.Net.UI.Models
{
    public class CriteriaFilter : IDataFilter<IPropertyNode>, ICriteriaFilter
    {
        public string? Criteria { get; set; }

        public bool this[IPropertyNode node]
        {
            get
            {
                if(string.IsNullOrEmpty(Criteria))
                {
                    return node.Depth == 2;
                }
                return node.Name.IndexOf(Criteria, System.StringComparison.CurrentCultureIgnoreCase) >= 0 || node.PropertyPath.IndexOf(Criteria, System.StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
        }
    }
}
