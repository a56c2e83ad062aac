// Stand-in for the Prism library, written from this project's callers.
namespace Prism.Navigation
{
    public interface IDestructible
    {
        void Destroy();
    }
}
