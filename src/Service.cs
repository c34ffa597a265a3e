/*
 * Declares an empty internal class whose only member, its parameterless constructor, does nothing.
 */
namespace Velnotec
{
    internal class Service
    {
        public Service()
        {
        }
    }
}
