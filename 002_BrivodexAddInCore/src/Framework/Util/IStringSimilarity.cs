/*
 * Declares a similarity score of two strings as a float.
 */
namespace Brivodex.AddIn.Core.Framework.Util
{
    public interface IStringSimilarity
    {
        float GetSimilarity(string first, string second);
    }
}
