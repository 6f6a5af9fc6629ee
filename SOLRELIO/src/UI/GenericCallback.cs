namespace SOLRELIO.UI
{
    /// <summary>
    /// This is the generic callback delegate.
    /// </summary>
    /// <param name="data">The data from the method which is executing and is calling this callback delegate.</param>
    public delegate void GenericCallback(object data);
}
