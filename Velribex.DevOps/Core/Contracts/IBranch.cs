/*
 * Branch contract with a fixed id and name, and a settable tag flag and URL.
 */
namespace Velribex.DevOps.Core.Contracts
{

    public interface IBranch
    {
        int Id { get; }

        string Name { get; }


        bool IsTag { get; set; }
        string Url { get; set; }

    }
}
