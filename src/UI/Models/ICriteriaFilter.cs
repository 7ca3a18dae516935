/*
 * Contract for an object carrying a settable Criteria string.
 */
namespace ElviLor.Enc.Net.UI.Models
{
    public interface ICriteriaFilter
    {
        string Criteria { get; set; }
    }
}
