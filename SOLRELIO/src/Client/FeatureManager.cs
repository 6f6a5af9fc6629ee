/*
 * Builds one feature object per entry of the device configuration's "featureSection", caches them
 * by name, and tracks whether each has been read. Initialize must run first: it creates each
 * feature through CreateFeature, which loads the type via the device's TypeLoader, instantiates it
 * and subscribes OnFeatureInitialized to its OnFeatureRead event. ReadFeature, ReadFeatures and
 * ReadAll call Read only on features whose IsInitialized is false. AllFeaturesReadComplete is
 * raised when every cached feature reports initialized. Expire clears those flags so the next read
 * cycle runs again, and Dispose unsubscribes and disposes the features.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Feature;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.Client
{
    public class FeatureManager:IFeatureManager, IDisposable
    {
        #region member fields

        /// <summary>
        /// Supplies the configuration and TypeLoader, is passed to each feature's constructor, and
        /// has its widgets refreshed after feature reads when it is an IClientDevice.
        /// </summary>
        private IDeviceBase _Device;
        /// <summary>
        /// Set by Initialize; CreateFeature reads definitions from it, so no feature can be created
        /// before Initialize has found the section.
        /// </summary>
        private Section _FeatureSection;
        /// <summary>
        /// Keyed by feature name; with Singleton definitions several names can map to the same
        /// instance, which is why the read paths remove duplicates before reading.
        /// </summary>
        private Dictionary<string, IFeature> _FeatureDictionary;        
        protected ILogger _Log;
        /// <summary>
        /// Backing delegate for the event; invoked directly by ReadAll and OnFeatureInitialized,
        /// and null while nobody has subscribed.
        /// </summary>
        AllFeaturesReadCompleteDelegate _AllFeaturesReadComplete;

        #endregion

        #region IFeatureMManager Interface Events

        public event AllFeaturesReadCompleteDelegate AllFeaturesReadComplete
        {
            add
            {
                _AllFeaturesReadComplete += value;
            }
            remove
            {
                _AllFeaturesReadComplete -= value;
            }
        }

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Only stores the arguments; no feature exists until Initialize runs.
        /// </summary>
        public FeatureManager(IDeviceBase Device, ILogger logger)
        {
            _Log = logger;
            _Device = Device;
            _FeatureDictionary = new Dictionary<string, IFeature>();
        }

        #endregion

        #region IFeatureMManager Interface implementaion methods

        /// <summary>
        /// initialized feature manager
        /// </summary>
        public bool Initialize()
        {
            bool retVal = false;
            // Without a device or its configuration nothing is created and false is returned.
            if (_Device == null || _Device.FDADeviceConfiguration == null)
            {
                _Log.Error("FeatureManager::Initialize: _Device or _Device.FDADeviceConfiguration Pointers is NULL", LogType.Application);
                return retVal;
            }

            _FeatureSection = _Device.FDADeviceConfiguration.GetSection("featureSection");
            // A missing or empty section is logged at debug level and returns false, leaving the
            // dictionary empty.
            if (_FeatureSection == null || _FeatureSection.Children == null || _FeatureSection.Children.Count <= 0)
            {
                _Log.Debug("FeatureManager::Initialize: Unable to Initialize the Features, FeatureSection is not defined in FDA Configuration .", LogType.Application);
                return retVal;
            }

            // True is set before any feature is created, so Initialize reports success even when
            // some or all CreateFeature calls fail; those failures show only in the log and as
            // missing dictionary entries.
            retVal = true;

            foreach (FeatureDefinition fd in _FeatureSection.Children)
            {
                if (fd != null)
                {
                    // CreateFeature looks the definition up again by name and returns early for a
                    // name already registered, so a name listed twice yields one entry.
                    CreateFeature(fd.Name);
                }
            }
            
            return retVal;
        }
               
        /// <summary>
        /// checks whether feature with the given name available in the current context
        /// </summary>
        public Boolean IsFeatureEnabled(string name)
        {
            Boolean isAvailable = false;
            if (String.IsNullOrEmpty(name))
            {
                return isAvailable;
            }

            IFeature feature = GetFeature(name);
            // The name is handed to the feature itself because a shared Singleton instance can be
            // registered under several names and answers per name; unknown names give false.
            isAvailable = feature != null && feature.IsFeatureEnabled(name) ? true : false;

            return isAvailable;
        }

        /// <summary>
        /// checks whether or not featureset is matching
        /// </summary>
        public Boolean IsFeatureSetMatch(string expressionString)
        {
            if (expressionString == null)
            {
                return false;
            }

            // A new evaluator is built on every call and given this manager as its context.
            FeatureExpression fExpression = new FeatureExpression(this);
            return fExpression.Evaluate(expressionString);
        }

        /// <summary>
        /// will try to get the feature with the given name
        /// </summary>
        public IFeature GetFeature(string featureName)
        {
            // Unknown names give null, as does any lookup after Dispose has nulled the dictionary.
            IFeature feature = null;
            if (_FeatureDictionary != null && _FeatureDictionary.ContainsKey(featureName))
            {
                feature = _FeatureDictionary[featureName];
            }

            return feature;           
        }

        private Boolean CreateFeature(String name)
        {
            Boolean retValue = false;
            // A name that is already registered counts as created and nothing new is built.
            IFeature feature = GetFeature(name);
            if (feature != null)
            {
                return true;
            }

            // The name must be an element of the section Initialize stored; otherwise false is
            // returned without logging.
            if (_FeatureSection == null || !_FeatureSection.ContainsElement(name))
            {
                return retValue;
            }

            // An element that is not a FeatureDefinition becomes null here and is logged as
            // unavailable.
            FeatureDefinition fDefnition = _FeatureSection.GetElement(name) as FeatureDefinition;
            if (fDefnition == null)
            {
                _Log.Error(String.Format("FeatureManager::CreateFeature:Failed to create feature.FeatureDefinition for {0} is not available in FDA Configuration file",name),LogType.Application);
                return retValue;
            }

            if (_Device == null || _Device.TypeLoader == null)
            {
                _Log.Error("FeatureManager::CreateFeature:Failed to create feature.Device or TypeLoader is null",LogType.Application);
                return retValue;
            }

            // The type name comes from the definition's Type; a null result from the loader fails
            // creation.
            Type featureType = _Device.TypeLoader.LoadType(fDefnition.Type);

            if (featureType == null)
            {
                _Log.Error(String.Format("FeatureManager::CreateFeature: Failed to Load featureType resource {0}", fDefnition.Type), LogType.Application);
                return retValue;
            }

            // For Singleton definitions an existing instance of exactly the same runtime type is
            // reused: the name is mapped to it with no new object and no extra event subscription.
            // Example: names A and B both name type T as Singleton; A creates an instance, B is
            // mapped to that same instance.
            if (fDefnition.InstanceType == "Singleton")
            {
                feature = _FeatureDictionary.Values.Where(F => F.GetType().Equals(featureType)).FirstOrDefault();
                if (feature != null)
                {
                    _FeatureDictionary[name] = feature;
                    return true;
                }
            }

            // A null Value is passed to the feature as an empty string.
            String childName = (fDefnition.Value == null) ? string.Empty : fDefnition.Value;
            try
            {
                // The feature type needs a public constructor taking name, child name, device and
                // logger in this order; a missing or throwing constructor lands in the catch, and
                // a type that is not IFeature gives null.
                feature = Activator.CreateInstance(featureType, new object[] { name, childName, _Device, _Log }) as IFeature;
            }
            catch (Exception ex)
            {
                _Log.Exception(String.Format("Failed to Create feature instance for the featureItem {0}", name), ex,LogType.Application);
                return retValue;
            }
            if (feature == null)
            {
                _Log.Error(String.Format("FeatureManager::CreateFeature: Failed to create feature for {0}",fDefnition.Name),LogType.Application);
                return retValue;
            }

            // This subscription is how completion is detected: each OnFeatureRead raise reaches
            // OnFeatureInitialized.
            feature.OnFeatureRead += OnFeatureInitialized;
            if (!_FeatureDictionary.ContainsKey(name))
            {
                _FeatureDictionary.Add(name, feature);
            }

            return true;

        }

        /// <summary>
        /// trigers the read for the itme in the list
        /// </summary>
        public void ReadFeature(String featureName)
        {
            if (String.IsNullOrEmpty(featureName))
            {
                _Log.Error("FeatureManager::ReadFeatures:Argument is null, failed to read the feature", LogType.Application);
                return;
            }

            IFeature feature = GetFeature(featureName);
            if (feature == null)
            {
                _Log.Error(String.Format("FeatureManager::Read: Feature object is null for {0} ", featureName), LogType.Application);
                return;
            }

            // An initialized feature is not read again until Expire resets its flag.
            if (!feature.IsInitialized)
            {
                feature.Read();
            }

        }

        /// <summary>
        /// trigers the read for the itmes in the list
        /// </summary>
        public void ReadFeatures(List<string> features)
        {
            // A null list is logged; null, empty or unknown names inside it are skipped without
            // logging.
            if (features == null)
            {
                _Log.Error("FeatureManager::ReadFeatures:Argument is null, failed to read the features", LogType.Application);
                return;
            }

            List<IFeature> featureList = new List<IFeature>();
            foreach(String featureName in features)
            {
                if (!String.IsNullOrEmpty(featureName))
                {
                    IFeature feature = GetFeature(featureName);
                    // Contains compares the instances, so a Singleton shared by two listed names
                    // is read once.
                    if (feature != null && !featureList.Contains(feature))
                    {
                        featureList.Add(feature);
                    }
                }
            }

            if (featureList.Count > 0)
            {
                Read(featureList);
            }
        }

        public void ReadAll()
        {
            if (_FeatureDictionary == null)
            {
                _Log.Error("FeatureManager:ReadAll:Failed to read all features, FeatureDictionary is null",LogType.Application);
                return;
            }

            // Shared Singleton instances are collected once so each object is asked to read only
            // one time.
            List<IFeature> featureList = new List<IFeature>();
            foreach (IFeature feature in _FeatureDictionary.Values)
            {
                if(feature != null && !featureList.Contains(feature))
                {
                    featureList.Add(feature);
                }
            }

            if (featureList.Count > 0)
            {
                Read(featureList);
            }

            // Checked after reading because features that were already initialized start no read
            // and so raise no OnFeatureRead; an empty dictionary also counts as complete and fires
            // the event at once.
            if (_FeatureDictionary.Count == 0 || IsAllFeatureRead())
            {
                if (_AllFeaturesReadComplete != null)
                {
                    _AllFeaturesReadComplete();
                }
            }
        }

        private void Read(List<IFeature> featureList)
        {
            if (featureList == null)
            {
                _Log.Error("FeatureManager::Read:Unable to read the features, featureList is emptu",LogType.Application);
                return;
            }

            foreach (IFeature feature in featureList)
            {
                // Applies the same already-initialized skip as ReadFeature to every listed
                // feature.
                if (feature != null && !feature.IsInitialized)
                {
                    feature.Read();
                }
            }
        }

        /// <summary>
        /// Runs on every OnFeatureRead raise from any feature; sender and args are not used.
        /// </summary>
        private void OnFeatureInitialized(object sender, FeatureChangedEventArgs args)
        {
            if (_Device == null)
            {
                _Log.Error("FeatureManager::OnFeatureInitialized:Device is null, Failed to proceed", LogType.Application);
                return;
            }

            // The completion event fires whenever this handler finds every feature initialized, so
            // it can be raised more than once in a cycle.
            if (IsAllFeatureRead() && _AllFeaturesReadComplete != null )
            {
                _AllFeaturesReadComplete();
            }

            // Widgets are refreshed after each feature read, not only once all reads are complete.
            if (_Device is IClientDevice)
            {
                (_Device as IClientDevice).RefreshWidgets();
            }           
        }

        /// <summary>
        /// Returns true when no feature has IsInitialized false, which includes an empty
        /// dictionary, and false once Dispose has nulled it.
        /// </summary>
        private bool IsAllFeatureRead()
        {
            if (_FeatureDictionary == null)
            {
                _Log.Error("FeatureManager::IsAllFeatureRead:Unable to check _FeatureDictionary is null",LogType.Application);
                return false;
            }

            var isNotInitialized = _FeatureDictionary.Values.Where(F => F.IsInitialized == false).FirstOrDefault();
            if (isNotInitialized != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set all available Feature's IsInitialized properity to false, as this acts like expired.
        /// </summary>
        public void Expire()
        {
            // Only the flags are cleared; instances and event subscriptions stay, so a later
            // ReadAll reads every feature again and completion can fire anew.
            if (_FeatureDictionary != null)
            {
              foreach (IFeature feature in _FeatureDictionary.Values)
                {
                    if (feature != null)
                    {
                       feature.IsInitialized = false;
                    }
                }

            }
        }

        #endregion

        #region IDispose interface implementaion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the section, then detaches and disposes each feature; afterwards GetFeature
        /// returns null, ReadAll logs an error and Initialize returns false because the device
        /// reference is gone.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_FeatureSection != null)
                {
                    _FeatureSection.Dispose();
                    _FeatureSection = null;
                }
                if (_FeatureDictionary != null)
                {
                    var enumerator = _FeatureDictionary.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        IFeature feature = enumerator.Current.Value;
                        if (feature != null)
                        {
                            // Detaching first keeps a feature from calling back into this manager
                            // once its dictionary is cleared.
                            feature.OnFeatureRead -= OnFeatureInitialized;
                            feature.Dispose();
                            feature = null;
                        }
                    }
                    _FeatureDictionary.Clear();
                    _FeatureDictionary = null;
                }
                if (_Device != null)
                {
                    _Device = null;
                }
            }
        }

        #endregion
    }//FeatureManager
}
