// Stand-in for the Prism library, written from this project's callers.

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();
    }
}
