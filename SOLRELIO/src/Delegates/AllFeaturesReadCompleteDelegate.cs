namespace SOLRELIO.Delegates
{
    /// <summary>
    /// Delegate is used to indicate all feature read complete
    /// </summary>
    public delegate void AllFeaturesReadCompleteDelegate();


}
