namespace DPI.DTM
{
    /// <summary>
    /// Lets a running upload or download see that it should stop (set when the DTM is being
    /// released).
    /// </summary>
    public class CancellationToken
    {
        private volatile bool _IsCancellationRequested;

        public bool IsCancellationRequested
        {
            get { return _IsCancellationRequested; }
        }

        public void Cancel()
        {
            _IsCancellationRequested = true;
        }
    }
}
