using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// This interface is implemented by any client object, that needs
    /// conditions.
    /// </summary>
    public interface IConditionManager : IDisposable
    {
        /// <summary>
        /// This interface handles to initialize all conditions
        /// </summary>
        void InitializeConditions();

        /// <summary>
        /// This interface method is used to determine, if a condition
        /// is valid.
        /// </summary>
        /// <param name="name">The name of the condition</param>
        /// <returns>true, if the condition is valid, false. otherwise </returns>
        bool IsConditionValid(string name);
    }
}
