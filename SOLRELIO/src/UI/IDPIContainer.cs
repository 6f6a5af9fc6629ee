using System;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Defines an interface for Container used in DPI.
    /// </summary>
    public interface IDPIContainer : IDisposable
    {
        #region RegisterInstane

        /// <summary>
        /// Register an isntance with the contanier based on Type,Name and Instance
        /// </summary>
        /// <param name="t">Type of the instance</param>
        /// <param name="name">name of the instance</param>
        /// <param name="instance">Object that has to be registered with the container</param>
        /// <returns></returns>
        bool RegisterInstance(Type t, string name, object instance);

        /// <summary>
        /// Registers an instance with the  container based on the instanceType
        /// </summary>
        /// <param name="t">Instance Type</param>
        /// <param name="instance">instance of the object</param>
        /// <returns></returns>
        bool RegisterInstance(Type t, object instance);

        /// <summary>
        /// Registers the instance with the container based on the InterfaceName
        /// </summary>
        /// <typeparam name="TInterface">Type name</typeparam>
        /// <param name="name">InstanceName</param>
        /// <param name="instance">instance object</param>
        /// <returns></returns>
        bool RegisterInstance<TInterface>(string name, TInterface instance);

        /// <summary>
        /// registers the instance of the object with the container 
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="instance"></param>
        /// <returns></returns>
        bool RegisterInstance<TInterface>(TInterface instance);

        #endregion
        #region RegisterInstaneWithLifeTimeManager

        /// <summary>
        /// Registered the instance of the spevified type with the container with Lifetime Manager
        /// </summary>
        /// <param name="t"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        bool RegisterInstanceWithLifetimeManager(Type t, object instance);
        
        /// <summary>
        /// Registers the instance of the specified type with the container with lifetime manager using
        /// instance name
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="name"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        bool RegisterInstanceWithLifetimeManager<TInterface>(string name, TInterface instance);
       
        /// <summary>
        /// Registers an instance of the specified type with lifetime manager
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="instance"></param>
        /// <returns></returns>
        bool RegisterInstanceWithLifetimeManager<TInterface>(TInterface instance);      

        #endregion
        #region RegisterIntanceType

        bool RegisterTypeWithLifetimeManager(Type from, Type to);      

        #endregion

        #region Creation of an instance based on type

        /// <summary>
        /// Creates the instance based on the Type and the name
        /// </summary>
        /// <param name="t"></param>
        /// <param name="name"></param>
        object Resolve(Type t, string name);

        /// <summary>
        /// Creates the instance of the specified type
        /// </summary>
        /// <param name="t"></param>
        object Resolve(Type t);

        /// <summary>
        /// Creates the instance of the specified type using the instanceName
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        T Resolve<T>(string name);

        /// <summary>
        /// Creates the instance of the specified type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T Resolve<T>();       
        #endregion
    }
}
