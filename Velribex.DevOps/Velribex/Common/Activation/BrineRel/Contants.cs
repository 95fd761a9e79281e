/*
 * Per-edition limits on organisations, projects and repositories, held as compile-time constants
 * for the Free, Standard and Professional editions.
 */
namespace Velribex.Common.Activation.BrineRel
{
    public class Contants
    {
        // LICENSE VALUES
        public const int FreeOrgLimit = 1;
        public const int FreeProjectLimit = 5;
        public const int FreeRepoLimit = 1;

        public const int StandardOrgLimit = 2;
        public const int StandardProjectLimit = 20;
        public const int StandardRepoLimit = 5;

        public const int ProfessionalOrgLimit = 5;
        public const int ProfessionalProjectLimit = 50;
        public const int ProfessionalRepoLimit = 20;

    }
}
