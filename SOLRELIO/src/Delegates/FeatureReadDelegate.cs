/*
 * Signature of IFeature.OnFeatureRead, carrying a sender and feature-changed arguments.
 */
namespace SOLRELIO.Delegates
{
    public delegate void FeatureReadDelegate(object sender, Feature.FeatureChangedEventArgs args);
}
