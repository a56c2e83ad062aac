/*
 * Base view model with property-change support and an empty Destroy hook, which subclasses
 * override to release resources when Prism destroys the view.
 */
using Prism.Mvvm;
using Prism.Navigation;

namespace OfficeToolPlus.Core.Mvvm
{
    public abstract class ViewModelBase : BindableBase, IDestructible
    {
        protected ViewModelBase()
        {
        }

        public virtual void Destroy()
        {
        }
    }
}
