using System.ComponentModel;

namespace CalroVex.PrismUtility
{
    /// <summary>
    /// A service of the program, which the host finds by its interface.
    /// </summary>
    public interface IService
    {
    }

    /// <summary>
    /// Base class of a service that stands for its own interface T: it gives the service property
    /// change notification and a Dispose that the service overrides.
    /// </summary>
    public abstract class SelfService<T> : INotifyPropertyChanged where T : IService
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Dispose()
        {
        }
    }
}
