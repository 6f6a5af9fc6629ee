namespace SOLRELIO.Core
{
    using System;
    using System.Linq;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using Microsoft.Practices.Unity;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    using SOLRELIO.Device;

    /// <summary>
    /// Represents the SOLRELIO container which supports dependency 
    /// injection type of construct
    /// </summary>
    public class SOLRELIOContainer : IDPIContainer, IDisposable
    {
        #region Fields

        /// <summary>
        /// Holds the unity container instance
        /// </summary>
        private IUnityContainer _UnityContainer;

        /// <summary>
        /// Boolean that specifies whether the instance 
        /// has already been disposed
        /// </summary>
        private bool _IsDisposed;

        /// <summary>
        /// Stores the reference to the logger object
        /// </summary>
        protected ILogger _Log;

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public SOLRELIOContainer(ILogger logger)
        {
            _Log = logger;
            this._UnityContainer = new UnityContainer();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers a named instance with a specific type.
        /// </summary>
        /// <param name="t">The type of object to use to register.</param>
        /// <param name="name">A name to associate with the mapping.</param>
        /// <param name="instance">The case-specific instance that should be returned by the container for this type and name.</param>
        /// <returns></returns>
        public bool RegisterInstance(Type t, string name, object instance)
        {
            bool result = true;

            try
            {
                this._UnityContainer.RegisterInstance(t, name, instance);
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::RegisterInstance: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Registers a type within the the default lifetime manager.
        /// </summary>
        /// <param name="t">The type of object to use to register.</param>
        /// <param name="instance">The case-specific instance that should be returned by the container for this type and name.</param>
        /// <returns>bool</returns>
        /// <remarks>The type that is being registered.  This will be used as a key for resolution.</remarks>
        public bool RegisterInstance(Type t, object instance)
        {
            bool result = true;

            try
            {
                this._UnityContainer.RegisterInstance(t, instance);
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::RegisterInstance: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Registers a named instance with a specific type.
        /// </summary>
        /// <typeparam name="TInterface">The type to use to register.</typeparam>
        /// <param name="name">A name to associate with the mapping.</param>
        /// <param name="instance">The case-specific instance that should be returned by the container for this type and name.</param>
        /// <returns></returns>
        public bool RegisterInstance<TInterface>(string name, TInterface instance)
        {
            bool result = true;

            try
            {
                this._UnityContainer.RegisterInstance<TInterface>(name, instance);
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::RegisterInstance<TInterface>: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Registers a type within the the default lifetime manager as a singleton.
        /// </summary>
        /// <typeparam name="TInterface">The type to use to register.</typeparam>
        /// <param name="instance">The case-specific instance that should be returned by the container for this type and name.</param>
        /// <remarks>The type that is being registered.  This will be used as a key for resolution.  As it is a singleton, there is only one shared
        /// instance that is used every time.</remarks>
        public bool RegisterInstance<TInterface>(TInterface instance)
        {
            bool result = true;

            try
            {
                this._UnityContainer.RegisterInstance<TInterface>(instance);
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::RegisterInstance<TInterface>: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Registers a type within the container
        /// </summary>
        /// <param name="t">The type of object to use to register.</param>
        /// <param name="instance">The case-specific instance that should be returned by the container for this type and name.</param>
        /// <remarks>The type that is being registered.  This will be used as a key for resolution.  As it is a singleton, there is only one shared
        /// instance that is used every time.</remarks>
        public bool RegisterInstanceWithLifetimeManager(Type t, object instance)
        {
            bool result = true;

            try
            {
                this._UnityContainer.RegisterInstance(t, instance);
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::RegisterInstanceWithLifetimeManager: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Registers a named instance with a specific type.
        /// </summary>
        /// <typeparam name="TInterface">The type to use to register.</typeparam>
        /// <param name="name">A name to associate with the mapping.</param>
        /// <param name="instance">The case-specific instance that should be returned by the container for this type and name.</param>
        /// <returns></returns>
        public bool RegisterInstanceWithLifetimeManager<TInterface>(string name, TInterface instance)
        {
            bool result = true;

            try
            {
                this._UnityContainer.RegisterInstance<TInterface>(name, instance, new ContainerControlledLifetimeManager());
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::RegisterInstanceWithLifetimeManager: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Registers a type within the container as a singleton.
        /// </summary>
        /// <typeparam name="TInterface">The type to use to register.</typeparam>
        /// <param name="instance">The case-specific instance that should be returned by the container for this type and name.</param>
        /// <remarks>The type that is being registered.  This will be used as a key for resolution.  As it is a singleton, there is only one shared
        /// instance that is used every time.</remarks>
        public bool RegisterInstanceWithLifetimeManager<TInterface>(TInterface instance)
        {
            bool result = true;

            try
            {
                this._UnityContainer.RegisterInstance<TInterface>(instance, new ContainerControlledLifetimeManager());
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::RegisterInstanceWithLifetimeManager: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Registers a type within the container
        /// </summary>
        /// <param name="from">The type to use to register.</param>
        /// <param name="to">The type to use to create the instance.</param>
        /// <returns></returns>
        public bool RegisterTypeWithLifetimeManager(Type from, Type to)
        {
            bool result = true;

            try
            {
                this._UnityContainer.RegisterType(from, to, new ContainerControlledLifetimeManager());
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::RegisterInstanceWithLifetimeManager: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Resolves an instance of the requested named type from the container.
        /// </summary>
        /// <param name="t">The type of object to return.</param>
        /// <param name="name">The name of the registered type of object to return.</param>
        /// <returns>The retrieved object.</returns>
        /// <remarks>If the resolution fails, the error is logged 
        /// and null is returned.</remarks>
        public object Resolve(Type t, string name)
        {
            object result = null;

            try
            {
                result = this._UnityContainer.Resolve(t, name);
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::Resolve: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
            }

            return result;
        }

        /// <summary>
        /// Resolves an instance of the default requested type from the container.
        /// </summary>
        /// <param name="t">The type of object to return.</param>
        /// <returns>The retrieved object.</returns>
        /// <remarks>If the resolution fails, the error is logged 
        /// and null is returned.</remarks>
        public object Resolve(Type t)
        {
            object result = null;

            try
            {
                result = this._UnityContainer.Resolve(t);
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::Resolve: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
            }

            return result;
        }

        /// <summary>
        /// Resolves an instance of the requested named type from the container.
        /// </summary>
        /// <typeparam name="T">The type of object to return.</typeparam>
        /// <param name="name">The name of the registered type of object to return.</param>
        /// <returns>The retrieved object.</returns>
        /// <remarks>If the resolution fails, the error is logged 
        /// and the default value is returned.</remarks>
        public T Resolve<T>(string name)
        {
            T result = default(T);

            try
            {
                result = this._UnityContainer.Resolve<T>(name);
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::Resolve<T>: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
            }

            return result;
        }

        /// <summary>
        /// Resolves an instance of the default requested type from the container.
        /// </summary>
        /// <typeparam name="T">The type of object to return.</typeparam>
        /// <returns>The retrieved object.</returns>
        /// <remarks>If the resolution fails, the error is logged 
        /// and the default value is returned.</remarks>
        public T Resolve<T>()
        {
            T result = default(T);

            try
            {
                result = this._UnityContainer.Resolve<T>();
            }
            catch (Exception ex)
            {
                this._Log.Error(string.Format("SOLRELIOContainer::Resolve<T>: Exception has occured. Exception details {0}", ex.Message), LogType.Application);
            }

            return result;
        }

        /// <summary>
        /// Release all resources
        /// </summary>
        public void Dispose()
        {
            if (this._IsDisposed)
            {
                return;
            }

            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Dispose managed objects
        /// </summary>
        /// <param name="disposable">Disposable or not</param>
        protected virtual void Dispose(bool disposable)
        {
            this._IsDisposed = true;

            if (disposable)
            {
                this._UnityContainer.Dispose();
                this._UnityContainer = null;
            }
        }

        #endregion
    }
}
