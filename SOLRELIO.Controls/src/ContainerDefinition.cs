namespace SOLRELIO.Controls
{
    /// <summary>
    /// Defines the container control
    /// </summary>
    [System.Serializable]
    public class ContainerDefinition : SOLRELIO.Common.ControlDefinition
    {
        public ContainerDefinition() { }
    }
}
