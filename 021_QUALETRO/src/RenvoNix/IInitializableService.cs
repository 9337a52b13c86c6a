/*
 * Contract for services initialized from a Funq dependency container.
 */
using Funq;

namespace RenvoNix
{
    public interface IInitializableService
    {
        #region Methods
        void Initialize(Container container);
        #endregion
    }
}
