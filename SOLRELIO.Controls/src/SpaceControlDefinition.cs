namespace SOLRELIO.Controls
{
    /// <summary>
    /// Defines the container control
    /// </summary>
    [System.Serializable]
    public class SpaceControlDefinition : SOLRELIO.Common.ControlDefinition
    {
        public SpaceControlDefinition() { }
    }
}
