/*
 * Event data carrying the name of the feature that changed; the name can be set only at
 * construction or by subclasses.
 */
using System;

namespace SOLRELIO.Feature
{
    public class FeatureChangedEventArgs : EventArgs
    {
        public string Name
        {
            get;
            protected set;
        }

        public FeatureChangedEventArgs(string featureName)
        {
            Name = featureName;
        }
    }
}
